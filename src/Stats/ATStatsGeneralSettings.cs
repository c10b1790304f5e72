namespace CALBEREL.Atlas.Stats
{
    /// <summary>
    /// General statistics settings.
    /// </summary>
    public class ATStatsGeneralSettings
    {
        /// <summary>Default data protection level of new call-center groups.</summary>
        public EnumStatsDataProtectionLevel DataProtectionLevel { get; set; }
    }
}
