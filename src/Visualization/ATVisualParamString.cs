namespace CALBEREL.Atlas.Visualization
{
    /// <summary>
    /// Parameter object holding one string.
    /// </summary>
    public class ATVisualParamString : IATVisualParamObject
    {
        /// <summary>
        /// Empty string parameter.
        /// </summary>
        public ATVisualParamString()
        {
        }

        /// <summary>
        /// String parameter with a value.
        /// </summary>
        public ATVisualParamString(string a_value)
        {
            Value = a_value;
        }

        /// <summary>
        /// The string.
        /// </summary>
        public string Value { get; set; }

        /// <summary>
        /// The string.
        /// </summary>
        public override string ToString()
        {
            return Value;
        }
    }
}
