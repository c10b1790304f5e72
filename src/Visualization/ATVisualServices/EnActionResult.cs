namespace CALBEREL.Atlas.Visualization.ATVisualServices
{
    /// <summary>
    /// Kind of an action result.
    /// </summary>
    public enum EnActionResult
    {
        Ok = 0,
        Error,
        Warning,
        UserActionCanceled
    }
}
