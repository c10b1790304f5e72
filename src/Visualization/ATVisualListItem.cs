using System.Collections.Generic;

namespace CALBEREL.Atlas.Visualization
{
    /// <summary>
    /// One entry of a list the client edits: key, text, selection and named string properties.
    /// </summary>
    public class ATVisualListItem
    {
        /// <summary>
        /// Item whose key is a_key's text (a Guid gives its standard form).
        /// </summary>
        public ATVisualListItem(object a_key, string a_value, bool a_selected)
        {
            Key = a_key == null ? null : a_key.ToString();
            Value = a_value;
            Selected = a_selected;
        }

        /// <summary>
        /// Key of the item.
        /// </summary>
        public string Key { get; set; }

        /// <summary>
        /// Text of the item.
        /// </summary>
        public string Value { get; set; }

        /// <summary>
        /// True when the item is selected.
        /// </summary>
        public bool Selected { get; set; }

        /// <summary>
        /// Named string properties of the item.
        /// </summary>
        public Dictionary<string, string> Properties { get; } = new Dictionary<string, string>();
    }
}
