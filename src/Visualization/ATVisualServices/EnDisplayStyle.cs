namespace CALBEREL.Atlas.Visualization.ATVisualServices
{
    /// <summary>
    /// How a client shows an action (action info property "DisplayStyle").
    /// </summary>
    public enum EnDisplayStyle
    {
        NORMAL = 0,
        Button,
        DisplayOnly,
        EnEdit,
        HTML,
        Popup,
        popup,
        Result,
        StyleCls,
        Text,
        VisualPage
    }
}
