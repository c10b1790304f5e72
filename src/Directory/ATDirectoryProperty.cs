using System.Collections;

namespace CALBEREL.Atlas.Directory
{
    /// <summary>
    /// A named, multi-valued property of a directory object.
    /// </summary>
    public class ATDirectoryProperty
    {
        /// <summary>
        /// Creates the property with its values.
        /// </summary>
        public ATDirectoryProperty(string a_name, string[] a_values)
        {
            Name = a_name;
            Values = new ATDirectoryValueCollection(a_values);
        }

        /// <summary>Name of the property.</summary>
        public string Name { get; private set; }

        /// <summary>The values.</summary>
        public ATDirectoryValueCollection Values { get; private set; }
    }

    /// <summary>
    /// The string values of a directory property.
    /// </summary>
    public class ATDirectoryValueCollection : IEnumerable
    {
        private readonly string[] m_values;

        /// <summary>
        /// Wraps the values; null gives an empty collection.
        /// </summary>
        public ATDirectoryValueCollection(string[] a_values)
        {
            m_values = a_values == null ? new string[0] : (string[])a_values.Clone();
        }

        /// <summary>The value at that position.</summary>
        public string this[int a_index]
        {
            get { return m_values[a_index]; }
        }

        /// <summary>A copy of all values.</summary>
        public string[] ValueArray
        {
            get { return (string[])m_values.Clone(); }
        }

        /// <summary>Enumerates the values.</summary>
        public IEnumerator GetEnumerator()
        {
            return m_values.GetEnumerator();
        }
    }
}
