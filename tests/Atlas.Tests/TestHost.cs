using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Xml.Linq;
using CALBEREL.Atlas.Config;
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
        /// Reads the shipped settings with the given values changed.
        /// </summary>
        public static void Settings(params (string, string)[] a_values)
        {
            XDocument l_doc = XDocument.Load(Path.Combine(AppContext.BaseDirectory, ATConfigFile.FileName));
            foreach ((string l_name, string l_value) in a_values)
            {
                l_doc.Root.Elements("Setting").Single(e => (string)e.Attribute("name") == l_name).SetAttributeValue("value", l_value);
            }
            string l_path = Path.Combine(Path.GetTempPath(), "Atlas.Tests." + Guid.NewGuid() + ".xml");
            l_doc.Save(l_path);
            ATConfigFile.Load(l_path);
            File.Delete(l_path);
        }

        /// <summary>
        /// Waits at most five seconds for a condition; tells whether it came true.
        /// </summary>
        public static bool WaitUntil(Func<bool> a_done)
        {
            Stopwatch l_watch = Stopwatch.StartNew();
            while (!a_done())
            {
                if (l_watch.ElapsedMilliseconds >= 5000)
                {
                    return false;
                }
                Thread.Sleep(10);
            }
            return true;
        }

        /// <summary>
        /// A started listener on a free loopback port; once stopped, its port refuses connections.
        /// </summary>
        public static TcpListener Listen()
        {
            var l_listener = new TcpListener(IPAddress.Loopback, 0);
            l_listener.Start();
            return l_listener;
        }

        /// <summary>
        /// The port a listener took.
        /// </summary>
        public static int Port(TcpListener a_listener)
        {
            return ((IPEndPoint)a_listener.LocalEndpoint).Port;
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
