namespace CALBEREL.Atlas.Visualization
{
    /// <summary>
    /// Detail level of the object an action works on.
    /// </summary>
    public enum ATVisualActionDetails
    {
        None = 0,
        Detail
    }
}
