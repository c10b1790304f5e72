namespace CALBEREL.Atlas.Telephony.Config
{
    /// <summary>
    /// Layout of the "ExtendedSettingsInfo" table: one row per known setting.
    /// </summary>
    public static class ATExtendedSettingsInfo
    {
        /// <summary>Name of the table.</summary>
        public const string TableName = "ExtendedSettingsInfo";

        /// <summary>
        /// Column names.
        /// </summary>
        public static class Cols
        {
            /// <summary>Key of the setting.</summary>
            public const string Name = "Name";
            /// <summary>Short description.</summary>
            public const string Description = "Description";
            /// <summary>Value used when the key is absent.</summary>
            public const string DefaultValue = "DefaultValue";
            /// <summary>Description including the allowed values.</summary>
            public const string DescriptionPredefinedValues = "DescriptionPredefinedValues";
            /// <summary>Help text.</summary>
            public const string Help = "Help";
        }
    }
}
