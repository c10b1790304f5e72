/*
 * Singleton action manager for mobile control configuration in the configuration module. An
 * explicit static constructor creates the one instance, and that instance's private constructor
 * registers five actions. Instance returns the stored object, and Name mirrors ObjectName.
 */
using CALBEREL.Atlas.Config.Base;
using CALBEREL.Atlas.Visualization;

namespace CALBEREL.Atlas.Visualization.Config.Telephony
{
    internal sealed class ActionManagerMobileControlConfiguration : ATVisualActionManager
    {
        /// <summary>
        /// Holds the single instance; it is readonly and assigned only in the static constructor.
        /// </summary>
        private static readonly ActionManagerMobileControlConfiguration instance;

        /*---------------------------------------------------------------*/
        static ActionManagerMobileControlConfiguration()
        /*---------------------------------------------------------------*/
        {
            // Because the class declares a static constructor, the runtime runs it on first access
            // to any static member, so reading ObjectName or Instance creates the instance and
            // registers its actions.
            instance = new ActionManagerMobileControlConfiguration();
        }

        /*---------------------------------------------------------------*/
        private ActionManagerMobileControlConfiguration()
            :base(Administrator.IsAdmin)
        /*---------------------------------------------------------------*/
        {
            // Runs once, for the single instance, because the constructor is private and only the
            // static constructor calls it.
            this.CollectClientActions();
        }

        /*---------------------------------------------------------------*/
        public static ActionManagerMobileControlConfiguration Instance
        /*---------------------------------------------------------------*/
        {
            get
            {
                // Always the object created by the static constructor.
                return instance;
            }
        }

        /*---------------------------------------------------------------*/
        public static string ObjectName
        /*---------------------------------------------------------------*/
        {
            get
            {
                // Unlike the TelConfig managers, this name has no TelConfig segment.
                return "ActionManager.MobileControlConfiguration";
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
            // The five actions registered below cover MXP activation and clearing, the certificate
            // server version, user state and MXP client reset.
            // ActionMobileControlConfigurationGetUserState is the hidden action shown further on.
            this.RemoveAllActions();
            this.AddNewAction(new ActionMobileControlConfigurationActivateMXP());
            this.AddNewAction(new ActionMobileControlConfigurationClearMXP());
            this.AddNewAction(new ActionMobileControlConfigurationGetCertServerVersion());
            this.AddNewAction(new ActionMobileControlConfigurationGetUserState());
            this.AddNewAction(new ActionMobileControlConfigurationResetMXPClients());
        }
    }
}
