using System;
using System.Collections;
using System.Collections.Generic;

namespace CALBEREL.Atlas
{
    /// <summary>
    /// Case-sensitive string to string map. Add throws on a duplicate key; reading a missing key gives null.
    /// Enumerates DictionaryEntry items, as StringDictionary does.
    /// </summary>
    [Serializable]
    public class ATStringDictionary : IEnumerable
    {
        private readonly Dictionary<string, string> m_values = new Dictionary<string, string>(StringComparer.Ordinal);

        /// <summary>
        /// The value of a key (null when missing); setting adds or replaces.
        /// </summary>
        public string this[string a_key]
        {
            get
            {
                string l_value;
                return m_values.TryGetValue(a_key, out l_value) ? l_value : null;
            }
            set { m_values[a_key] = value; }
        }

        /// <summary>
        /// Number of entries.
        /// </summary>
        public int Count
        {
            get { return m_values.Count; }
        }

        /// <summary>
        /// The keys.
        /// </summary>
        public ICollection<string> Keys
        {
            get { return m_values.Keys; }
        }

        /// <summary>
        /// Adds an entry; throws ArgumentException when the key exists.
        /// </summary>
        public void Add(string a_key, string a_value)
        {
            m_values.Add(a_key, a_value);
        }

        /// <summary>
        /// Removes every entry.
        /// </summary>
        public void Clear()
        {
            m_values.Clear();
        }

        /// <summary>
        /// True when the key exists.
        /// </summary>
        public bool ContainsKey(string a_key)
        {
            return m_values.ContainsKey(a_key);
        }

        /// <summary>
        /// Removes an entry.
        /// </summary>
        public bool Remove(string a_key)
        {
            return m_values.Remove(a_key);
        }

        /// <summary>
        /// The entries as DictionaryEntry (string key, string value).
        /// </summary>
        public IEnumerator GetEnumerator()
        {
            foreach (KeyValuePair<string, string> l_entry in m_values)
            {
                yield return new DictionaryEntry(l_entry.Key, l_entry.Value);
            }
        }
    }
}
