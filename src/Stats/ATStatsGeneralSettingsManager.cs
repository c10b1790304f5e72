namespace CALBEREL.Atlas.Stats
{
    /// <summary>
    /// In-memory general statistics settings for the life of the process.
    /// </summary>
    public class ATStatsGeneralSettingsManager : IATStatsGeneralSettingsManager
    {
        private readonly ATStatsGeneralSettings m_settings = new ATStatsGeneralSettings();

        /// <summary>
        /// Returns the settings; changes to the returned object are kept.
        /// </summary>
        public ATStatsGeneralSettings GetSettings()
        {
            return m_settings;
        }
    }
}
