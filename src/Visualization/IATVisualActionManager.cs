using System.Collections.Generic;

namespace CALBEREL.Atlas.Visualization
{
    /// <summary>
    /// A named group of visual actions.
    /// </summary>
    public interface IATVisualActionManager
    {
        /// <summary>
        /// Name the client knows the manager by.
        /// </summary>
        string Name { get; }

        /// <summary>
        /// The actions of the manager, in the order they were added.
        /// </summary>
        IReadOnlyList<ATVisualAction> Actions { get; }

        /// <summary>
        /// Runs the action with the given ID.
        /// </summary>
        IATVisualActionResult ExecuteAction(string a_containerID, string a_objectID, string a_objectType, string a_actionID, IATVisualParamObject a_param);
    }
}
