using System;

namespace CALBEREL.Atlas
{
    /// <summary>
    /// A module (server object) the code needs is not there.
    /// </summary>
    public class ATModuleNotFoundException : Exception
    {
        /// <summary>
        /// Exception with a default message.
        /// </summary>
        public ATModuleNotFoundException() : base("A required module was not found.")
        {
        }

        /// <summary>
        /// Exception with a message.
        /// </summary>
        public ATModuleNotFoundException(string a_message) : base(a_message)
        {
        }
    }
}
