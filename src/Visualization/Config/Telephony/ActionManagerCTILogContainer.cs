/*
 * Singleton action manager for the CTI log container in the configuration module. Its private
 * constructor registers one action, the general log settings action, when the static Instance
 * field is initialized.
 */
using CALBEREL.Atlas.Visualization;
using CALBEREL.Atlas.Config.Base;

namespace CALBEREL.Atlas.Visualization.Config.Telephony
{
    internal sealed class ActionManagerCTILogContainer : ATVisualActionManager
    {
        /// <summary>
        /// The only instance; the constructor is private, so every caller shares this object and
        /// its action list.
        /// </summary>
        public static readonly ActionManagerCTILogContainer Instance = new ActionManagerCTILogContainer();

       
        /// <summary>
        /// Name returns this same string, so the static value and the instance's name always match.
        /// </summary>
        public static string ObjectName { get { return "ActionManager.TelConfig.CTILogContainer"; } }

        private ActionManagerCTILogContainer() : base(Administrator.IsAdmin)
        {
            CollectClientActions();
        }

        #region ATVisualActionManager members
        /*---------------------------------------------------------------*/
        public override string Name
        /*---------------------------------------------------------------*/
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
            // ActionCTILogsGeneralSettings is the only action registered here.
            AddNewAction(new ActionCTILogsGeneralSettings());
        }
    }
}
