using System;

namespace CALBEREL.Atlas.Visualization
{
    /// <summary>
    /// Kind and authorization level of a visual action.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false, Inherited = true)]
    public sealed class ATVisualActionTypeAttribute : Attribute
    {
        /// <summary>
        /// Kind of the action.
        /// </summary>
        public ATVisualActionTypes ActionType { get; set; }

        /// <summary>
        /// Who may run the action.
        /// </summary>
        public ATVisualActionAuthorizationLevels ActionAuthorizationLevel { get; set; }

        /// <summary>
        /// True when the action works on a container rather than on one object.
        /// </summary>
        public bool IsContainerAction { get; set; }
    }
}
