using CALBEREL.Atlas.StunTurn;

namespace CALBEREL.Atlas.Visualization.Config.Telephony
{
    /// <summary>
    /// What saving does with a server row.
    /// </summary>
    public enum RowStatus
    {
        /// <summary>A new row: create it.</summary>
        NotInService,
        /// <summary>An existing row: modify it.</summary>
        Active,
        /// <summary>Delete it.</summary>
        Destroy
    }

    /// <summary>
    /// The provider type of a server row.
    /// </summary>
    public class CFGStunTurnProviderType
    {
        /// <summary>The kind of server.</summary>
        public ATStunTurnType StunTurnType { get; set; }
    }

    /// <summary>
    /// One STUN/TURN server row of the network settings.
    /// </summary>
    public class CFGStunTurnServer : ATVisualParamObject
    {
        /// <summary>
        /// Creates a row; an empty GUID makes it a new one (RowStatus NotInService), else an existing one (Active).
        /// </summary>
        public CFGStunTurnServer(ATGuid a_guid, ATStunTurnType a_type)
        {
            Guid = a_guid;
            ProviderType = new CFGStunTurnProviderType { StunTurnType = a_type };
            RowStatus = a_guid.IsEmptyGuid ? RowStatus.NotInService : RowStatus.Active;
        }

        /// <summary>The server entry's GUID.</summary>
        public ATGuid Guid { get; set; }

        /// <summary>The provider type.</summary>
        public CFGStunTurnProviderType ProviderType { get; set; }

        /// <summary>What saving does with the row.</summary>
        public RowStatus RowStatus { get; set; }

        /// <summary>The name.</summary>
        public string Name { get; set; } = string.Empty;

        /// <summary>True when the server is used.</summary>
        public bool IsActive { get; set; }

        /// <summary>Remarks.</summary>
        public string Remarks { get; set; } = string.Empty;

        /// <summary>The user name.</summary>
        public string UserName { get; set; } = string.Empty;

        /// <summary>The password.</summary>
        public string Password { get; set; } = string.Empty;

        /// <summary>The host, or scheme and host ("stuns:host").</summary>
        public string Uri { get; set; } = string.Empty;

        /// <summary>The port.</summary>
        public int Port { get; set; }

        /// <summary>The state.</summary>
        public ATStunTurnState ServerStatus { get; set; }

        /// <summary>The state as text.</summary>
        public string StatusDescription { get; set; } = string.Empty;

        /// <summary>The Itcc or B6 ident.</summary>
        public string Ident { get; set; } = string.Empty;

        /// <summary>The Itcc or B6 secret token.</summary>
        public string SecretToken { get; set; } = string.Empty;

        /// <summary>The Itcc channel.</summary>
        public string Channel { get; set; } = string.Empty;

        /// <summary>The B6 id.</summary>
        public string Bit6Id { get; set; } = string.Empty;
    }
}
