namespace CALBEREL.Atlas.Stats
{
    /// <summary>
    /// Gives the general statistics settings.
    /// </summary>
    public interface IATStatsGeneralSettingsManager
    {
        /// <summary>
        /// Returns the settings.
        /// </summary>
        ATStatsGeneralSettings GetSettings();
    }
}
