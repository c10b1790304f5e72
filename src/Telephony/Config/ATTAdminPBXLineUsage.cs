namespace CALBEREL.Atlas.Telephony.Config
{
    /// <summary>
    /// One use of a PBX line: a user's virtual line whose primary line it is.
    /// </summary>
    public class ATTAdminPBXLineUsage
    {
        /// <summary>
        /// Creates one usage entry.
        /// </summary>
        public ATTAdminPBXLineUsage(ATGuid a_userGuid, string a_userName, string a_virtualLineDetails)
        {
            UserGuid = a_userGuid;
            UserName = a_userName;
            VirtualLineDetails = a_virtualLineDetails;
        }

        /// <summary>Guid of the user owning the virtual line.</summary>
        public ATGuid UserGuid { get; private set; }

        /// <summary>Display name of that user.</summary>
        public string UserName { get; private set; }

        /// <summary>The virtual line: index, name, type and open mode.</summary>
        public string VirtualLineDetails { get; private set; }
    }
}
