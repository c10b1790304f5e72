namespace CALBEREL.Atlas.Visualization
{
    /// <summary>
    /// One named, typed value of a generic parameter object.
    /// </summary>
    public class ATVisualGenericParameter
    {
        /// <summary>
        /// Value with its name and type name.
        /// </summary>
        public ATVisualGenericParameter(string a_name, string a_typeName, object a_value)
        {
            Name = a_name;
            TypeName = a_typeName;
            Value = a_value;
        }

        /// <summary>
        /// Name of the value.
        /// </summary>
        public string Name { get; }

        /// <summary>
        /// Type name of the value.
        /// </summary>
        public string TypeName { get; }

        /// <summary>
        /// The value.
        /// </summary>
        public object Value { get; set; }
    }
}
