/*
 * Singleton action manager for the dial-parameter container in the configuration module. Its only
 * registered action creates a new dial parameter.
 */
using CALBEREL.Atlas.Visualization;
using CALBEREL.Atlas.Config.Base;

namespace CALBEREL.Atlas.Visualization.Config.Telephony
{
    internal sealed class ActionManagerDialParamContainer : ATVisualActionManager
    {
        /// <summary>
        /// The only instance; building it runs CollectClientActions through the private
        /// constructor.
        /// </summary>
        public static readonly ActionManagerDialParamContainer Instance = new ActionManagerDialParamContainer();

        public static string ObjectName { get { return "ActionManager.TelConfig.DialParamContainer"; } }

        private ActionManagerDialParamContainer()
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
            // ActionDialParamNew is the single action this manager offers.
            AddNewAction(new ActionDialParamNew());
        }
    }
}
