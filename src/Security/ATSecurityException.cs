using System;

namespace CALBEREL.Atlas.Security
{
    /// <summary>
    /// The caller lacks the right for an operation.
    /// </summary>
    public class ATSecurityException : Exception
    {
        /// <summary>
        /// Exception with a message.
        /// </summary>
        public ATSecurityException(string a_message) : base(a_message)
        {
        }

        /// <summary>
        /// The message shown to the client.
        /// </summary>
        public string GetExceptionMessage()
        {
            return Message;
        }
    }
}
