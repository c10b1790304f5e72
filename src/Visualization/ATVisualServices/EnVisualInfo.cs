namespace CALBEREL.Atlas.Visualization.ATVisualServices
{
    /// <summary>
    /// How a client shows one parameter of a parameter object.
    /// </summary>
    public enum EnVisualInfo
    {
        None = 0,
        AsIdentifier,
        Hidden,
        IsTemporaryParm,
        Label,
        Large,
        MultiLine,
        ReadOnly,
        ReadWrite,
        WriteBack,
        XXLarge
    }
}
