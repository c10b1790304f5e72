using System;
using System.Collections.Generic;
using System.Linq;

namespace CALBEREL.Atlas
{
    /// <summary>
    /// A list of GUIDs.
    /// </summary>
    [Serializable]
    public class ATGuidCollection : List<ATGuid>
    {
        /// <summary>
        /// Empty list.
        /// </summary>
        public ATGuidCollection()
        {
        }

        /// <summary>
        /// List of the given GUIDs.
        /// </summary>
        public ATGuidCollection(IEnumerable<ATGuid> a_guids) : base(a_guids ?? Enumerable.Empty<ATGuid>())
        {
        }

        /// <summary>
        /// List of the GUIDs with the given texts.
        /// </summary>
        public ATGuidCollection(IEnumerable<string> a_guids) : base((a_guids ?? Enumerable.Empty<string>()).Select(g => new ATGuid(g)))
        {
        }
    }
}
