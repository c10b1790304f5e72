using CALBEREL.Atlas.Telephony.Client;

namespace CALBEREL.Atlas.Telephony.Config
{
    /// <summary>
    /// Table and column names of the PBX settings DataSets.
    /// </summary>
    public static class ATTelephonyDataSet
    {
        /// <summary>
        /// The "ExtendedSettings" table: key/value rows, grouped by ParentID.
        /// </summary>
        public static class ExtendedSettings
        {
            /// <summary>Name of the table.</summary>
            public const string TABLE_NAME = ATExtendedSettings.TableName;
            /// <summary>Column of the parent Guid.</summary>
            public const string PARENTID_FIELD = ATExtendedSettings.Cols.ParentID;
            /// <summary>Column of the key.</summary>
            public const string KEY_FIELD = ATExtendedSettings.Cols.Name;
            /// <summary>Column of the value.</summary>
            public const string VALUE_FIELD = ATExtendedSettings.Cols.Value;
        }

        /// <summary>
        /// The "LineSettings" table: one row per line setting of a PBX.
        /// </summary>
        public static class LineSettings
        {
            /// <summary>Name of the table.</summary>
            public const string TABLE_NAME = "LineSettings";
            /// <summary>Column of the line setting Guid.</summary>
            public const string OBJECTID_FIELD = "ObjectID";

            /// <summary>Column of the name (its caption is the column name).</summary>
            public static string NAME_FIELD
            {
                get { return CALBEREL.Atlas.Config.Base.ResX.Ids_Name; }
            }

            /// <summary>Column of the description (its caption is the column name).</summary>
            public static string DESCRIPTION_FIELD
            {
                get { return CALBEREL.Atlas.Config.Base.ResX.Ids_Description; }
            }
        }
    }
}
