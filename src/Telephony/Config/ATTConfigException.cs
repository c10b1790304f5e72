using System;

namespace CALBEREL.Atlas.Telephony.Config
{
    /// <summary>
    /// A telephony configuration object failed validation. The message may contain the
    /// placeholders &lt;Host&gt; and &lt;SIP URI&gt;, which callers replace with field labels.
    /// </summary>
    public class ATTConfigException : Exception
    {
        /// <summary>
        /// Creates the exception with its message.
        /// </summary>
        public ATTConfigException(string a_message)
            : base(a_message)
        {
        }
    }
}
