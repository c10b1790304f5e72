using System;
using System.Data;

namespace CALBEREL.Atlas.Visualization.Config.Telephony
{
    /// <summary>Parameter object of the conferencing line settings.</summary>
    public class CFGConferencingSettings : ATVisualParamObject
    {
        /// <summary>True when participants are authenticated automatically.</summary>
        public bool ConferenceAutoAuthEnabled { get; set; }
        /// <summary>True when a conference stays open after the moderator left.</summary>
        public bool ConferenceCloseModOff { get; set; }
        /// <summary>True when a conference closes as soon as the moderator left.</summary>
        public bool ConferenceCloseModOnImmediatly { get; set; }
        /// <summary>True when a conference closes ConferenceCloseModTimeout seconds after the moderator left.</summary>
        public bool ConferenceCloseModOnTimeout { get; set; }
        /// <summary>Seconds until a conference without moderator closes.</summary>
        public int ConferenceCloseModTimeout { get; set; }
        /// <summary>True when comfort noise is played.</summary>
        public bool ConferenceComfortNoise { get; set; }
        /// <summary>Length of conference PINs.</summary>
        public int ConferencePinLength { get; set; }
        /// <summary>True when the conferencing line is enabled.</summary>
        public bool ConferencingEnabled { get; set; }
        /// <summary>Other settings of the line (table "ExtendedSettings").</summary>
        public DataSet ExtendedSettings { get; set; }
        /// <summary>Last modification time of the line.</summary>
        public DateTime ModifyTimeStamp { get; set; }
    }
}
