/*
 * Singleton action manager for CTI log objects in the configuration module. Building the static
 * Instance runs the constructor, which registers the CTI log property, PBX diagnostic and log-file
 * listing actions.
 */
using CALBEREL.Atlas.Visualization;
using CALBEREL.Atlas.Config.Base;

namespace CALBEREL.Atlas.Visualization.Config.Telephony
{
    internal sealed class ActionManagerCTILog : ATVisualActionManager
    {
        public static readonly ActionManagerCTILog Instance = new ActionManagerCTILog();

        public static string ObjectName { get { return "ActionManager.TelConfig.CTILog"; } }

        private ActionManagerCTILog() : base(Administrator.IsAdmin)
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
            AddNewAction(new ActionCTILogProperty());
            // This manager holds its own ActionPBXDiagnostic object, separate from the one that
            // ActionManagerPBX registers.
            AddNewAction(new ActionPBXDiagnostic());
            AddNewAction(new ActionCTILogsShowLogfiles());
        }
    }
}
