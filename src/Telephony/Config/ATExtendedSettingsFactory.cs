using System;
using System.Data;

using CALBEREL.Atlas.Telephony.Client;

namespace CALBEREL.Atlas.Telephony.Config
{
    /// <summary>
    /// Creates the empty extended settings DataSets the dialogs fill.
    /// </summary>
    public static class ATExtendedSettingsFactory
    {
        /// <summary>
        /// A DataSet with an empty "ExtendedSettings" table (Selected, ObjectID, ParentID,
        /// ObjectType, Name, Value) and an "ExtendedSettingsInfo" table: a copy of the given one,
        /// or an empty one when null.
        /// </summary>
        public static DataSet CreateDefaultExtendedSettings(DataTable a_settingsInfo)
        {
            DataSet l_set = new DataSet();
            DataTable l_table = new DataTable(ATExtendedSettings.TableName);
            l_table.Columns.Add(ATExtendedSettings.Cols.Selected, typeof(bool));
            l_table.Columns.Add(ATExtendedSettings.Cols.ObjectID, typeof(string));
            l_table.Columns.Add(ATExtendedSettings.Cols.ParentID, typeof(string));
            l_table.Columns.Add(ATExtendedSettings.Cols.ObjectType, typeof(string));
            l_table.Columns.Add(ATExtendedSettings.Cols.Name, typeof(string));
            l_table.Columns.Add(ATExtendedSettings.Cols.Value, typeof(string));
            l_set.Tables.Add(l_table);
            DataTable l_info = a_settingsInfo != null ? a_settingsInfo.Copy() : CreateInfoTable();
            l_info.TableName = ATExtendedSettingsInfo.TableName;
            l_set.Tables.Add(l_info);
            return l_set;
        }

        /// <summary>
        /// A DataSet with an empty "ExtendedSettingsInfo" table.
        /// </summary>
        public static DataSet CreateDefaultExtendedSettingsInfo()
        {
            DataSet l_set = new DataSet();
            l_set.Tables.Add(CreateInfoTable());
            return l_set;
        }

        private static DataTable CreateInfoTable()
        {
            DataTable l_table = new DataTable(ATExtendedSettingsInfo.TableName);
            l_table.Columns.Add(ATExtendedSettingsInfo.Cols.Name, typeof(string));
            l_table.Columns.Add(ATExtendedSettingsInfo.Cols.Description, typeof(string));
            l_table.Columns.Add(ATExtendedSettingsInfo.Cols.DefaultValue, typeof(string));
            l_table.Columns.Add(ATExtendedSettingsInfo.Cols.DescriptionPredefinedValues, typeof(string));
            l_table.Columns.Add(ATExtendedSettingsInfo.Cols.Help, typeof(string));
            return l_table;
        }
    }
}
