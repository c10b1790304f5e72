namespace CALBEREL.Atlas.Visualization
{
    /// <summary>
    /// Names of the action info properties.
    /// </summary>
    public static class ATVisualActionInfoExtensions
    {
        /// <summary>
        /// Keys for ATVisualActionInfo.AddProperty.
        /// </summary>
        public static class PropIDs
        {
            public const string DisplayStyle = "DisplayStyle";
            public const string Hidden = "Hidden";
            public const string ConfirmText = "ConfirmText";
            public const string DefaultAction = "DefaultAction";
            public const string ClientScript = "ClientScript";
        }
    }
}
