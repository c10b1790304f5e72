using System;

namespace CALBEREL.Atlas.TeamDesk
{
    /// <summary>
    /// A global call-center setting with an integer value.
    /// </summary>
    public class CCConfigurationGlobalSetting
    {
        /// <summary>
        /// Creates a setting.
        /// </summary>
        public CCConfigurationGlobalSetting(Guid a_id, string a_settingName, int a_settingValue)
        {
            ID = a_id;
            SettingName = a_settingName;
            SettingValue = a_settingValue;
        }

        /// <summary>ID of the setting.</summary>
        public Guid ID { get; }
        /// <summary>Name of the setting.</summary>
        public string SettingName { get; }
        /// <summary>Value of the setting.</summary>
        public int SettingValue { get; }
    }
}
