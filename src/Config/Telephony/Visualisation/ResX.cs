/*
 * Holds the English UI texts for satellite actions, the telephony container and their errors as
 * static members; fixed texts are expression-bodied properties, while texts with a value are
 * methods that pass their arguments to string.Format, so each call builds a new string.
 */
namespace CALBEREL.Atlas.Config.Telephony.Visualisation
{
    /// <summary>
    /// UI texts of the satellite and PBX serialization actions.
    /// </summary>
    public static class ResX
    {
        public static string Ids_ActionCTILogsShowLogfiles => "Show log files";
        public static string Ids_ActionPBX_NoHostIPForProxy => "Enter the host name or IP address of the proxy.";
        /// <summary>
        /// The satellite argument fills the quoted slot; a null argument gives empty quotes, and a
        /// satellite named Alpha yields Log files of satellite 'Alpha' deleted.
        /// </summary>
        public static string Ids_ActionSatelliteDeleteLogFilesChangelog(object a_satellite) => string.Format("Log files of satellite '{0}' deleted", a_satellite);
        public static string Ids_ActionSatelliteEdit => "Edit satellite";
        /// <summary>
        /// Joins action and satellite with a colon and a space, so action Start and satellite Alpha
        /// give Start: Alpha.
        /// </summary>
        public static string Ids_ActionSatelliteExecuteAction(object a_action, object a_satellite) => string.Format("{0}: {1}", a_action, a_satellite);
        public static string Ids_ActionSatelliteNewIpAddress => "Host name or IP address";
        public static string Ids_ActionSatelliteNewIsMonitoringActive => "Monitoring active";
        public static string Ids_ActionSatelliteNewRootPassword => "Root password";
        public static string Ids_ActionSatelliteNewRootPasswordRepeated => "Repeat root password";
        public static string Ids_ActionSatelliteNewSatType => "Satellite type";
        public static string Ids_ActionSatelliteRemove => "Remove satellite";
        public static string Ids_ActionSatelliteRemoveChangeLog(object a_satellite) => string.Format("Satellite '{0}' removed", a_satellite);
        public static string Ids_ActionSatelliteRemoveConfirmation => "Do you really want to remove this satellite?";
        /// <summary>
        /// Any object works as the gateway, since string.Format prints it through its ToString.
        /// </summary>
        public static string Ids_ActionSatelliteRemoveSatelliteIsUsedByXcc(object a_gateway) => string.Format("The satellite is used by the gateway '{0}' and cannot be removed.", a_gateway);
        public static string Ids_ActionSatelliteStart => "Start satellite";
        public static string Ids_ActionSatelliteStop => "Stop satellite";
        public static string Ids_ActionSatelliteUnassign => "Unassign satellite";
        public static string Ids_ConfigurationDisplayName => "Configuration";
        public static string Ids_Description => "Description";
        public static string Ids_DisplayNameCTIContainer => "Telephony";
        public static string Ids_ErrWrongParameter(object a_param) => string.Format("Invalid parameter: {0}", a_param);
        /// <summary>
        /// An ATGuid argument is printed through its ToString, so it appears in the hyphenated D
        /// form.
        /// </summary>
        public static string Ids_Ex_noObjectWithGUIDFound(object a_guid) => string.Format("No object with GUID {0} was found.", a_guid);
        /// <summary>
        /// The path is shown exactly as passed, between single quotes.
        /// </summary>
        public static string Ids_LogfileMissingOrEmpty(object a_path) => string.Format("The log file '{0}' is missing or empty.", a_path);
        public static string Ids_Name => "Name";
        public static string Ids_NoMXPAccessMethodeDefined => "Choose at least one connection path: over the proxy or over the server.";
        public static string Ids_SatelliteContainerDisplayName => "Satellites";
        public static string Ids_SatelliteStateDescriptionUpdating => "Updating...";
    }
}
