/*
 * Tests the satellite actions through the test host: adding, modifying, starting and stopping,
 * unassigning, removing, existence and running checks, PBX warnings, and the log-file actions. The
 * constructor installs a new satellite manager for each test, both as
 * Base.Satellite.SatelliteManager and under the loader name, and tests wait on its states with
 * WaitFor. The later theories replace it with ScriptedSatellites, a DispatchProxy that reports a
 * fixed state and raises scripted state changes, so that state mappings and assignment outcomes
 * can be tried directly. SetFreeSwitchSatellite links the softswitch PBX to a satellite, which the
 * remove, running and warning tests depend on.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using CALBEREL.Atlas.Config.Telephony.Visualisation;
using CALBEREL.Atlas.Loader;
using CALBEREL.Atlas.Satellite;
using CALBEREL.Atlas.Satellite.StateMachine;
using CALBEREL.Atlas.Telephony.Config;
using CALBEREL.Atlas.Telephony.Config.ATTConfigPBX;
using CALBEREL.Atlas.Visualization;
using CALBEREL.Atlas.Visualization.ATVisualServices;
using CALBEREL.Atlas.Visualization.Config.Telephony;
using Xunit;
using Base = CALBEREL.Atlas.Config.Base;

namespace CALBEREL.Atlas.Tests
{
    public class SatelliteTests
    {
        /// <summary>
        /// Manager of the container actions (new, ongoing updates). Actions on one satellite go
        /// through cManager.
        /// </summary>
        private const string cContainer = "ActionManager.Satellite.Container";
        private const string cManager = "ActionManager.Satellite";

        /// <summary>
        /// xUnit creates an instance per test, so every test gets its own manager and starts with
        /// no satellites, as NewIsRefusedAndLeavesNoSatellite asserts.
        /// </summary>
        public SatelliteTests()
        {
            TestHost.Start();
            TestHost.Settings(("SatelliteStepMilliseconds", "20"));
            var l_satellites = new SatelliteManagerStandIn();
            // The same manager is set on the static and registered with the loader, so the actions
            // and the test helpers see the same satellites.
            Base.Satellite.SatelliteManager = l_satellites;
            ATLoaderServices.Register("SatelliteManagement", "SatelliteManagementManager", l_satellites);
        }

        /// <summary>
        /// Reads the static on every access, so after ScriptedSatellites.Install it returns the
        /// proxy.
        /// </summary>
        private static ISatelliteManager Satellites => Base.Satellite.SatelliteManager;

        private static IATVisualActionResult New(string a_name, string a_host, string a_password, string a_repeated = null)
        {
            var l_param = TestHost.Param<CFGSatellite>(cContainer, "Satellite.Container.ActionIdNew", null, null);
            l_param.Name = a_name;
            l_param.Host = a_host;
            l_param.Port = 8021;
            l_param.RootPassword = a_password;
            // A null a_repeated repeats the password, so only the mismatch case passes a different
            // value.
            l_param.RootPasswordRepeated = a_repeated ?? a_password;
            return TestHost.Exec(cContainer, "Satellite.Container.ActionIdNew", null, null, l_param);
        }

        /// <summary>
        /// Adds a satellite and, when asked, waits (bounded) until it rests in Running.
        /// </summary>
        private static string Add(string a_name, string a_host, bool a_waitRunning = true)
        {
            // Every added satellite uses the same password.
            Assert.Equal(EnActionResult.Ok, New(a_name, a_host, "secret").Result);
            // Finds the new satellite by name. Two satellites with the same name would make Single
            // throw.
            ATGuid l_guid = Satellites.GetSatellites().Single(g => Satellites.GetSatelliteInfo(g).SatelliteInfo.SatelliteName == a_name);
            if (a_waitRunning)
            {
                // Callers that pass false go on while the satellite may still be starting. They
                // use only actions that do not depend on Running.
                WaitFor(l_guid.ToString(), States.Running);
            }
            return l_guid.ToString();
        }

        private static void WaitFor(string a_guid, States a_state)
        {
            // WaitUntil polls with a time limit. A timeout fails the test with the state it was
            // waiting for.
            Assert.True(TestHost.WaitUntil(() => Satellites.GetSatelliteInfo(new ATGuid(a_guid)).State == a_state), $"satellite not {a_state} in time");
        }

        private static IATVisualActionResult Exec(string a_action, string a_object, IATVisualParamObject a_param = null)
        {
            return TestHost.Exec(cManager, a_action, null, a_object, a_param);
        }

        private static string Message(IATVisualActionResult a_result)
        {
            // Valid only when Param is an error object; on success the cast throws.
            return ((ATVisualParamObjectError)a_result.Param).Message;
        }

        private static bool Disabled(string a_action, string a_object)
        {
            var l_manager = (ATVisualActionManager)ConfigVisTelephonyServices.GetObject(cManager);
            // Checks for the "Disabled" key with the satellite object type, unlike
            // PbxTests.Hidden, which passes no type.
            return l_manager.Actions.First(a => a.ActionID == a_action).GetActionInfo(a_object, "Satellite.ObjectType", null).Properties.ContainsKey("Disabled");
        }

        /// <summary>
        /// Takes the first PBX of the FreeSwitch type and stores the given satellite id in its
        /// configuration. An empty guid string unlinks it. Detach is called before Modify, and the
        /// tests rely on this pair to persist the change. Returns the saved PBX.
        /// </summary>
        private static ATTPBXObjectSerial SetFreeSwitchSatellite(string a_satellite)
        {
            IATTPBXManager l_pbxs = new ATTConfigManager(true).PBXManager;
            var l_pbx = l_pbxs.Query(ATTPBXQueryParam.PBXType, ATTPBXType.FreeSwitch.ToString()).Cast<ATTPBXObjectSerial>().First();
            var l_config = new FreeSwitch(l_pbx);
            l_config.SatelliteID = new ATGuid(a_satellite);
            l_config.Detach();
            l_pbxs.Modify(ref l_pbx);
            return l_pbx;
        }

        [Fact]
        public void AddTwoSatellitesAndList()
        {
            // Both satellites are awaited until Running, so the list shows the Running state name.
            string l_first = Add("Sat1", "127.0.0.1");
            string l_second = Add("Sat2", "127.0.0.2");
            string l_list = TestHost.Shell("list satellites");
            Assert.Contains(l_first, l_list);
            Assert.Contains(l_second, l_list);
            Assert.Contains("Name = Sat2", l_list);
            Assert.Contains("StateName = Running", l_list);
        }

        /// <summary>
        /// A password mismatch, an unresolvable host name and an empty password are each refused
        /// with their own message. After every refusal no satellite is left behind.
        /// </summary>
        [Theory]
        [InlineData("127.0.0.1", "a", "b", "The passwords do not match.")]
        [InlineData("sat.example", "a", "a", "Invalid parameter: Host name or IP address")]
        [InlineData("127.0.0.1", "", "", "The satellite refused the root password.")]
        public void NewIsRefusedAndLeavesNoSatellite(string a_host, string a_password, string a_repeated, string a_message)
        {
            var l_result = New("Sat1", a_host, a_password, a_repeated);
            Assert.Equal(EnActionResult.Error, l_result.Result);
            Assert.Equal(a_message, Message(l_result));
            Assert.Empty(Satellites.GetSatellites());
        }

        [Fact]
        public void SameHostAndPortIsRefusedWithTheManagersMessage()
        {
            // There is no wait, because the duplicate check only needs the first satellite to be
            // registered. The second one uses the same host and the fixed port.
            Add("Sat1", "127.0.0.1", false);
            var l_result = New("Sat2", "127.0.0.1", "secret");
            Assert.Equal(EnActionResult.Error, l_result.Result);
            Assert.Contains("127.0.0.1:8021", Message(l_result));
            Assert.Single(Satellites.GetSatellites());
        }

        /// <summary>
        /// Name, description and monitoring change in one modify. The same parameter with an empty
        /// name is then refused.
        /// </summary>
        [Fact]
        public void ModifyChangesNameDescriptionAndMonitoring()
        {
            string l_sat = Add("Sat1", "127.0.0.1", false);
            var l_param = TestHost.Param<CFGSatellite>(cManager, "Satellite.ActionIdModify", null, l_sat);
            l_param.Name = "Branch";
            l_param.Description = "second floor";
            l_param.IsMonitoringActive = true;
            Assert.Equal(EnActionResult.Ok, Exec("Satellite.ActionIdModify", l_sat, l_param).Result);
            var l_info = Satellites.GetSatelliteInfo(new ATGuid(l_sat)).SatelliteInfo;
            Assert.Equal(("Branch", "second floor", true), (l_info.SatelliteName, l_info.SatelliteDescription, l_info.IsMonitoringActive));

            l_param.Name = "";
            Assert.Equal(EnActionResult.Error, Exec("Satellite.ActionIdModify", l_sat, l_param).Result);
        }

        /// <summary>
        /// Start is disabled while Running and Stop is disabled while Stopped. Repeating the action
        /// the current state already reflects returns Error.
        /// </summary>
        [Fact]
        public void StopAndStartFollowTheState()
        {
            string l_sat = Add("Sat1", "127.0.0.1");
            Assert.True(Disabled("Satellite.ActionIdStart", l_sat));
            Assert.False(Disabled("Satellite.ActionIdStop", l_sat));

            Assert.Equal(EnActionResult.Ok, Exec("Satellite.ActionIdStop", l_sat).Result);
            WaitFor(l_sat, States.Stopped);
            Assert.False(Disabled("Satellite.ActionIdStart", l_sat));
            Assert.True(Disabled("Satellite.ActionIdStop", l_sat));
            Assert.Equal(EnActionResult.Error, Exec("Satellite.ActionIdStop", l_sat).Result);

            Assert.Equal(EnActionResult.Ok, Exec("Satellite.ActionIdStart", l_sat).Result);
            WaitFor(l_sat, States.Running);
            Assert.Equal(EnActionResult.Error, Exec("Satellite.ActionIdStart", l_sat).Result);
        }

        /// <summary>
        /// Unassigning an unknown guid gives Error. The release finishes asynchronously, so the
        /// test waits before the existence check, and the result of that wait is not asserted.
        /// </summary>
        [Fact]
        public void UnassignReleasesTheSatellite()
        {
            string l_sat = Add("Sat1", "127.0.0.1");
            Assert.Equal(EnActionResult.Ok, Exec("Satellite.ActionIdUnassign", l_sat).Result);
            Assert.Equal(EnActionResult.Error, Exec("Satellite.ActionIdUnassign", Guid.NewGuid().ToString()).Result);
            TestHost.WaitUntil(() => !Satellites.HasSatellite(new ATGuid(l_sat)));
            Assert.Equal(EnActionResult.Error, Exec("Satellite.ActionIdSatelliteExists", l_sat).Result);
        }

        /// <summary>
        /// Removal is refused while the softswitch PBX refers to the satellite, and the message
        /// names that PBX. After unlinking, removal succeeds once and then returns Error.
        /// </summary>
        [Fact]
        public void RemoveIsRefusedWhileTheSoftswitchRunsOnTheSatellite()
        {
            string l_sat = Add("Sat1", "127.0.0.1");
            ATTPBXObjectSerial l_pbx = SetFreeSwitchSatellite(l_sat);
            var l_refused = Exec("Satellite.ActionIdRemove", l_sat);
            Assert.Equal(EnActionResult.Error, l_refused.Result);
            Assert.Contains(l_pbx.Name, Message(l_refused));
            Assert.True(Satellites.HasSatellite(new ATGuid(l_sat)));

            SetFreeSwitchSatellite(ATGuid.Empty.ToString());
            Assert.Equal(EnActionResult.Ok, Exec("Satellite.ActionIdRemove", l_sat).Result);
            Assert.False(Satellites.HasSatellite(new ATGuid(l_sat)));
            Assert.Equal(EnActionResult.Error, Exec("Satellite.ActionIdRemove", l_sat).Result);
        }

        /// <summary>
        /// A string that is not a guid gives Error, just like an unknown guid.
        /// </summary>
        [Fact]
        public void ExistsOnlyForASatellite()
        {
            string l_sat = Add("Sat1", "127.0.0.1", false);
            Assert.Equal(EnActionResult.Ok, Exec("Satellite.ActionIdSatelliteExists", l_sat).Result);
            Assert.Equal(EnActionResult.Error, Exec("Satellite.ActionIdSatelliteExists", Guid.NewGuid().ToString()).Result);
            Assert.Equal(EnActionResult.Error, Exec("Satellite.ActionIdSatelliteExists", "nonsense").Result);
        }

        /// <summary>
        /// The running check accepts a satellite guid or a PBX guid. A PBX without a satellite
        /// counts as running. A PBX on a stopped satellite gives Error, with the satellite's host
        /// in the error parameter.
        /// </summary>
        [Fact]
        public void IsRunningForASatelliteAndForThePbxOnIt()
        {
            string l_sat = Add("Sat1", "127.0.0.1");
            // Makes sure the PBX is unlinked before the first check, whatever an earlier step left
            // there.
            string l_pbx = SetFreeSwitchSatellite(ATGuid.Empty.ToString()).Guid.ToString();
            Assert.Equal(EnActionResult.Ok, Exec("Satellite.ActionIdSatelliteIsRunning", l_pbx).Result);

            SetFreeSwitchSatellite(l_sat);
            Assert.Equal(EnActionResult.Ok, Exec("Satellite.ActionIdSatelliteIsRunning", l_sat).Result);
            Assert.Equal(EnActionResult.Ok, Exec("Satellite.ActionIdSatelliteIsRunning", l_pbx).Result);

            Exec("Satellite.ActionIdStop", l_sat);
            WaitFor(l_sat, States.Stopped);
            var l_stopped = Exec("Satellite.ActionIdSatelliteIsRunning", l_pbx);
            Assert.Equal(EnActionResult.Error, l_stopped.Result);
            Assert.Equal("127.0.0.1", ((ATVisualParamObjectErrorSatellite)l_stopped.Param).Host);
        }

        /// <summary>
        /// Both warnings start false. Stopping the listener makes the Mobile PBX unreachable, and
        /// stopping the satellite flags the softswitch on it. The PBX list then shows the Mobile
        /// PBX as Offline.
        /// </summary>
        [Fact]
        public void WarningsFlagAnUnreachableMobilePbxAndASoftswitchOnAStoppedSatellite()
        {
            Func<CFGPBXWarningsParam> l_warnings = () => (CFGPBXWarningsParam)TestHost.Exec("ActionManager.TelConfig.PBXContainer", "PBX.ActionIdWarnings", null, null, null).Param;
            var l_listener = TestHost.Listen();
            // The listener accepts connections, so the Mobile PBX is reachable until the listener
            // is stopped below.
            PbxTests.New("Mobile1", "HostIPAddress=127.0.0.1 MXPConnectionOverServer=true Port=" + TestHost.Port(l_listener), "Mobile");
            string l_sat = Add("Sat1", "127.0.0.1");
            SetFreeSwitchSatellite(l_sat);
            Assert.Equal((false, false), (l_warnings().MobileWarningsExist, l_warnings().FreeSwitchWarningsExist));

            l_listener.Stop();
            Exec("Satellite.ActionIdStop", l_sat);
            WaitFor(l_sat, States.Stopped);
            Assert.Equal((true, true), (l_warnings().MobileWarningsExist, l_warnings().FreeSwitchWarningsExist));
            Assert.Contains("State: Offline", TestHost.Shell("list pbxs Mobile1"));
        }

        [Fact]
        public void LogFilesOfOneSatelliteAndOfAll()
        {
            string l_sat = Add("Sat1", "127.0.0.1", false);
            string l_other = Add("Sat2", "127.0.0.2", false);
            var l_manager = (ATVisualActionManager)ConfigVisTelephonyServices.GetObject(cManager);
            // The show-logfiles action opens a client page, PBXLogs.aspx, through its ClientScript
            // property.
            Assert.Contains("PBXLogs.aspx", (string)l_manager.Actions.First(a => a.ActionID == "Satellite.ActionIdShowLogfiles").GetActionInfo(l_sat, null, null).Properties["ClientScript"]);

            var l_one = new CFGPBXLogsLogfiles { GuidPBX = new ATGuid(l_sat) };
            // Exec fills the passed parameter in place, so the name and the logs are read from
            // l_one afterwards.
            Assert.Equal(EnActionResult.Ok, Exec("Satellite.ActionIdContainerLogFiles", l_sat, l_one).Result);
            Assert.Equal("Sat1", l_one.NamePBX);
            Assert.Contains(l_one.Logs, l => l.Item1 == l_sat && l.Item2 == "satellite");
            Assert.DoesNotContain(l_one.Logs, l => l.Item1 == l_other);

            var l_all = new CFGPBXLogsLogfiles();
            Assert.Equal(EnActionResult.Ok, Exec("Satellite.ActionIdContainerLogFiles", null, l_all).Result);
            // Without a GuidPBX, logs of all satellites are listed, grouped in the order the
            // satellites were added.
            Assert.Equal(new[] { l_sat, l_other }, l_all.Logs.Select(l => l.Item1).Distinct());

            var l_unknown = Exec("Satellite.ActionIdContainerLogFiles", null, new CFGPBXLogsLogfiles { GuidPBX = new ATGuid(Guid.NewGuid()) });
            Assert.Equal(EnActionResult.Error, l_unknown.Result);
        }

        [Fact]
        public void LogFileGivesTheTailOfAFileOfTheSatellite()
        {
            // Only Sat1 must be Running, because its satellite log file is read. Sat2 only serves
            // as the other satellite.
            string l_sat = Add("Sat1", "127.0.0.1");
            string l_other = Add("Sat2", "127.0.0.2", false);
            string l_path = Satellites.GetAllLogFiles(new ATGuid(l_sat)).Result.First(f => f.ComponentName == "satellite").FilePath;

            var l_param = new CFGPBXLogsLogfile { GuidPBX = new ATGuid(l_sat), Path = l_path, MaxLength = 40 };
            // With MaxLength 40 the test expects 20 characters back, taken from the end of the
            // file.
            Assert.Equal(EnActionResult.Ok, Exec("Satellite.ActionIdLogFile", l_sat, l_param).Result);
            Assert.Equal(20, l_param.Log.Length);
            Assert.EndsWith(l_param.Log, File.ReadAllText(l_path));

            var l_foreign = new CFGPBXLogsLogfile { GuidPBX = new ATGuid(l_other), Path = l_path, MaxLength = 40 };
            // A path belonging to another satellite is not read. The action still returns Ok, but
            // Log holds the missing-or-empty message.
            Assert.Equal(EnActionResult.Ok, Exec("Satellite.ActionIdLogFile", l_other, l_foreign).Result);
            Assert.Equal(Config.Telephony.Visualisation.ResX.Ids_LogfileMissingOrEmpty(l_path), l_foreign.Log);
        }

        [Fact]
        public void DownloadHandsOutATicketForAZipOfTodaysLogs()
        {
            string l_sat = Add("Sat1", "127.0.0.1", false);
            var l_param = new CFGPBXLogsDownloadLogfiles { GuidPBX = new ATGuid(l_sat), WholeDay = true };
            // The result hands out a DataUri for download and a DataPath of the prepared zip on
            // this host.
            Assert.Equal(EnActionResult.Ok, Exec("Satellite.ActionIdDownloadLogFiles", l_sat, l_param).Result);

            string l_zip = Path.Combine(Path.GetTempPath(), $"satellite-test-{Guid.NewGuid():N}.zip");
            try
            {
                // The first download writes the zip, whose entries include files named with the
                // "satellite_" prefix.
                Assert.Contains("bytes", TestHost.Shell($"download {l_param.DataUri} {l_zip}"));
                using (ZipArchive l_archive = ZipFile.OpenRead(l_zip))
                {
                    Assert.Contains(l_archive.Entries, e => e.Name.StartsWith("satellite_"));
                }
                // The ticket works only once: a second download with the same DataUri gives an
                // error.
                Assert.StartsWith("error", TestHost.Shell($"download {l_param.DataUri} {l_zip}"));
            }
            finally
            {
                File.Delete(l_zip);
                // Both the downloaded copy and the server-side zip are deleted, even when an
                // assertion fails.
                File.Delete(l_param.DataPath);
            }
        }

        [Fact]
        public void LogDownloadsOfTwoSatellitesGetTheirOwnFiles()
        {
            // Prepares a whole-day download for each of two satellites and collects the zip paths.
            string[] l_paths = new[] { Add("Sat1", "127.0.0.1", false), Add("Sat2", "127.0.0.2", false) }.Select(s =>
            {
                var l_param = new CFGPBXLogsDownloadLogfiles { GuidPBX = new ATGuid(s), WholeDay = true };
                Assert.Equal(EnActionResult.Ok, Exec("Satellite.ActionIdDownloadLogFiles", s, l_param).Result);
                return l_param.DataPath;
            }).ToArray();
            // The files are deleted before the assertion so they do not stay behind if it fails.
            Array.ForEach(l_paths, File.Delete);
            Assert.NotEqual(l_paths[0], l_paths[1]);
        }

        [Fact]
        public void DeleteActiveRemovesTheNewestFileOfEachComponent()
        {
            // Deleting recent files leaves some log files in place. Deleting active files removes
            // every file of the satellite component.
            string l_sat = Add("Sat1", "127.0.0.1");
            var l_recent = new CFGPBXLogsDeleteLogfiles { GuidPBX = new ATGuid(l_sat), DeleteRecent = true };
            Assert.Equal(EnActionResult.Ok, Exec("Satellite.ActionIdDeleteLogFiles", l_sat, l_recent).Result);
            Assert.NotEmpty(Satellites.GetAllLogFiles(new ATGuid(l_sat)).Result);

            var l_active = new CFGPBXLogsDeleteLogfiles { GuidPBX = new ATGuid(l_sat), DeleteActive = true };
            Assert.Equal(EnActionResult.Ok, Exec("Satellite.ActionIdDeleteLogFiles", l_sat, l_active).Result);
            Assert.DoesNotContain(Satellites.GetAllLogFiles(new ATGuid(l_sat)).Result, f => f.ComponentName == "satellite");
        }

        // The rules below run against a scripted manager so each state can be tried directly.

        [Theory]
        [InlineData(States.Running, CFGSatellite.CFGSatelliteState.Running, "Satellite.ActionIdStop,Satellite.ActionIdRemove")]
        [InlineData(States.Stopped, CFGSatellite.CFGSatelliteState.PBX_Stopped, "Satellite.ActionIdStart,Satellite.ActionIdRemove")]
        [InlineData(States.Starting, CFGSatellite.CFGSatelliteState.PBX_Stopped, "Satellite.ActionIdStop")]
        [InlineData(States.Failure, CFGSatellite.CFGSatelliteState.Error, "Satellite.ActionIdStart,Satellite.ActionIdRemove")]
        [InlineData(States.Unknown, CFGSatellite.CFGSatelliteState.Unknown, "Satellite.ActionIdRemove")]
        [InlineData(States.Updating, CFGSatellite.CFGSatelliteState.Updating, "")]
        [InlineData(States.Configurated, CFGSatellite.CFGSatelliteState.Unknown, "")]
        public void StateGivesGuiStateAndAllowedActions(States a_state, CFGSatellite.CFGSatelliteState a_guiState, string a_actions)
        {
            // Installs a proxy in the given state. The parameter factory maps it to a GUI state
            // and to the valid actions, in order. Starting maps to PBX_Stopped with only Stop
            // allowed, and Updating and Configurated allow nothing.
            ScriptedSatellites.Install(a_state);
            var l_param = new ParamObjectFactorySatellite(Satellites).CreateParamFromSatellite(ScriptedSatellites.Sat);
            Assert.Equal(a_guiState, l_param.State);
            Assert.Equal(a_actions, string.Join(",", l_param.ValidActionsInCurrentState));
            // The Start action is disabled exactly when the state's action list has no Start.
            Assert.Equal(!a_actions.Contains("Start"), Disabled("Satellite.ActionIdStart", ScriptedSatellites.Sat.ToString()));
        }

        [Theory]
        [InlineData(States.Running, EnActionResult.Ok)]
        [InlineData(States.Configurated, EnActionResult.Error)]
        [InlineData(States.Stopped, EnActionResult.Error)]
        public void OnlyARunningSatelliteIsRunning(States a_state, EnActionResult a_expected)
        {
            // Only Running passes the running check; Configurated and Stopped give Error.
            ScriptedSatellites.Install(a_state);
            Assert.Equal(a_expected, Exec("Satellite.ActionIdSatelliteIsRunning", ScriptedSatellites.Sat.ToString()).Result);
        }

        [Theory]
        [InlineData(States.Updating, true)]
        [InlineData(States.AllUpdatedWithError, true)]
        [InlineData(States.Installing, false)]
        [InlineData(States.Running, false)]
        public void OngoingUpdatesWhileASatelliteUpdates(States a_state, bool a_expected)
        {
            // Ongoing updates are reported for Updating and AllUpdatedWithError but not for
            // Installing or Running.
            ScriptedSatellites.Install(a_state);
            Assert.Equal(a_expected, TestHost.Param<ATVisualParamBoolean>(cContainer, "Satellite.Container.ActionIdOngoingUpdates", null, null).Value);
        }

        [Theory]
        [InlineData("TryAssign>SatelliteReady", EnActionResult.Ok, false)]
        [InlineData("TryAssign>Failure", EnActionResult.Error, true)]
        [InlineData("TryAssign>Removing", EnActionResult.Error, true)]
        [InlineData("other:TryAssign>Failure TryAssign>SatelliteReady", EnActionResult.Ok, false)]
        [InlineData("Adding>Failure TryAssign>SatelliteReady", EnActionResult.Ok, false)]
        public void FirstMoveOutOfTryAssignDecidesTheAssignment(string a_events, EnActionResult a_expected, bool a_removed)
        {
            // The proxy starts in Adding. The first event for this satellite whose old state is
            // TryAssign decides the result: SatelliteReady gives Ok, while Failure or Removing
            // gives Error, calls RemoveSatellite, and returns the state message. Events for
            // another satellite are ignored, and so are moves out of any other state, such as
            // Adding>Failure.
            ScriptedSatellites l_script = ScriptedSatellites.Install(States.Adding);
            l_script.Events = a_events;
            l_script.Message = "refused";
            var l_result = New("Sat1", "127.0.0.1", "secret");
            Assert.Equal(a_expected, l_result.Result);
            Assert.Equal(a_removed, l_script.Removed);
            if (a_removed)
            {
                Assert.Equal("refused", Message(l_result));
            }
        }

        /// <summary>
        /// A satellite manager with one satellite in a set state; StartAssign raises the scripted
        /// state changes ("old>new", prefixed "other:" for another satellite).
        /// </summary>
        public class ScriptedSatellites : DispatchProxy
        {
            /// <summary>
            /// Static, so every proxy installed in this run reports the same single satellite guid.
            /// </summary>
            public static readonly ATGuid Sat = new ATGuid(Guid.NewGuid());
            /// <summary>
            /// Fields that Invoke reads when it answers and that tests set or check. Removed
            /// records whether RemoveSatellite was called.
            /// </summary>
            public States State;
            public string Message = string.Empty;
            public string Events = string.Empty;
            public bool Removed;
            /// <summary>
            /// Combined from the add and remove calls of the event, so StartAssign reaches every
            /// subscribed handler.
            /// </summary>
            private EventHandler<StateChangedEventArgs> m_handler;

            public static ScriptedSatellites Install(States a_state)
            {
                // Create returns the proxy typed as the interface. The cast through object below
                // gives access to the script fields.
                var l_manager = Create<ISatelliteManager, ScriptedSatellites>();
                // Only the static is replaced; the loader registration still points to the manager
                // from the constructor.
                Base.Satellite.SatelliteManager = l_manager;
                var l_script = (ScriptedSatellites)(object)l_manager;
                l_script.State = a_state;
                return l_script;
            }

            /// <summary>
            /// Dispatches on the method name of the interface call. Event accessors arrive as add_
            /// and remove_ methods. Any other member throws NotSupportedException, so code that
            /// calls a method not scripted here fails the test.
            /// </summary>
            protected override object Invoke(MethodInfo a_method, object[] a_args)
            {
                switch (a_method.Name)
                {
                    case "GetSatellites":
                        return new List<ATGuid> { Sat };
                    case "HasSatellite":
                        return (ATGuid)a_args[0] == Sat;
                    case "GetSatelliteInfo":
                        // Builds a new info object on every call, so a State or Message set after
                        // Install is seen by the next query.
                        return new SMStatefulSatelliteInfo { State = State, StateMessage = Message, SatelliteInfo = new SMSatelliteInfoXcc { SatelliteName = "Sat1", SatelliteHost = "127.0.0.1" } };
                    case "TryAddSatellite":
                        // Adding always succeeds and returns the one scripted guid.
                        return Task.FromResult(ATOperationResult<ATGuid>.Success(Sat));
                    case "add_SatelliteStateChanged":
                        m_handler += (EventHandler<StateChangedEventArgs>)a_args[0];
                        return null;
                    case "remove_SatelliteStateChanged":
                        m_handler -= (EventHandler<StateChangedEventArgs>)a_args[0];
                        return null;
                    case "StartAssign":
                        // Each space-separated token is "old>new", optionally prefixed with
                        // "other:". The names must match States members exactly, because
                        // Enum.Parse is used.
                        foreach (string l_event in Events.Split(' '))
                        {
                            string[] l_parts = l_event.Replace("other:", "").Split('>');
                            // For example, "other:TryAssign>Failure" is raised with a new random
                            // guid as sender, so handlers waiting for Sat must ignore it.
                            object l_sender = l_event.StartsWith("other:") ? new ATGuid(Guid.NewGuid()) : Sat;
                            m_handler?.Invoke(l_sender, new StateChangedEventArgs(Enum.Parse<States>(l_parts[0]), Enum.Parse<States>(l_parts[1])));
                        }
                        // All events are raised synchronously before the completed task is
                        // returned, so the outcome is already decided when the caller awaits.
                        return Task.CompletedTask;
                    case "RemoveSatellite":
                        Removed = true;
                        return Task.CompletedTask;
                    default:
                        throw new NotSupportedException(a_method.Name);
                }
            }
        }
    }
}
