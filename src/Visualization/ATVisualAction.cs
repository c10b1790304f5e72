namespace CALBEREL.Atlas.Visualization
{
    /// <summary>
    /// One action an admin client can run on an object or container; grouped in an action manager.
    /// </summary>
    public abstract class ATVisualAction
    {
        /// <summary>
        /// ID the client calls the action by.
        /// </summary>
        public abstract string ActionID { get; }

        /// <summary>
        /// Text the client shows for the action.
        /// </summary>
        public abstract string DisplayName { get; }

        /// <summary>
        /// Runs the action.
        /// </summary>
        public abstract IATVisualActionResult Execute(string a_containerID, string a_objectID, IATVisualParamObject a_param);

        /// <summary>
        /// How the client shows the action for the given object.
        /// </summary>
        public abstract ATVisualActionInfo GetActionInfo(string a_objectID, string a_objectType, object a_objectInfo);

        /// <summary>
        /// The parameter object the client fills before running the action.
        /// </summary>
        public abstract IATVisualParamObject GetParameter(string a_containerID, string a_objectID);

        /// <summary>
        /// The parameter as a generic name/value object; null when the action has none.
        /// </summary>
        public virtual ATVisualParamGeneric GetGenericParameter(string a_containerID, string a_objectID)
        {
            return null;
        }
    }
}
