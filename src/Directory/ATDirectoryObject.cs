using System;
using System.Collections;
using System.Collections.Generic;

namespace CALBEREL.Atlas.Directory
{
    /// <summary>
    /// An object as the directory holds it: its class, Guid, parent, name, description and named
    /// multi-valued properties.
    /// </summary>
    public class ATDirectoryObject
    {
        /// <summary>
        /// Creates a directory object without properties.
        /// </summary>
        public ATDirectoryObject(string a_className, ATGuid a_objectGuid, ATGuid a_parentGuid, string a_name, string a_description)
        {
            ClassName = a_className;
            ObjectGuid = a_objectGuid;
            ParentGuid = a_parentGuid;
            Name = a_name ?? string.Empty;
            Description = a_description ?? string.Empty;
            Properties = new ATDirectoryPropertyCollection();
        }

        /// <summary>Directory class, e.g. calberelAtlasPBX.</summary>
        public string ClassName { get; private set; }

        /// <summary>Guid of the object.</summary>
        public ATGuid ObjectGuid { get; private set; }

        /// <summary>Guid of the container the object lives in.</summary>
        public ATGuid ParentGuid { get; private set; }

        /// <summary>Display name.</summary>
        public string Name { get; private set; }

        /// <summary>Description.</summary>
        public string Description { get; private set; }

        /// <summary>Named properties; an unknown name gives null.</summary>
        public ATDirectoryPropertyCollection Properties { get; private set; }
    }

    /// <summary>
    /// The properties of a directory object, by name.
    /// </summary>
    public class ATDirectoryPropertyCollection : IEnumerable
    {
        private readonly Dictionary<string, ATDirectoryProperty> m_properties = new Dictionary<string, ATDirectoryProperty>(StringComparer.OrdinalIgnoreCase);

        /// <summary>
        /// The property of that name, or null when the object has none.
        /// </summary>
        public ATDirectoryProperty this[string a_name]
        {
            get
            {
                ATDirectoryProperty l_property;
                return m_properties.TryGetValue(a_name, out l_property) ? l_property : null;
            }
        }

        /// <summary>
        /// Adds (or replaces) a property with its values.
        /// </summary>
        public void Add(string a_name, params string[] a_values)
        {
            m_properties[a_name] = new ATDirectoryProperty(a_name, a_values);
        }

        /// <summary>
        /// Enumerates the ATDirectoryProperty items.
        /// </summary>
        public IEnumerator GetEnumerator()
        {
            return m_properties.Values.GetEnumerator();
        }
    }
}
