using System.Collections.Generic;

namespace CALBEREL.Atlas.Visualization
{
    /// <summary>
    /// Parameter object as named values, for clients that do not know the typed parameter class.
    /// </summary>
    public class ATVisualParamGeneric : IATVisualParamObject
    {
        /// <summary>
        /// Generic parameter over the given values.
        /// </summary>
        public ATVisualParamGeneric(Dictionary<string, ATVisualGenericParameter> a_parameters)
        {
            Parameters = a_parameters ?? new Dictionary<string, ATVisualGenericParameter>();
        }

        /// <summary>
        /// The values by name.
        /// </summary>
        public Dictionary<string, ATVisualGenericParameter> Parameters { get; }

        /// <summary>
        /// True when the client changed values.
        /// </summary>
        public bool ValuesChanged { get; set; }

        /// <summary>
        /// The named value, or null when there is none.
        /// </summary>
        public object GetParamValue(string a_name)
        {
            ATVisualGenericParameter l_parameter;
            return Parameters.TryGetValue(a_name, out l_parameter) ? l_parameter.Value : null;
        }
    }
}
