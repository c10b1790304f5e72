namespace CALBEREL.Atlas.Visualization.Config.Telephony
{
    /// <summary>State of a line as the lists show it.</summary>
    public class CFGTelLineStateInfo
    {
        /// <summary>Line states.</summary>
        public enum PBXLineState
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
            /// <summary>Registered at the PBX.</summary>
            Registered,
            /// <summary>Not registered at the PBX.</summary>
            Unregistered,
            /// <summary>Idle.</summary>
            Idle,
            /// <summary>Busy.</summary>
            Busy,
            /// <summary>On hook.</summary>
            OnHook,
            /// <summary>Disconnected.</summary>
            Disconnected
        }

        /// <summary>State with its description.</summary>
        public CFGTelLineStateInfo(PBXLineState a_state, string a_description)
        {
            State = a_state;
            Description = a_description;
        }

        /// <summary>The state.</summary>
        public PBXLineState State { get; set; }
        /// <summary>Text describing the state.</summary>
        public string Description { get; set; }
    }
}
