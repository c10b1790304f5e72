using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace CALBEREL.Atlas.ExtensionMethods.Data
{
    /// <summary>
    /// Skipping deleted rows.
    /// </summary>
    public static class ATDataRowExtensions
    {
        /// <summary>
        /// The rows that are not deleted or detached (a copy: callers may delete while iterating).
        /// </summary>
        public static IEnumerable<DataRow> Undeleted(this DataRowCollection a_rows)
        {
            return a_rows.Cast<DataRow>().Undeleted();
        }

        /// <summary>
        /// The rows that are not deleted or detached (a copy).
        /// </summary>
        public static IEnumerable<DataRow> Undeleted(this IEnumerable<DataRow> a_rows)
        {
            return a_rows.Where(r => r.Undeleted()).ToArray();
        }

        /// <summary>
        /// The table's rows that are not deleted or detached.
        /// </summary>
        public static DataRow[] Undeleted(this DataTable a_table)
        {
            return a_table.Rows.Cast<DataRow>().Where(r => r.Undeleted()).ToArray();
        }

        /// <summary>
        /// True when the row is neither deleted nor detached.
        /// </summary>
        public static bool Undeleted(this DataRow a_row)
        {
            return a_row.RowState != DataRowState.Deleted && a_row.RowState != DataRowState.Detached;
        }
    }
}
