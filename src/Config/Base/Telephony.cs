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

        /// <summary>
        /// The conferencing line, or null when there is none.
        /// </summary>
        public static ATTPBXLineObjectSerial ConferencingLine { get; set; }
    }
}
