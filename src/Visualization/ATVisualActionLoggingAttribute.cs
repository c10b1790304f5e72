using System;

namespace CALBEREL.Atlas.Visualization
{
    /// <summary>
    /// Whether and how runs of an action (or of every action of a manager) are logged.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false, Inherited = true)]
    public sealed class ATVisualActionLoggingAttribute : Attribute
    {
        /// <summary>
        /// False turns the logging of runs off.
        /// </summary>
        public bool LoggingEnabled { get; set; } = true;

        /// <summary>
        /// ActionStartStop logs the start of a run too.
        /// </summary>
        public ATVisualActionPrepareLoggingModes PrepareLoggingMode { get; set; }
    }
}
