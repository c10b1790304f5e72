using System;

namespace CALBEREL.Atlas.Visualization
{
    /// <summary>
    /// The object type an action works on.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false, Inherited = true)]
    public sealed class ATVisualActionObjectAttribute : Attribute
    {
        /// <summary>
        /// Object type string.
        /// </summary>
        public string ObjectType { get; set; }

        /// <summary>
        /// Detail level of the object.
        /// </summary>
        public ATVisualActionDetails Details { get; set; }
    }
}
