using System.Collections.Generic;
using System.Linq;

namespace CALBEREL.Atlas.Visualization
{
    /// <summary>
    /// Parameter of container actions on several selected objects.
    /// </summary>
    public class ATVisualParamObjectMultiSelect : IATVisualParamObject
    {
        /// <summary>
        /// The selected objects by ID.
        /// </summary>
        public Dictionary<string, ATVisualObjectInfo> Objects { get; } = new Dictionary<string, ATVisualObjectInfo>();

        /// <summary>
        /// The IDs of the selected objects.
        /// </summary>
        public string[] ObjectGuids
        {
            get { return Objects.Values.Select(o => o.ID).ToArray(); }
        }

        /// <summary>
        /// Selects the object with the given ID (and its container's ID).
        /// </summary>
        public void Add(string a_id, string a_parentID = null)
        {
            Objects[a_id] = new ATVisualObjectInfo(a_id, a_parentID);
        }
    }
}
