namespace CALBEREL.Atlas.Config.Base
{
    /// <summary>
    /// Web client settings, from the settings file.
    /// </summary>
    public static class Web
    {
        /// <summary>
        /// SSL port of the smartphone web client (setting UCWebSmartphoneSSLPort).
        /// </summary>
        public static int UCWebSmartphoneSSLPort
        {
            get { return ATConfigFile.GetInt("UCWebSmartphoneSSLPort", 443); }
        }

        /// <summary>
        /// Example URL of the smartphone web client (setting UCWebSmartphoneURLExample).
        /// </summary>
        public static string UCWebSmartphoneURLExample
        {
            get { return ATConfigFile.GetValue("UCWebSmartphoneURLExample", "https://localhost:443/mobile"); }
        }
    }
}
