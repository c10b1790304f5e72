using CALBEREL.Atlas.Log;

namespace CALBEREL.Atlas.Visualization
{
    /// <summary>
    /// Writes one line per logged action run to the log.
    /// </summary>
    public static class ATVisualActionLogging
    {
        private static readonly ATLoggingEx s_log = new ATLoggingEx("ConfigModule", "ActionLog");

        /// <summary>
        /// Logs a run: who ran which action on which object path, and what it did.
        /// </summary>
        public static void Log(string a_actionID, string a_userFullName, string a_description, string a_objectPath, object a_details, bool a_isSuperAdmin)
        {
            string l_line = a_actionID + " | " + a_userFullName + (a_isSuperAdmin ? " (superadmin)" : string.Empty)
                + " | " + a_objectPath + " | " + a_description + (a_details == null ? string.Empty : " | " + a_details);
            s_log.LOG_INFO("ATVisualActionLogging.Log", l_line);
        }
    }
}
