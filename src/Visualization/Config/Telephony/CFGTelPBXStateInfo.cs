namespace CALBEREL.Atlas.Visualization.Config.Telephony
{
    /// <summary>State of a PBX as the list shows it.</summary>
    public class CFGTelPBXStateInfo
    {
        /// <summary>PBX states.</summary>
        public enum PBXState
        {
            /// <summary>Not known.</summary>
            Unknown,
            /// <summary>Starting.</summary>
            Starting,
            /// <summary>Running.</summary>
            Started,
            /// <summary>Stopping.</summary>
            Stopping,
            /// <summary>Stopped.</summary>
            Stopped,
            /// <summary>Busy.</summary>
            Busy,
            /// <summary>Idle.</summary>
            Idle
        }

        /// <summary>State with its description.</summary>
        public CFGTelPBXStateInfo(PBXState a_state, string a_description)
        {
            State = a_state;
            Description = a_description;
        }

        /// <summary>The state.</summary>
        public PBXState State { get; set; }
        /// <summary>Text describing the state.</summary>
        public string Description { get; set; }
    }
}
