/*
 * Singleton action manager for the PBX container in the configuration module. A static constructor
 * creates the instance, whose private constructor registers two container-wide actions: PBX
 * warnings and the MXP proxy check. Instance returns that stored object, and Name mirrors
 * ObjectName.
 */
using CALBEREL.Atlas.Config.Base;
using CALBEREL.Atlas.Visualization;

namespace CALBEREL.Atlas.Visualization.Config.Telephony
{
    /// <summary>
    /// <see cref="ATVisualActionManager"/> implementation container with pbx actions
    /// </summary>
    internal sealed class ActionManagerPBXContainer : ATVisualActionManager
    {
        /// <summary>
        /// Assigned once, in the static constructor.
        /// </summary>
        private static readonly ActionManagerPBXContainer instance;

        /*---------------------------------------------------------------*/
        static ActionManagerPBXContainer()
        /*---------------------------------------------------------------*/
        {
            // Because a static constructor is declared, first access to any static member triggers
            // it; reading ObjectName therefore also builds the instance and registers its actions.
            instance = new ActionManagerPBXContainer();
        }

        /*---------------------------------------------------------------*/
        private ActionManagerPBXContainer()
            :base(Administrator.IsAdmin)
        /*---------------------------------------------------------------*/
        {
            // Only the static constructor calls this private constructor, so the actions are
            // registered once.
            this.CollectClientActions();
        }

        /*---------------------------------------------------------------*/
        public static ActionManagerPBXContainer Instance
        /*---------------------------------------------------------------*/
        {
            get
            {
                return instance;
            }
        }

        /*---------------------------------------------------------------*/
        public static string ObjectName
        /*---------------------------------------------------------------*/
        {
            get
            {
                // Name returns this same value.
                return "ActionManager.TelConfig.PBXContainer";
            }
        }

        /*---------------------------------------------------------------*/
        public override string ModuleId
        /*---------------------------------------------------------------*/
        {
            get
            {
                return "ConfigModule";
            }
        }

        /*---------------------------------------------------------------*/
        public override string Name
        /*---------------------------------------------------------------*/
        {
            get
            {
                return ObjectName;
            }
        }

        /*---------------------------------------------------------------*/
        private void CollectClientActions()
        /*---------------------------------------------------------------*/
        {
            // Two actions, in this order: PBX warnings, then the MXP proxy check.
            this.RemoveAllActions();
            this.AddNewAction(new ActionPBXWarnings());
            this.AddNewAction(new ActionPBXMXPCheckProxy());
        }
    }
}
