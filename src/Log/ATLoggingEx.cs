/*
 * Appends one line per log call to a file in the data folder. Every public method funnels into
 * Write, which builds the line and appends it while holding a lock shared by all instances.
 * Exceptions are reduced to their type name and message. Module and category, fixed at
 * construction, appear in every line.
 */
using System;
using System.IO;
using CALBEREL.Atlas.Config;

namespace CALBEREL.Atlas.Log
{
    /// <summary>
    /// Logger writing one line per entry to Atlas.log in the data folder. A log that cannot be
    /// written never fails the caller.
    /// </summary>
    public class ATLoggingEx : IATLoggingEx
    {
        /// <summary>
        /// Static, so all loggers in the process share it and lines from different instances cannot
        /// interleave within one append.
        /// </summary>
        private static readonly object s_fileLock = new object();
        private readonly string m_module;
        private readonly string m_category;

        /// <summary>
        /// Logger of a module and category.
        /// </summary>
        public ATLoggingEx(string a_module, string a_category)
        {
            m_module = a_module;
            m_category = a_category;
        }

        /// <summary>
        /// Path of the log file.
        /// </summary>
        public static string LogFilePath
        {
            // Recomputed on every write, so a changed DataFolder takes effect from the next line.
            get { return Path.Combine(ATConfigFile.DataFolder, "Atlas.log"); }
        }

        /// <inheritdoc/>
        public void LOG_ERROR(string a_source, Exception a_exception)
        {
            Write(ATLogEventType.ERROR, a_source, Describe(a_exception));
        }

        /// <inheritdoc/>
        public void LOG_ERROR(string a_source, ATFormatString a_message)
        {
            // A null format string logs an empty message instead of throwing.
            Write(ATLogEventType.ERROR, a_source, a_message == null ? string.Empty : a_message.ToString());
        }

        /// <inheritdoc/>
        public void LOG_ERROR(ATLogEventType a_type, string a_source, string a_message)
        {
            Write(a_type, a_source, a_message);
        }

        /// <inheritdoc/>
        public void LOG_WARNING(string a_source, Exception a_exception)
        {
            Write(ATLogEventType.WARNING, a_source, Describe(a_exception));
        }

        /// <inheritdoc/>
        public void LOG_DEBUGHIGH(string a_source, Exception a_exception)
        {
            Write(ATLogEventType.DebugHigh, a_source, Describe(a_exception));
        }

        /// <inheritdoc/>
        public void LOG_DEBUGHIGH(string a_source, string a_message)
        {
            Write(ATLogEventType.DebugHigh, a_source, a_message);
        }

        /// <inheritdoc/>
        public void LOG_INFO(string a_source, string a_message)
        {
            Write(ATLogEventType.INFO, a_source, a_message);
        }

        /// <inheritdoc/>
        public void ERROR(Exception a_exception)
        {
            Write(ATLogEventType.ERROR, string.Empty, Describe(a_exception));
        }

        /// <inheritdoc/>
        public void ERROR(string a_message)
        {
            // The source is empty, so the line reads "... Module/Category : message".
            Write(ATLogEventType.ERROR, string.Empty, a_message);
        }

        private static string Describe(Exception a_exception)
        {
            // For example, an InvalidOperationException with message "x" yields
            // "InvalidOperationException: x"; the stack trace and inner exceptions are not
            // written.
            return a_exception == null ? string.Empty : a_exception.GetType().Name + ": " + a_exception.Message;
        }

        private void Write(ATLogEventType a_type, string a_source, string a_message)
        {
            // Layout is timestamp, enum name (e.g. DebugHigh), module/category, source, then
            // message. Environment.NewLine is replaced first, so "\r\n" becomes one space, keeping
            // each entry on one line.
            string l_line = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff") + " " + a_type + " " + m_module + "/" + m_category
                + " " + a_source + ": " + (a_message ?? string.Empty).Replace(Environment.NewLine, " ").Replace('\n', ' ');
            // Only IOException and UnauthorizedAccessException are swallowed below; other
            // exceptions reach the caller.
            try
            {
                lock (s_fileLock)
                {
                    File.AppendAllText(LogFilePath, l_line + Environment.NewLine);
                }
            }
            catch (IOException)
            {
            }
            catch (UnauthorizedAccessException)
            {
            }
        }
    }
}
