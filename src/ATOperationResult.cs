using System;
using System.Collections.Generic;
using System.Linq;

namespace CALBEREL.Atlas
{
    /// <summary>
    /// Outcome of an operation: its data, or failure messages.
    /// </summary>
    public class ATOperationResult<T>
    {
        private readonly List<string> m_messages;

        private ATOperationResult(bool a_failed, T a_data, IEnumerable<string> a_messages)
        {
            Failed = a_failed;
            Data = a_data;
            m_messages = (a_messages ?? Enumerable.Empty<string>()).ToList();
        }

        /// <summary>
        /// A successful outcome with its data.
        /// </summary>
        public static ATOperationResult<T> Success(T a_data)
        {
            return new ATOperationResult<T>(false, a_data, null);
        }

        /// <summary>
        /// A failed outcome with its messages.
        /// </summary>
        public static ATOperationResult<T> Failure(params string[] a_messages)
        {
            return new ATOperationResult<T>(true, default(T), a_messages);
        }

        /// <summary>
        /// True when the operation failed.
        /// </summary>
        public bool Failed { get; }

        /// <summary>
        /// Data of a successful operation; default otherwise.
        /// </summary>
        public T Data { get; }

        /// <summary>
        /// The messages, one a line.
        /// </summary>
        public string GetConcatenatedMessages()
        {
            return string.Join(Environment.NewLine, m_messages);
        }
    }
}
