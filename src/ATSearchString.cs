using System.Globalization;
using System.Linq;

namespace CALBEREL.Atlas
{
    /// <summary>
    /// A full-text search term.
    /// </summary>
    public class ATSearchString
    {
        private readonly string m_search;

        /// <summary>
        /// Search for a_search; null or blank searches for everything.
        /// </summary>
        public ATSearchString(string a_search)
        {
            m_search = a_search == null ? string.Empty : a_search.Trim();
        }

        /// <summary>
        /// True when the term is empty or a value contains it, ignoring case (a_culture's rules;
        /// null for the invariant culture).
        /// </summary>
        public bool Check(string[] a_values, CultureInfo a_culture)
        {
            if (m_search.Length == 0)
            {
                return true;
            }
            CompareInfo l_compare = (a_culture ?? CultureInfo.InvariantCulture).CompareInfo;
            return a_values != null && a_values.Any(v => v != null && l_compare.IndexOf(v, m_search, CompareOptions.IgnoreCase) >= 0);
        }
    }
}
