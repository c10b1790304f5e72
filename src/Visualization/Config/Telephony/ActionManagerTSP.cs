/*
 * Singleton action manager for TSP devices in the configuration module. A static constructor
 * stores the one instance in the public static instance field, and Instance returns whatever that
 * field currently holds. The private constructor registers the single TSP settings action.
 */
using CALBEREL.Atlas.Config.Base;
using CALBEREL.Atlas.Visualization;

namespace CALBEREL.Atlas.Visualization.Config.Telephony
{
    /// <summary>
    /// <see cref="ATVisualActionManager"/> implementation for actions on tsp devices
    /// </summary>
    internal sealed class ActionManagerTSP : ATVisualActionManager
    {
        /// <summary>
        /// Reference to the action manager instance
        /// </summary>
        public static ActionManagerTSP instance;

        /*---------------------------------------------------------------*/
        static ActionManagerTSP()
        /*---------------------------------------------------------------*/
        {
            // First access to any static member, including ObjectName or the instance field, runs
            // this and builds the action list.
            instance = new ActionManagerTSP();
        }

        /*---------------------------------------------------------------*/
        private ActionManagerTSP()
            : base(Administrator.IsAdmin)
        /*---------------------------------------------------------------*/
        {
            // Reached once, from the static constructor, since the constructor is private.
            this.CollectClientActions();
        }

        /*---------------------------------------------------------------*/
        public static ActionManagerTSP Instance
        /*---------------------------------------------------------------*/
        {
            get
            {
                // Returns the current value of the instance field; any later assignment to that
                // public field changes what Instance returns.
                return instance;
            }
        }

        /*---------------------------------------------------------------*/
        public static string ObjectName
        /*---------------------------------------------------------------*/
        {
            get
            {
                // Name returns this same string.
                return "ActionManager.TSP";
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
            // ActionTSPSettings is the only action registered.
            this.RemoveAllActions();
            this.AddNewAction(new ActionTSPSettings());
        }
    }
}
