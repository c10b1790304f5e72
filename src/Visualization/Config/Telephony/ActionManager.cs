/*
 * Defines two singleton action managers for the satellite part of the config module.
 * ActionManagerSatelliteContainer holds the container-level action that creates a satellite.
 * ActionManagerSatellite holds the actions that work on a single satellite, such as start, stop,
 * log file handling and removal. Each one is created once, in its static constructor, and fills
 * its action list in its private constructor.
 */
using Satellite = CALBEREL.Atlas.Satellite;
using MyConfig = CALBEREL.Atlas.Config;
using CALBEREL.Atlas.Security;
using CALBEREL.Atlas.Visualization;
using CALBEREL.Atlas.Directory;
using CALBEREL.Atlas.Telephony.Config;
using CALBEREL.Atlas.Config.Base;
using CALBEREL.Atlas.Config;
using CALBEREL.Atlas.Config.Telephony;
using CALBEREL.Atlas.Config.Telephony.Visualisation;
using CALBEREL.Atlas.Satellite.StateMachine;

namespace CALBEREL.Atlas.Visualization.Config.Telephony
{
    /// <summary>
    /// Der ActionManager für die VIS Schicht ist ein spezialisierte Implementierung des ActionManagers. 
    /// Der ActionManager ist zentrale Anlaufstelle aller Module der VIS Schicht um die allgemeinen visuellen Vorgänge zu steuern.
    /// </summary>
    internal sealed class ActionManagerSatelliteContainer : ATVisualActionManager
    {
        #region Standard

        /// <summary>
        /// Set only by the static constructor, so every caller shares the one instance.
        /// </summary>
        public static ActionManagerSatelliteContainer Instance { get; }

        public static string ObjectName { get { return "ActionManager.Satellite.Container"; } }

        public override string ModuleId { get { return "ConfigModule"; } }
            
        public override string Name { get { return ObjectName; } }

        #endregion

        /// <summary>
        /// Runs once, before first use of the type, which makes the instance creation thread-safe
        /// under the CLR's type initialization rules.
        /// </summary>
        static ActionManagerSatelliteContainer()
        {
            Instance = new ActionManagerSatelliteContainer();
        }
        /// <summary>
        /// Passes Administrator.IsAdmin to the base manager before the actions are registered.
        /// </summary>
        private ActionManagerSatelliteContainer()
            : base(Administrator.IsAdmin)
        {
            CollectClientActions();
        }

        private void CollectClientActions()
        {
            // Empties the list first so that repeated calls cannot register an action twice.
            RemoveAllActions();
            AddNewAction(new ActionSatelliteNew());
            AddNewAction(new ActionSatelliteOngoingUpdates());
        }
    }

	/// <summary>
	/// Manages the actions that work on one existing satellite, in contrast to the container
	/// manager above.
	/// </summary>
	internal sealed class ActionManagerSatellite : ATVisualActionManager
    {
        #region Standard

        /// <summary>
        /// Shared instance, built once by the static constructor below.
        /// </summary>
        public static ActionManagerSatellite Instance { get; }

        public static string ObjectName { get { return "ActionManager.Satellite"; } }

        public override string ModuleId { get { return "ConfigModule"; } }
            
        public override string Name { get { return ObjectName; } }

        #endregion

        /// <summary>
        /// Creates the single instance the first time the type is used.
        /// </summary>
        static ActionManagerSatellite()
        {
            Instance = new ActionManagerSatellite();
        }
        private ActionManagerSatellite()
            : base(Administrator.IsAdmin)
        {
            CollectClientActions();
        }

        private void CollectClientActions()
        {
            // Clears any registered actions first so that the list below is the complete set.
            RemoveAllActions();
            AddNewAction(new ActionSatelliteModify());
            AddNewAction(new ActionSatelliteShowLogFiles());
            AddNewAction(new ActionSatelliteLogFile());
            AddNewAction(new ActionSatelliteDownloadLogFiles());
            AddNewAction(new ActionSatelliteDeleteLogFiles());
            AddNewAction(new ActionSatelliteContainerLogFiles());
            AddNewAction(new ActionSatelliteExists());
            AddNewAction(new ActionSatelliteIsRunning());
            AddNewAction(new ActionSatelliteStart());
            AddNewAction(new ActionSatelliteStop());
            AddNewAction(new ActionSatelliteUnassign());
            // Twelve actions are registered, in this order.
            AddNewAction(new ActionSatelliteRemove());
        }
    }
}
