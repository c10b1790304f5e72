/*
 * Singleton action manager for a single dial parameter in the configuration module, registering
 * its property and delete actions. Unlike the other managers shown with it, the class is public.
 */
using CALBEREL.Atlas.Visualization;
using CALBEREL.Atlas.Config.Base;

namespace CALBEREL.Atlas.Visualization.Config.Telephony
{
    public sealed class ActionManagerDialParam : ATVisualActionManager
    {
        /// <summary>
        /// Built once by the static initializer; the private constructor prevents any second
        /// instance.
        /// </summary>
        public static readonly ActionManagerDialParam Instance = new ActionManagerDialParam();

        public static string ObjectName { get { return "ActionManager.TelConfig.DialParam"; } }

        private ActionManagerDialParam()
            : base(Administrator.IsAdmin)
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
            // The property action is added before the delete action.
            AddNewAction(new ActionDialParamProperty());
            AddNewAction(new ActionDialParamDelete());
        }
    }
}
