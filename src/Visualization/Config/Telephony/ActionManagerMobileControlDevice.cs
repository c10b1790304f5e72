/*
 * Singleton action manager for one mobile control device in the configuration module. A static
 * constructor creates the instance, and its private constructor registers the lock, unlock, delete
 * and details actions. Instance returns that stored object, and Name returns the same string as
 * ObjectName.
 */
using CALBEREL.Atlas.Config.Base;
using CALBEREL.Atlas.Visualization;

namespace CALBEREL.Atlas.Visualization.Config.Telephony
{
    /// <summary>
    /// <see cref="ATVisualActionManager"/> implementation for actions an a single mobile control device
    /// </summary>
    internal sealed class ActionManagerMobileControlDevice : ATVisualActionManager
    {
        /// <summary>
        /// Assigned exactly once, in the static constructor.
        /// </summary>
        private static readonly ActionManagerMobileControlDevice instance;

        /*---------------------------------------------------------------*/
        static ActionManagerMobileControlDevice()
        /*---------------------------------------------------------------*/
        {
            // With an explicit static constructor, first use of any static member, ObjectName
            // included, builds the instance and its action list.
            instance = new ActionManagerMobileControlDevice();
        }

        /*---------------------------------------------------------------*/
        private ActionManagerMobileControlDevice()
            : base (Administrator.IsAdmin)
        /*---------------------------------------------------------------*/
        {
            // Called from the private constructor only, so the actions are registered once.
            this.CollectClientActions();
        }

        /*---------------------------------------------------------------*/
        public static ActionManagerMobileControlDevice Instance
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
                // The string puts ActionManager last, unlike the ActionManager.TelConfig names of
                // the other managers; Name returns the same value.
                return "MobileControlDevice.ActionManager";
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
            // Four single-device actions, in this order: lock, unlock, delete, details.
            this.RemoveAllActions();
            this.AddNewAction(new ActionMobileControlDeviceLock());
            this.AddNewAction(new ActionMobileControlDeviceUnlock());
            this.AddNewAction(new ActionMobileControlDeviceDelete());
            this.AddNewAction(new ActionMobileControlDeviceDetails());
        }
    }
}
