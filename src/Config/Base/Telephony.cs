using CALBEREL.Atlas.Telephony.Config;

namespace CALBEREL.Atlas.Config.Base
{
    /// <summary>
    /// Telephony server objects, set at start.
    /// </summary>
    public static class Telephony
    {
        /// <summary>
        /// The telephony configuration manager.
        /// </summary>
        public static IATTConfigManager ATTConfigManager { get; set; }

        /// <summary>
        /// GUID of the FreeSwitch PBX; Empty when there is none.
        /// </summary>
        public static ATGuid FreeSwitchGuid { get; set; }

        private static ATTPBXLineObjectSerial s_conferencingLine;

        /// <summary>
        /// The conferencing line, or null when there is none; each read gives a copy, so a caller's
        /// changes stay out of what is published.
        /// </summary>
        public static ATTPBXLineObjectSerial ConferencingLine
        {
            get { return (ATTPBXLineObjectSerial)s_conferencingLine?.Clone(); }
            set { s_conferencingLine = value; }
        }
    }
}
