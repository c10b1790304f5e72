/*
 * Singleton action manager for CTI objects in the configuration module. Its private constructor
 * registers the single action ActionCTISettings.
 */
using CALBEREL.Atlas.Visualization;
using CALBEREL.Atlas.Config.Base;

namespace CALBEREL.Atlas.Visualization.Config.Telephony
{
    internal sealed class ActionManagerCTI : ATVisualActionManager
    {
        /// <summary>
        /// The static field initializer runs the private constructor, and with it
        /// CollectClientActions, once for the type.
        /// </summary>
        public static readonly ActionManagerCTI Instance = new ActionManagerCTI();

        public static string ObjectName { get { return "ActionManager.TelConfig.CTI"; } }

        private ActionManagerCTI() : base(Administrator.IsAdmin)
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
            AddNewAction(new ActionCTISettings());
        }
    }
}
