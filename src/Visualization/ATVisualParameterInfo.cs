using CALBEREL.Atlas.Visualization.ATVisualServices;

namespace CALBEREL.Atlas.Visualization
{
    /// <summary>
    /// Describes one parameter (a field or property by name) of a parameter object for the client.
    /// </summary>
    public class ATVisualParameterInfo
    {
        /// <summary>
        /// Info for the named parameter.
        /// </summary>
        public ATVisualParameterInfo(string a_name) : this(a_name, null, false, null)
        {
        }

        /// <summary>
        /// Info with a label.
        /// </summary>
        public ATVisualParameterInfo(string a_name, string a_label) : this(a_name, a_label, false, null)
        {
        }

        /// <summary>
        /// Info with a label and whether a value is required.
        /// </summary>
        public ATVisualParameterInfo(string a_name, string a_label, bool a_mandatory) : this(a_name, a_label, a_mandatory, null)
        {
        }

        /// <summary>
        /// Info with a label, whether a value is required and a description.
        /// </summary>
        public ATVisualParameterInfo(string a_name, string a_label, bool a_mandatory, string a_description)
        {
            Name = a_name;
            Label = a_label;
            Mandatory = a_mandatory;
            Description = a_description;
        }

        /// <summary>
        /// Name of the field or property.
        /// </summary>
        public string Name { get; }

        /// <summary>
        /// Label the client shows.
        /// </summary>
        public string Label { get; }

        /// <summary>
        /// True when a value is required.
        /// </summary>
        public bool Mandatory { get; }

        /// <summary>
        /// Longer description, or null.
        /// </summary>
        public string Description { get; }

        /// <summary>
        /// How the client shows the parameter.
        /// </summary>
        public EnVisualInfo VisualInfo { get; set; }

        /// <summary>
        /// Name, label and flags in one line.
        /// </summary>
        public override string ToString()
        {
            return Name + " (" + Label + (Mandatory ? ", mandatory" : string.Empty) + ", " + VisualInfo + ")";
        }
    }
}
