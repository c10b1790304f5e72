/*
 * Singleton action manager for a single PBX line in the configuration module. Its constructor
 * registers the line property, delete, diagnostic and usage actions.
 */
using CALBEREL.Atlas.Visualization;
using CALBEREL.Atlas.Config.Base;

namespace CALBEREL.Atlas.Visualization.Config.Telephony
{
    internal sealed class ActionManagerLine : ATVisualActionManager
    {
        /// <summary>
        /// Built once by the static initializer; the private constructor keeps it the only
        /// instance.
        /// </summary>
        public static readonly ActionManagerLine Instance = new ActionManagerLine();

        public static string ObjectName { get { return "ActionManager.TelConfig.PBXLine"; } }

        private ActionManagerLine() : base(Administrator.IsAdmin)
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
            // ActionLineProperty, the line's OpenObject property action, is registered first.
            AddNewAction(new ActionLineProperty());
            AddNewAction(new ActionLineDelete());
            AddNewAction(new ActionLineDiagnostic());
            AddNewAction(new ActionLineUsage());
        }
    }
}
