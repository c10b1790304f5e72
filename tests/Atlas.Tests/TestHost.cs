using System;
using System.IO;
using System.Linq;
using CALBEREL.Atlas.Loader;
using CALBEREL.Atlas.StunTurn;
using CALBEREL.Atlas.Telephony.Config;
using CALBEREL.Atlas.Telephony.Config.MXP;
using CALBEREL.Atlas.Visualization;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace CALBEREL.Atlas.Tests
{
    /// <summary>
    /// Starts the server objects as the shell does, with every in-memory store emptied.
    /// </summary>
    public static class TestHost
    {
        /// <summary>
        /// Reads the shipped settings, creates the server objects anew and signs in the administrator.
        /// </summary>
        public static void Start()
        {
            Program.Start(Path.Combine(AppContext.BaseDirectory, "Atlas.settings.xml"));
            ATTConfigStore.Instance.Reset();
            ATTMXPSettingsManager.Instance.Clear();
            ATStunTurnSettingsManager.Instance.Clear();
        }

        /// <summary>
        /// Runs one shell command line and gives back what it prints.
        /// </summary>
        public static string Shell(string a_line)
        {
            return Program.Run(a_line);
        }

        /// <summary>
        /// Runs an action of a manager as the shell does.
        /// </summary>
        public static IATVisualActionResult Exec(string a_manager, string a_action, string a_containerId, string a_objectId, IATVisualParamObject a_param)
        {
            var l_manager = (ATVisualActionManager)Visualization.Config.Telephony.ConfigVisTelephonyServices.GetObject(a_manager);
            return l_manager.ExecuteAction(a_containerId, a_objectId, null, a_action, a_param);
        }

        /// <summary>
        /// The parameter object of an action as the shell gets it.
        /// </summary>
        public static T Param<T>(string a_manager, string a_action, string a_containerId, string a_objectId) where T : class
        {
            var l_manager = (ATVisualActionManager)Visualization.Config.Telephony.ConfigVisTelephonyServices.GetObject(a_manager);
            return l_manager.Actions.First(a => a.ActionID == a_action).GetParameter(a_containerId, a_objectId) as T;
        }
    }
}
