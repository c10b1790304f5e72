namespace CALBEREL.Atlas.Config
{
    /// <summary>
    /// The installation's licences.
    /// </summary>
    public static class ATInstallation
    {
        /// <summary>
        /// Whether a licensed feature is on: this program carries no licence, so never.
        /// </summary>
        public static bool HasFeature(ATInstallationFeatures a_feature)
        {
            return false;
        }
    }
}
