/*
 * Tests the network and conferencing actions end to end, plus the STUN/TURN URI parser. Each test
 * reads a settings object through TestHost.Param, changes it, and runs it back through
 * TestHost.Exec. It then checks the outcome either on the same object, through a fresh read, or
 * directly in ATStunTurnSettingsManager and the conferencing line's VarConfig. xUnit builds a new
 * class instance per test, so every test runs TestHost.Start and gets its own listener. That
 * listener's port is the reachable target for probes, and Dispose stops it. Several tests use
 * Single or Empty on stored rows, so they assume each test starts with no STUN/TURN rows stored.
 */
using System;
using System.Data;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using CALBEREL.Atlas.StunTurn;
using CALBEREL.Atlas.Telephony;
using CALBEREL.Atlas.Telephony.Config;
using CALBEREL.Atlas.Visualization;
using CALBEREL.Atlas.Visualization.ATVisualServices;
using CALBEREL.Atlas.Visualization.Config.Telephony;
using Xunit;

namespace CALBEREL.Atlas.Tests
{
    public class NetworkTests : IDisposable
    {
        /// <summary>
        /// Action manager and action names passed verbatim to TestHost, with the trailing space in
        /// the settings, status and diagnostic names included.
        /// </summary>
        private const string cNetwork = "ActionManager.Network";
        private const string cSettings = "Network.Settings.ActionNetworkSettings ";
        private const string cStatus = "Network.Settings.ActionStunTurnStatus ";
        private const string cConferencing = "ActionManager.Conferencing";
        private const string cConfSettings = "Conferencing.Settings.ActionConferencingSettings ";
        private const string cConfDiagnostic = "Conferencing.Settings.ActionConferencingDiagnostic ";

        /// <summary>
        /// The field initializer runs before the constructor body, so this listener exists before
        /// TestHost.Start. It stays open for the whole test so that its port answers probes.
        /// </summary>
        private readonly TcpListener m_listener = TestHost.Listen();

        public NetworkTests()
        {
            TestHost.Start();
        }

        public void Dispose()
        {
            m_listener.Stop();
        }

        /// <summary>
        /// The listener's port, which is reachable until Dispose runs.
        /// </summary>
        private int OpenPort
        {
            get { return TestHost.Port(m_listener); }
        }

        /// <summary>
        /// Binds a throwaway listener only to learn a free port number, then stops it. Nothing
        /// listens on the returned port, so tests use it as the unreachable target.
        /// </summary>
        private static int ClosedPort()
        {
            TcpListener l_listener = TestHost.Listen();
            int l_port = TestHost.Port(l_listener);
            l_listener.Stop();
            return l_port;
        }

        /// <summary>
        /// Every call returns a fresh object built from the current stored state, so an edit made
        /// on one object is not seen by the next call until Save runs.
        /// </summary>
        private static CFGNetworkSettings Settings()
        {
            return TestHost.Param<CFGNetworkSettings>(cNetwork, cSettings, null, null);
        }

        /// <summary>
        /// Only the result code is returned. The NAT and external IP tests read their output from
        /// the object they passed in, which Exec fills in.
        /// </summary>
        private static EnActionResult Save(CFGNetworkSettings a_settings)
        {
            return TestHost.Exec(cNetwork, cSettings, null, null, a_settings).Result;
        }

        /// <summary>
        /// The empty Guid marks the row as new, so a save inserts it. Rows start active unless a
        /// test clears IsActive.
        /// </summary>
        private static CFGStunTurnServer Server(ATStunTurnType a_type, string a_name, string a_uri, int a_port)
        {
            return new CFGStunTurnServer(ATGuid.Empty, a_type) { Name = a_name, Uri = a_uri, Port = a_port, IsActive = true };
        }

        /// <summary>
        /// Reads the stored rows straight from the manager rather than through the settings action,
        /// so the stored form of the URI is seen. Single throws if no row or more than one row has
        /// the name.
        /// </summary>
        private static string StoredUri(string a_name)
        {
            return ATStunTurnSettingsManager.Instance.GetSettings(null, false).Select(s => s.Item1).Single(s => s.Name == a_name).Uri;
        }

