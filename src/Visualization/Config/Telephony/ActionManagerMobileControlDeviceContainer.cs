/*
 * Singleton action manager for a group of mobile control devices in the configuration module. A
 * static constructor creates the instance, whose private constructor registers bulk lock, delete
 * and unlock actions plus a link to the mobile control configuration. Instance returns the stored
 * object, and Name mirrors ObjectName.
 */
using CALBEREL.Atlas.Config.Base;
using CALBEREL.Atlas.Visualization;

namespace CALBEREL.Atlas.Visualization.Config.Telephony
{
    /// <summary>
    /// <see cref="ATVisualActionManager"/> implementation for actions on a group of mobile control devices
    /// </summary>
    internal sealed class ActionManagerMobileControlDeviceContainer : ATVisualActionManager
    {
        /// <summary>
        /// Assigned exactly once, in the static constructor.
        /// </summary>
        private static readonly ActionManagerMobileControlDeviceContainer instance;

        /*---------------------------------------------------------------*/
        static ActionManagerMobileControlDeviceContainer()
        /*---------------------------------------------------------------*/
        {
            // Any first access to a static member of this class, including ObjectName, runs this
            // constructor and so builds the action list.
            instance = new ActionManagerMobileControlDeviceContainer();
        }

        /*---------------------------------------------------------------*/
        private ActionManagerMobileControlDeviceContainer()
            : base(Administrator.IsAdmin)
        /*---------------------------------------------------------------*/
        {
            // Reached only through the static constructor, so the registration happens once.
            this.CollectClientActions();
        }

        /*---------------------------------------------------------------*/
        public static ActionManagerMobileControlDeviceContainer Instance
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
                // The string follows the same suffix pattern as ActionManagerMobileControlDevice;
                // Name returns this value.
                return "MobileControlDeviceContainer.ActionManager";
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
            this.RemoveAllActions();
            // The bulk actions are registered as lock, delete, unlock, in that order.
            this.AddNewAction(new ActionMobileControlDeviceLockMultiple());
            this.AddNewAction(new ActionMobileControlDeviceDeleteMultiple());
            this.AddNewAction(new ActionMobileControlDeviceUnlockMultiple());

            // The container also offers the mobile control configuration action, registered last.
            this.AddNewAction(new ActionMobileControlDeviceContainerMobileControlConfiguration());
        }
    }
}
