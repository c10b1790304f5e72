namespace CALBEREL.Atlas.Visualization
{
    /// <summary>
    /// Error object carried by an error result.
    /// </summary>
    public class ATVisualParamObjectError : IATVisualParamObject
    {
        /// <summary>
        /// Error with a message.
        /// </summary>
        public ATVisualParamObjectError(string a_message) : this(a_message, 0)
        {
        }

        /// <summary>
        /// Error with a message and a code.
        /// </summary>
        public ATVisualParamObjectError(string a_message, int a_errorCode)
        {
            Message = a_message;
            ErrorCode = a_errorCode;
        }

        /// <summary>
        /// Text of the error.
        /// </summary>
        public string Message { get; }

        /// <summary>
        /// Code of the error; 0 when none was given.
        /// </summary>
        public int ErrorCode { get; }

        /// <summary>
        /// The message.
        /// </summary>
        public override string ToString()
        {
            return Message;
        }
    }
}
