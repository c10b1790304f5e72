namespace CALBEREL.Atlas.Telephony.Client
{
    /// <summary>
    /// Layout of the "ExtendedSettings" table: one row per key/value setting.
    /// </summary>
    public static class ATExtendedSettings
    {
        /// <summary>Name of the table.</summary>
        public const string TableName = "ExtendedSettings";

        /// <summary>
        /// Column names, in column order (key at index 4, value at index 5).
        /// </summary>
        public static class Cols
        {
            /// <summary>Row is selected in the grid.</summary>
            public const string Selected = "Selected";
            /// <summary>Guid of the row.</summary>
            public const string ObjectID = "ObjectID";
            /// <summary>Guid of the object the row belongs to.</summary>
            public const string ParentID = "ParentID";
            /// <summary>Kind of row.</summary>
            public const string ObjectType = "ObjectType";
            /// <summary>Key of the setting.</summary>
            public const string Name = "Name";
            /// <summary>Value of the setting.</summary>
            public const string Value = "Value";
        }
    }
}
