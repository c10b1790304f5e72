namespace CALBEREL.Atlas.TeamDesk
{
    /// <summary>
    /// Language of a call-center sound.
    /// </summary>
    public enum ATCallCenterSoundLanguage
    {
        German,
        English
    }
}
