using System.Collections.Generic;

namespace CALBEREL.Atlas.Visualization.Config.Telephony
{
    /// <summary>
    /// The global call-center settings.
    /// </summary>
    public class CFGCallCenterGlobalSettings : ATVisualParamObject
    {
        /// <summary>Creates an empty list of settings.</summary>
        public CFGCallCenterGlobalSettings() : this(new List<CFGCallCenterGlobalSetting>())
        {
        }

        /// <summary>Creates the parameter with the given settings.</summary>
        public CFGCallCenterGlobalSettings(List<CFGCallCenterGlobalSetting> a_settings)
        {
            GlobalTeamDeskSettings = a_settings;
        }

        /// <summary>The settings.</summary>
        public List<CFGCallCenterGlobalSetting> GlobalTeamDeskSettings { get; set; }
    }
}
