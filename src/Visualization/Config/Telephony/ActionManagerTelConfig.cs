/*
 * Singleton action manager for general telephony configuration requests in the configuration
 * module. Its constructor registers actions that return extended-settings information and line
 * variable configuration, and one that checks PBX connectivity.
 */
using CALBEREL.Atlas.Visualization;
using CALBEREL.Atlas.Config.Base;
using CALBEREL.Atlas.Config.Telephony;

namespace CALBEREL.Atlas.Visualization.Config.Telephony
{
    /// <summary>
    /// Action logging is turned off for this manager, the same setting ActionManagerVirtualLine
    /// uses.
    /// </summary>
    [ATVisualActionLogging(LoggingEnabled=false)]
    internal sealed class ActionManagerTelConfig : ATVisualActionManager
    {
        public static readonly ActionManagerTelConfig Instance = new ActionManagerTelConfig();

        public static string ObjectName { get { return "ActionManager.TelConfig"; } }

        private ActionManagerTelConfig() : base(Administrator.IsAdmin)
        {
            CollectClientActions();
        }

        #region ATVisualActionManager members
        public override string Name
        {
            get { return ObjectName; }
        }

        public override string ModuleId
        {
            get { return "ConfigModule"; }
        }
        #endregion

        private void CollectClientActions()
        {
            RemoveAllActions();
            // These three actions serve lookups and a connectivity check rather than a specific
            // stored object.
            AddNewAction(new ActionGetExtendedSettingsInfo());
            AddNewAction(new ActionGetLineVarConfig());
            AddNewAction(new ActionPBXConnectivityCheck());
        }
    }
}
