namespace CALBEREL.Atlas.TeamDesk
{
    /// <summary>
    /// Kinds of TeamDesk user licences.
    /// </summary>
    public enum TeamDeskUserLicenseInfoEnum
    {
        Analytics,
        Office,
        OfficePlus
    }
}
