using System.Collections.Generic;

namespace CALBEREL.Atlas.Visualization
{
    /// <summary>
    /// How a client shows an action: its ID, text and named display properties.
    /// </summary>
    public class ATVisualActionInfo
    {
        private readonly Dictionary<string, object> m_properties = new Dictionary<string, object>();

        /// <summary>
        /// Info for the given action.
        /// </summary>
        public ATVisualActionInfo(string a_actionID, string a_displayName)
        {
            ActionID = a_actionID;
            DisplayName = a_displayName;
        }

        /// <summary>
        /// ID of the action.
        /// </summary>
        public string ActionID { get; }

        /// <summary>
        /// Text of the action.
        /// </summary>
        public string DisplayName { get; }

        /// <summary>
        /// The display properties (keys as ATVisualActionInfoExtensions.PropIDs).
        /// </summary>
        public IReadOnlyDictionary<string, object> Properties
        {
            get { return m_properties; }
        }

        /// <summary>
        /// Sets a display property; a second call with the same key replaces the value.
        /// </summary>
        public void AddProperty(string a_key, object a_value)
        {
            m_properties[a_key] = a_value;
        }
    }
}
