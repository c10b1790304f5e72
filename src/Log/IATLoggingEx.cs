using System;

namespace CALBEREL.Atlas.Log
{
    /// <summary>
    /// A logger of one module and category.
    /// </summary>
    public interface IATLoggingEx
    {
        /// <summary>
        /// Logs an error of a_source with its exception.
        /// </summary>
        void LOG_ERROR(string a_source, Exception a_exception);

        /// <summary>
        /// Logs an error of a_source with a message.
        /// </summary>
        void LOG_ERROR(string a_source, ATFormatString a_message);

        /// <summary>
        /// Logs a line of the given severity.
        /// </summary>
        void LOG_ERROR(ATLogEventType a_type, string a_source, string a_message);

        /// <summary>
        /// Logs a warning of a_source with its exception.
        /// </summary>
        void LOG_WARNING(string a_source, Exception a_exception);

        /// <summary>
        /// Logs a debug line of a_source with an exception.
        /// </summary>
        void LOG_DEBUGHIGH(string a_source, Exception a_exception);

        /// <summary>
        /// Logs a debug line of a_source.
        /// </summary>
        void LOG_DEBUGHIGH(string a_source, string a_message);

        /// <summary>
        /// Logs an information line of a_source.
        /// </summary>
        void LOG_INFO(string a_source, string a_message);

        /// <summary>
        /// Logs an exception as an error.
        /// </summary>
        void ERROR(Exception a_exception);

        /// <summary>
        /// Logs a message as an error.
        /// </summary>
        void ERROR(string a_message);
    }
}
