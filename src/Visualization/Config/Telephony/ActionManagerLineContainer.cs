/*
 * Singleton action manager for the PBX line container in the configuration module. Its constructor
 * registers the actions that create a line and delete several or all lines.
 */
using CALBEREL.Atlas.Visualization;
using CALBEREL.Atlas.Config.Base;

namespace CALBEREL.Atlas.Visualization.Config.Telephony
{
    internal sealed class ActionManagerLineContainer : ATVisualActionManager
    {
        /// <summary>
        /// The only instance; building it runs CollectClientActions through the private
        /// constructor.
        /// </summary>
        public static readonly ActionManagerLineContainer Instance = new ActionManagerLineContainer();

        public static string ObjectName { get { return "ActionManager.TelConfig.PBXLineContainer"; } }

        private ActionManagerLineContainer() : base(Administrator.IsAdmin)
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
            // Three container-level actions are added in this order: new, delete multiple, delete
            // all.
            AddNewAction(new ActionLineNew());
            AddNewAction(new ActionLineDeleteMultiple());
            AddNewAction(new ActionLineDeleteAll());
        }
    }
}