        [Fact]
        public void AddChangeAndDeleteServers()
        {
            CFGNetworkSettings l_add = Settings();
            l_add.StunServers.Add(Server(ATStunTurnType.Stun, "Stun1", "127.0.0.1", 3478));
            l_add.StunServers.Add(Server(ATStunTurnType.Stun, "Stun2", "stuns:localhost", 5349));
            l_add.TurnServers.Add(Server(ATStunTurnType.Turn, "Turn1", "turn:127.0.0.1", 3479));
            l_add.TurnServers.Add(Server(ATStunTurnType.Turn, "Turn2", "localhost", 3478));
            Assert.Equal(EnActionResult.Ok, Save(l_add));
            Assert.Equal("stun:127.0.0.1:3478", StoredUri("Stun1"));
            Assert.Equal("stuns:localhost:5349", StoredUri("Stun2"));
            Assert.Equal("turn:127.0.0.1:3479", StoredUri("Turn1"));
            Assert.Equal("turn:localhost:3478", StoredUri("Turn2"));

            // The loaded rows give host and port back; a re-save keeps the scheme.
            CFGNetworkSettings l_edit = Settings();
            Assert.Equal(new[] { "127.0.0.1", "localhost" }, l_edit.TurnServers.Select(s => s.Uri).OrderBy(u => u));
            // The stuns scheme stays on the loaded Uri, while the plain turn rows above come back
            // as bare hosts.
            Assert.Equal("stuns:localhost", l_edit.StunServers.Single(s => s.Name == "Stun2").Uri);
            // The rename is matched to the stored row by its identity, not by name, so Turn1
            // becomes Turn1b instead of a second row.
            l_edit.TurnServers.Single(s => s.Name == "Turn1").Name = "Turn1b";
            // Destroy on a loaded row deletes it on save, leaving three of the four rows.
            l_edit.StunServers.Single(s => s.Name == "Stun1").RowStatus = RowStatus.Destroy;
            Assert.Equal(EnActionResult.Ok, Save(l_edit));
            Assert.Equal("turn:127.0.0.1:3479", StoredUri("Turn1b"));
            Assert.Equal(new[] { "Stun2", "Turn1b", "Turn2" }, ATStunTurnSettingsManager.Instance.GetSettings(null, false).Select(s => s.Item1.Name).OrderBy(n => n));
        }

        [Fact]
        public void B6IdSurvivesResave()
        {
            CFGNetworkSettings l_add = Settings();
            // A B6 row with an empty URI and port 0 still saves Ok, so the URI and port checks the
            // Stun and Turn rows face do not refuse it.
            CFGStunTurnServer l_b6 = Server(ATStunTurnType.B6, "Relay", string.Empty, 0);
            l_b6.Bit6Id = "b6-account";
            l_b6.SecretToken = "token";
            l_add.TurnServers.Add(l_b6);
            Assert.Equal(EnActionResult.Ok, Save(l_add));

            CFGNetworkSettings l_edit = Settings();
            // Only the name changes. The assert below shows the Bit6Id and SecretToken loaded back
            // from storage survive the re-save.
            l_edit.TurnServers.Single().Name = "Relay2";
            Assert.Equal(EnActionResult.Ok, Save(l_edit));
            CFGStunTurnServer l_back = Settings().TurnServers.Single();
            Assert.Equal(("Relay2", "b6-account", "token"), (l_back.Name, l_back.Bit6Id, l_back.SecretToken));
        }

        /// <summary>
        /// Covers a host with a space and "!", a turn scheme on a Stun row, a stun scheme on a Turn
        /// row, and port 70000, which is above 65535. Each save fails and the store stays empty, so
        /// one bad row blocks the whole save.
        /// </summary>
        [Theory]
        [InlineData(ATStunTurnType.Stun, "bad host!", 3478)]
        [InlineData(ATStunTurnType.Stun, "turn:127.0.0.1", 3478)]
        [InlineData(ATStunTurnType.Turn, "stun:127.0.0.1", 3478)]
        [InlineData(ATStunTurnType.Turn, "127.0.0.1", 70000)]
        public void InvalidUriIsRefusedAndNothingSaved(ATStunTurnType a_type, string a_uri, int a_port)
        {
            CFGNetworkSettings l_add = Settings();
            (a_type == ATStunTurnType.Stun ? l_add.StunServers : l_add.TurnServers).Add(Server(a_type, "Bad", a_uri, a_port));
            Assert.Equal(EnActionResult.Error, Save(l_add));
            Assert.Empty(ATStunTurnSettingsManager.Instance.GetSettings(null, false));
        }

        [Fact]
        public void DeletingAnUnsavedRowIsRefused()
        {
            CFGNetworkSettings l_settings = Settings();
            CFGStunTurnServer l_row = Server(ATStunTurnType.Stun, "New", "127.0.0.1", 3478);
            // The row still has the empty Guid from Server, so there is no stored row to delete
            // and the save returns Error.
            l_row.RowStatus = RowStatus.Destroy;
            l_settings.StunServers.Add(l_row);
            Assert.Equal(EnActionResult.Error, Save(l_settings));
        }

