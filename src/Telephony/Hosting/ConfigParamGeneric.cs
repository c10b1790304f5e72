using CALBEREL.Atlas.Telephony.Client;

namespace CALBEREL.Atlas.Telephony.Hosting
{
    /// <summary>
    /// Names of the extended settings table and its key and value columns, as generic parameters
    /// carry them.
    /// </summary>
    public static class ConfigParamGeneric
    {
        /// <summary>Name of the extended settings table.</summary>
        public const string CFGExtendedSettings = ATExtendedSettings.TableName;
        /// <summary>Name of the key column.</summary>
        public const string cExtendedSettingsColKeyName = ATExtendedSettings.Cols.Name;
        /// <summary>Name of the value column.</summary>
        public const string cExtendedSettingsColKeyValue = ATExtendedSettings.Cols.Value;
    }
}
