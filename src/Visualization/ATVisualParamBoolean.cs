namespace CALBEREL.Atlas.Visualization
{
    /// <summary>
    /// Parameter object holding one bool.
    /// </summary>
    public class ATVisualParamBoolean : IATVisualParamObject
    {
        /// <summary>
        /// Bool parameter with a value.
        /// </summary>
        public ATVisualParamBoolean(bool a_value)
        {
            Value = a_value;
        }

        /// <summary>
        /// The bool.
        /// </summary>
        public bool Value { get; set; }

        /// <summary>
        /// The bool.
        /// </summary>
        public override string ToString()
        {
            return Value.ToString();
        }
    }
}