        [Fact]
        public void StatusShowsEveryServerWithItsState()
        {
            CFGNetworkSettings l_add = Settings();
            // Four rows cover each state: active on the open port, active on a closed port,
            // inactive, and a B6 relay with no address.
            l_add.StunServers.Add(Server(ATStunTurnType.Stun, "Up", "127.0.0.1", OpenPort));
            l_add.TurnServers.Add(Server(ATStunTurnType.Turn, "Down", "127.0.0.1", ClosedPort()));
            CFGStunTurnServer l_off = Server(ATStunTurnType.Stun, "Off", "127.0.0.1", OpenPort);
            l_off.IsActive = false;
            l_add.StunServers.Add(l_off);
            l_add.TurnServers.Add(Server(ATStunTurnType.B6, "Relay", string.Empty, 0));
            Assert.Equal(EnActionResult.Ok, Save(l_add));
            // Right after a save, the active row is shown as Ready before any status check has
            // run.
            Assert.Equal(ATStunTurnState.Ready, Settings().StunServers.Single(s => s.Name == "Up").ServerStatus);

            // The list is taken from the status Param call, made before Exec runs.
            var l_status = TestHost.Param<CFGNetworkSettings>(cNetwork, cStatus, null, null).AllStunTurnServers;
            Assert.Equal(EnActionResult.Ok, TestHost.Exec(cNetwork, cStatus, null, null, null).Result);
            // Both sides are sorted, so this checks the set of four states and not which server
            // holds which one.
            Assert.Equal(
                new[] { ATStunTurnState.Reachable, ATStunTurnState.Unreachable, ATStunTurnState.NotCheckedYet, ATStunTurnState.Default }.OrderBy(s => s),
                l_status.Select(s => s.ServerStatus).OrderBy(s => s));

            // The settings view shows the last check's outcome.
            CFGNetworkSettings l_after = Settings();
            Assert.Equal(ATStunTurnState.Running, l_after.StunServers.Single(s => s.Name == "Up").ServerStatus);
            Assert.Equal(ATStunTurnState.Unknown, l_after.StunServers.Single(s => s.Name == "Off").ServerStatus);
            Assert.Equal("Failed", l_after.TurnServers.Single(s => s.Name == "Down").StatusDescription);
        }

        [Fact]
        public void NatTypeTest()
        {
            CFGNetworkSettings l_param = Settings();
            // ActionType makes the settings action run a NAT type test instead of storing rows.
            // The result is written into l_param itself.
            l_param.ActionType = NetworkSettingsActionType.NatTypeTest;
            l_param.NatTypeTestStunServerUrl = "127.0.0.1";
            l_param.NatTypeTestStunServerPort = OpenPort;
            Assert.Equal(EnActionResult.Ok, Save(l_param));
            Assert.Equal(NatTypeTestResult.OpenInternet, l_param.NatTypeTestResult);

            // A closed port yields Blocked and an empty URL yields Error. The return codes of
            // these two saves are not checked.
            l_param.NatTypeTestStunServerPort = ClosedPort();
            Save(l_param);
            Assert.Equal(NatTypeTestResult.Blocked, l_param.NatTypeTestResult);

            l_param.NatTypeTestStunServerUrl = string.Empty;
            Save(l_param);
            Assert.Equal(NatTypeTestResult.Error, l_param.NatTypeTestResult);
        }

        [Fact]
        public void ExternalXccIpLookup()
        {
            CFGNetworkSettings l_param = Settings();
            // The same STUN URL and port fields serve the external IP lookup. The open local
            // listener reports the loopback address.
            l_param.ActionType = NetworkSettingsActionType.GetExternalXccIP;
            l_param.NatTypeTestStunServerUrl = "127.0.0.1";
            l_param.NatTypeTestStunServerPort = OpenPort;
            Assert.Equal(EnActionResult.Ok, Save(l_param));
            Assert.Equal(IPAddress.Loopback, l_param.ExternalXccIP);

            l_param.NatTypeTestStunServerPort = ClosedPort();
            // On failure the lookup returns Error and overwrites the earlier Loopback with
            // IPAddress.None.
            Assert.Equal(EnActionResult.Error, Save(l_param));
            Assert.Equal(IPAddress.None, l_param.ExternalXccIP);
        }

