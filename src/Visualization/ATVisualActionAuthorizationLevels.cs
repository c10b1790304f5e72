namespace CALBEREL.Atlas.Visualization
{
    /// <summary>
    /// Who may run a visual action. ANONYM actions run without a signed-in administrator.
    /// </summary>
    public enum ATVisualActionAuthorizationLevels
    {
        Default = 0,
        ANONYM,
        Authorized,
        client,
        ConfigView,
        Editor,
        Global,
        LevelAdmin,
        None,
        Public,
        Regular,
        Standard,
        UI,
        UserAction,
        VeryHigh,
        Viewing
    }
}
