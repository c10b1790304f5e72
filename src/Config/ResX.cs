namespace CALBEREL.Atlas.Config
{
    /// <summary>
    /// UI texts of the configuration module shared by its parts.
    /// </summary>
    public static class ResX
    {
        public static string Ids_ActionConnectivityCheck => "Check connectivity";
        public static string Ids_Config_AnyDeviceSoftphone => "softphone";
    }
}
