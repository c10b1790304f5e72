using System;

namespace CALBEREL.Atlas.Visualization.Config.Telephony
{
    /// <summary>
    /// One global call-center setting.
    /// </summary>
    public class CFGCallCenterGlobalSetting : ATVisualParamObject
    {
        /// <summary>ID of the setting.</summary>
        public Guid SettingID { get; set; }
        /// <summary>Name of the setting.</summary>
        public string SettingName { get; set; }
        /// <summary>Value of the setting.</summary>
        public int SettingValue { get; set; }
    }
}
