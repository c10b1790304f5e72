namespace CALBEREL.Atlas.Config
{
    /// <summary>
    /// Licensed features of an installation.
    /// </summary>
    public enum ATInstallationFeatures
    {
        Analytics,
        CT50_Addon,
        Stats,
        TeamDesk
    }
}
