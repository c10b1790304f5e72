namespace CALBEREL.Atlas.Stats
{
    /// <summary>
    /// How much personal data the statistics keep.
    /// </summary>
    public enum EnumStatsDataProtectionLevel : int
    {
        None = 0,
        Pseudonymized = 1,
        Anonymized = 2
    }
}