        /// <summary>
        /// The scheme matches case-insensitively and is written lowercase. A missing port defaults
        /// to 3478 for stun and 5349 for stuns and turns. An explicit port and a tcp transport
        /// query are kept. An IPv6 host is bracketed in Uri but bare in Host.
        /// </summary>
        [Theory]
        [InlineData("stun:host", ATUri.UriKind.StunUri, "host", 3478, "stun:host:3478")]
        [InlineData("STUNS:host", ATUri.UriKind.StunsUri, "host", 5349, "stuns:host:5349")]
        [InlineData("turn:10.0.0.1:3479?transport=tcp", ATUri.UriKind.TurnUri, "10.0.0.1", 3479, "turn:10.0.0.1:3479?transport=tcp")]
        [InlineData("turns:[::1]", ATUri.UriKind.TurnsUri, "::1", 5349, "turns:[::1]:5349")]
        public void UriParsesWithSchemeDefaultPort(string a_text, ATUri.UriKind a_kind, string a_host, int a_port, string a_uri)
        {
            Assert.True(ATUri.TryParse(a_text, out ATUri l_uri));
            Assert.Equal((a_kind, a_host, a_port, a_uri), (l_uri.SchemeKind, l_uri.Host, l_uri.Port, l_uri.Uri));
        }

        /// <summary>
        /// Refused cases are a missing or unknown scheme, a transport query on stun, the sctp
        /// transport on turn, ports 0 and 65536, a space in the host, an unclosed bracket, and
        /// nothing after the scheme.
        /// </summary>
        [Theory]
        [InlineData("host:3478")]
        [InlineData("http:host")]
        [InlineData("stun:host?transport=udp")]
        [InlineData("turn:host?transport=sctp")]
        [InlineData("stun:host:0")]
        [InlineData("stun:host:65536")]
        [InlineData("stun:bad host")]
        [InlineData("turn:[::1")]
        [InlineData("stun:")]
        public void UriRejectsMalformed(string a_text)
        {
            Assert.False(ATUri.TryParse(a_text, out _));
        }

        [Fact]
        public void UriKindsAndRequiredPortRestrictParsing()
        {
            // Limiting the allowed kinds to StunUri refuses a turn URI even though it is well
            // formed.
            Assert.False(ATUri.TryParse("turn:host", ATUri.UriKind.StunUri, out _));
            // When the bool argument is true, an explicit port is required. "stun:host" fails
            // while "stun:host:1" passes, and Item1 of the returned tuple is the success flag.
            Assert.False(ATUri.TryParse("stun:host", true, new[] { ATUri.UriKind.StunUri }).Item1);
            Assert.True(ATUri.TryParse("stun:host:1", true, new[] { ATUri.UriKind.StunUri }).Item1);
        }

        [Fact]
        public void ConferencingSettingsShowChangeReadBack()
        {
            CFGConferencingSettings l_show = TestHost.Param<CFGConferencingSettings>(cConferencing, cConfSettings, null, null);
            // The default values before any change are a PIN length of 4, closing on moderator
            // off, and comfort noise enabled.
            Assert.Equal((4, true, true), (l_show.ConferencePinLength, l_show.ConferenceCloseModOff, l_show.ConferenceComfortNoise));

            l_show.ConferencePinLength = 6;
            l_show.ConferenceCloseModOff = false;
            l_show.ConferenceCloseModOnTimeout = true;
            l_show.ConferenceCloseModTimeout = 30;
            l_show.ConferenceComfortNoise = false;
            Assert.Equal(EnActionResult.Ok, TestHost.Exec(cConferencing, cConfSettings, null, null, l_show).Result);

            CFGConferencingSettings l_back = TestHost.Param<CFGConferencingSettings>(cConferencing, cConfSettings, null, null);
            Assert.Equal((6, false, true, 30, false), (l_back.ConferencePinLength, l_back.ConferenceCloseModOff, l_back.ConferenceCloseModOnTimeout, l_back.ConferenceCloseModTimeout, l_back.ConferenceComfortNoise));
            // The timeout mode is also written to the conferencing line's VarConfig as the seconds
            // value, here "30".
            Assert.Equal("30", Config.Base.Telephony.ConferencingLine.VarConfig["ConferenceModeratorTimeout"]);
        }

