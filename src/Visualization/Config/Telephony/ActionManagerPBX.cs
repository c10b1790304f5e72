/*
 * Singleton action manager for a single PBX in the configuration module. Its private constructor
 * registers twelve actions, covering properties, deletion, diagnostics, line creation,
 * transactions, log-file handling and dial-parameter properties. Name and ObjectName return the
 * same string.
 */
using CALBEREL.Atlas.Visualization;
using CALBEREL.Atlas.Config.Base;

namespace CALBEREL.Atlas.Visualization.Config.Telephony
{
    internal sealed class ActionManagerPBX : ATVisualActionManager
    {
        /// <summary>
        /// The static initializer creates the only instance and, through the constructor, its
        /// action list.
        /// </summary>
        public static readonly ActionManagerPBX Instance = new ActionManagerPBX();

        #region constructor / destructor
        /*---------------------------------------------------------------*/
        public static string ObjectName { get { return "ActionManager.TelConfig.PBX"; } }

        private ActionManagerPBX()
            : base(Administrator.IsAdmin)
        /*---------------------------------------------------------------*/
        {
            CollectClientActions();
        }
        #endregion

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

        /*---------------------------------------------------------------*/
        private void CollectClientActions()
        /*---------------------------------------------------------------*/
        {
            RemoveAllActions();
            // Twelve actions are added in this order; the log-file actions follow the diagnostic
            // and transaction entries.
            AddNewAction(new ActionPBXProperty());
            AddNewAction(new ActionPBXDelete());
            // ActionManagerCTILog registers a separate ActionPBXDiagnostic object of the same
            // type.
            AddNewAction(new ActionPBXDiagnostic());
            AddNewAction(new ActionPBXLogsShowLogFiles());
            AddNewAction(new ActionPBXLineCreation());
            AddNewAction(new ActionPBXTransactions());
            AddNewAction(new ActionPBXLogsDeleteLogfiles());
            AddNewAction(new ActionPBXLogsDownloadLogfiles());
            AddNewAction(new ActionPBXLogsLogfile());
            AddNewAction(new ActionPBXLogsLogfiles());
            AddNewAction(new ActionPBXLogsRemoveDownloadedLogFilesFile());
            AddNewAction(new ActionPBXDialParamProperty());
        }
    }
}