        [Fact]
        public void RefusedConferencingSaveLeavesTheSettingsAsTheyWere()
        {
            // Shell form of the same save: the manager name, the quoted action name, two "-"
            // placeholders, then key=value pairs. Slash paths address rows of the extended
            // settings table.
            string l_save = $"exec {cConferencing} \"{cConfSettings}\" - - ";
            Assert.Contains("result: Ok", TestHost.Shell(l_save + "ConferenceAutoAuthEnabled=true ConferencePinLength=6"));
            // Two extended rows with the same name make the save fail.
            Assert.Contains("result: Error", TestHost.Shell(l_save + "ExtendedSettings/ExtendedSettings/0/Name=ConferenceLanguage ExtendedSettings/ExtendedSettings/1/Name=ConferenceLanguage"));
            // This save names only ConferencingEnabled, yet the PIN length and auto-auth values
            // from the first save remain. So the refused save changed nothing, and fields left out
            // of a save keep their stored values.
            Assert.Contains("result: Ok", TestHost.Shell(l_save + "ConferencingEnabled=true"));
            CFGConferencingSettings l_back = TestHost.Param<CFGConferencingSettings>(cConferencing, cConfSettings, null, null);
            Assert.Equal((true, 6), (l_back.ConferenceAutoAuthEnabled, l_back.ConferencePinLength));
        }

        [Theory]
        [InlineData(true, false, "-1")]
        [InlineData(false, true, "0")]
        public void ModeratorModeRoundTrips(bool a_off, bool a_immediately, string a_stored)
        {
            CFGConferencingSettings l_param = TestHost.Param<CFGConferencingSettings>(cConferencing, cConfSettings, null, null);
            (l_param.ConferenceCloseModOff, l_param.ConferenceCloseModOnImmediatly, l_param.ConferenceCloseModOnTimeout) = (a_off, a_immediately, false);
            l_param.ConferenceCloseModTimeout = 45;
            Assert.Equal(EnActionResult.Ok, TestHost.Exec(cConferencing, cConfSettings, null, null, l_param).Result);
            Assert.Equal(a_stored, Config.Base.Telephony.ConferencingLine.VarConfig["ConferenceModeratorTimeout"]);

            CFGConferencingSettings l_back = TestHost.Param<CFGConferencingSettings>(cConferencing, cConfSettings, null, null);
            Assert.Equal((a_off, a_immediately, false), (l_back.ConferenceCloseModOff, l_back.ConferenceCloseModOnImmediatly, l_back.ConferenceCloseModOnTimeout));
        }

        [Fact]
        public void ExtendedSettingsHoldOnlyOtherParameters()
        {
            CFGConferencingSettings l_param = TestHost.Param<CFGConferencingSettings>(cConferencing, cConfSettings, null, null);
            // Before any row is added the table is empty, even though the PIN length and other
            // settings have values, so those settings do not appear as rows.
            DataTable l_table = l_param.ExtendedSettings.Tables["ExtendedSettings"];
            Assert.Equal(0, l_table.Rows.Count);
            DataRow l_row = l_table.NewRow();
            // Columns are addressed by the ECTIParamValues member cast to its int index.
            l_row[(int)ECTIParamValues.TelParameterName] = "ConferenceMaxMembers";
            l_row[(int)ECTIParamValues.TelValueString] = "10";
            l_table.Rows.Add(l_row);
            Assert.Equal(EnActionResult.Ok, TestHost.Exec(cConferencing, cConfSettings, null, null, l_param).Result);

            DataTable l_back = TestHost.Param<CFGConferencingSettings>(cConferencing, cConfSettings, null, null).ExtendedSettings.Tables["ExtendedSettings"];
            // Joining every row shows exactly one name=value pair came back.
            Assert.Equal("ConferenceMaxMembers=10", string.Join(";", l_back.Rows.Cast<DataRow>().Select(r => r[(int)ECTIParamValues.TelParameterName] + "=" + r[(int)ECTIParamValues.TelValueString])));
        }

        [Fact]
        public void ConferencingDiagnostic()
        {
            var l_param = TestHost.Param<CFGLineDiagnosticParam>(cConferencing, cConfDiagnostic, null, null);
            Assert.Equal("Conferencing", l_param.StateName);
            // With RefreshStatusInfo set, Exec fills StatusDescription on the passed object, and
            // it names the Conferencing line.
            l_param.RefreshStatusInfo = true;
            IATVisualActionResult l_result = TestHost.Exec(cConferencing, cConfDiagnostic, null, null, l_param);
            Assert.Equal(EnActionResult.Ok, l_result.Result);
            Assert.Contains("Line: Conferencing", l_param.StatusDescription);

            // Passing a settings object of the wrong type to the diagnostic action returns Error.
            Assert.Equal(EnActionResult.Error, TestHost.Exec(cConferencing, cConfDiagnostic, null, null, new CFGConferencingSettings()).Result);
        }
    }
}
