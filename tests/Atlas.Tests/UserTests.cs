/*
 * Drives the TSP system account settings, the virtual line collection actions, the virtual line
 * manager's MultiUpdate and FMC activation through TestHost, then reads the results back. Most
 * helpers fetch a parameter object with TestHost.Param, change a few fields and send it back with
 * TestHost.Exec or TestHost.Shell. Stored lines are checked by querying the virtual line manager
 * directly, not through the actions. xUnit builds a new UserTests instance for each test, so
 * TestHost.Start runs before every test. s_anna and s_tom are users the host knows, and s_nobody
 * is not.
 */
using System;
using System.Collections;
using System.Collections.Specialized;
using System.Data;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using CALBEREL.Atlas.Config.Base;
using CALBEREL.Atlas.Telephony.Config;
using CALBEREL.Atlas.Visualization;
using CALBEREL.Atlas.Visualization.ATVisualServices;
using CALBEREL.Atlas.Visualization.Config.Telephony;
using CALBEREL.Atlas.Visualization.Config.User;
using Xunit;

namespace CALBEREL.Atlas.Tests
{
    /// <summary>
    /// The TSP system account, users' virtual lines and FMC lines (users from Atlas.users.xml).
    /// </summary>
    public class UserTests
    {
        /// <summary>
        /// Manager and action names handed to TestHost. cTsp with cTspAction shows or saves the TSP
        /// settings, cVLine hosts the virtual line actions and cFmc the FMC configuration actions.
        /// </summary>
        private const string cTsp = "ActionManager.TSP";
        private const string cTspAction = "TSP.Settings.ActionTSPSettings";
        private const string cVLine = "ActionManager.TelConfig.ActionManagerVirtualLine";
        private const string cFmc = "ActionManager.FMCConfiguration";
        /// <summary>
        /// What the settings action shows in place of a stored password. Sending it back unchanged
        /// keeps the stored hash, as the first test checks.
        /// </summary>
        private const string cMask = "***************";
        private static readonly ATGuid s_anna = new ATGuid("6a060513-33b7-4aeb-9c1e-98325cbaef6d");
        private static readonly ATGuid s_tom = new ATGuid("1b1b9083-6850-4a21-8222-203084a338d1");
        /// <summary>
        /// A Guid that belongs to no user, so lines and FMC rows for it are refused or flagged as
        /// unknown.
        /// </summary>
        private static readonly ATGuid s_nobody = new ATGuid("12345678-1234-1234-1234-123456789abc");

        public UserTests()
        {
            TestHost.Start();
        }

        /// <summary>
        /// Builds a new manager on each access and reads or writes lines directly, without going
        /// through the visual actions.
        /// </summary>
        private static IATTVirtualLineManager Lines => new ATTConfigManager(true).VirtualLineManager;

        /// <summary>
        /// Reads the shown settings, overrides only the arguments that are not null and saves the
        /// result. For example, Tsp(a_deactivated: true) sends back the shown name and masked
        /// password with only the flag changed.
        /// </summary>
        private static IATVisualActionResult Tsp(string a_user = null, string a_password = null, string a_confirm = null, bool? a_deactivated = null)
        {
            var l_param = TestHost.Param<CFGTSPSettings>(cTsp, cTspAction, null, null);
            l_param.Username = a_user ?? l_param.Username;
            l_param.Password = a_password ?? l_param.Password;
            // With no explicit confirmation the new password is reused, so a single password
            // argument gives a matching pair. Only an explicit a_confirm can produce a mismatch.
            l_param.PasswordConfirm = a_confirm ?? a_password ?? l_param.PasswordConfirm;
            l_param.Deactivated = a_deactivated ?? l_param.Deactivated;
            return TestHost.Exec(cTsp, cTspAction, null, null, l_param);
        }

        private static bool TspPasswordIs(string a_password)
        {
            // Compares the stored hash of the TSP account with MD5 over the UTF-16 bytes of the
            // text. It is true only when the two match byte for byte.
            return Config.Base.User.UserManager.UserGetPasswordHash(ATServices.UserXSTSPSystemAccessGuid, 0).SequenceEqual(MD5.HashData(Encoding.Unicode.GetBytes(a_password)));
        }

        [Fact]
        public void TspSettingsShowRenameSetPasswordDeactivateAndActivate()
        {
            var l_shown = TestHost.Param<CFGTSPSettings>(cTsp, cTspAction, null, null);
            // With no change made yet, the account shows the default name, an empty password and
            // the active state.
            Assert.Equal(("tspsystem", "", false), (l_shown.Username, l_shown.Password, l_shown.Deactivated));

            // Renames the account and sets a password in one save, after which both password
            // fields come back masked.
            Assert.Equal(EnActionResult.Ok, Tsp("tspadmin", "Secret#2025").Result);
            l_shown = TestHost.Param<CFGTSPSettings>(cTsp, cTspAction, null, null);
            Assert.Equal(("tspadmin", cMask, cMask), (l_shown.Username, l_shown.Password, l_shown.PasswordConfirm));
            Assert.True(TspPasswordIs("Secret#2025"));

            // Toggling Deactivated resends the masked password, which must not replace the stored
            // one.
            Assert.Equal(EnActionResult.Ok, Tsp(a_deactivated: true).Result);
            Assert.True(TestHost.Param<CFGTSPSettings>(cTsp, cTspAction, null, null).Deactivated);
            Assert.Equal(EnActionResult.Ok, Tsp(a_deactivated: false).Result);
            Assert.False(TestHost.Param<CFGTSPSettings>(cTsp, cTspAction, null, null).Deactivated);
            // The masked password sent back keeps the password.
            Assert.True(TspPasswordIs("Secret#2025"));
        }

        [Theory]
        [InlineData("tspadmin", "Secret#2025", "Secret#2026", "do not match")]
        [InlineData("tspadmin", "abc", null, "at least 8 characters")]
        [InlineData("tspadmin", "abcdefg1", null, "at least 8 characters")]
        [InlineData("tspadmin", "", null, "at least 8 characters")]
        [InlineData("anna.berg", "Secret#2025", null, "already in use")]
        [InlineData("", "Secret#2025", null, "must not be empty")]
        public void TspSettingsRefusedChangeLeavesAccount(string a_user, string a_password, string a_confirm, string a_message)
        {
            // Every case asks for deactivation too, so the check below proves that a refused save
            // applies none of its fields. An empty string is not null, so it does override the
            // shown value.
            var l_result = Tsp(a_user, a_password, a_confirm, true);
            Assert.Equal(EnActionResult.Error, l_result.Result);
            // On Error the result's Param is an ATVisualParamObjectError that carries the message.
            Assert.Contains(a_message, ((ATVisualParamObjectError)l_result.Param).Message);
            var l_shown = TestHost.Param<CFGTSPSettings>(cTsp, cTspAction, null, null);
            Assert.Equal(("tspsystem", "", false), (l_shown.Username, l_shown.Password, l_shown.Deactivated));
        }

        /// <summary>
        /// Makes an unsaved line with a fresh Guid, its position among the owner's lines and its
        /// owner. No name is set, and the tests expect the save to generate one.
        /// </summary>
        private static CFGVirtualLineParm NewLine(int a_index, ATGuid a_owner)
        {
            CFGVirtualLineParm l_line = ParamObjectFactory.CreateVirtualLineParm(null);
            l_line.Guid = ATGuid.NewGuid();
            l_line.ChildIndex = a_index;
            l_line.LineOwnerGuid = a_owner;
            return l_line;
        }

        private static CFGVirtualLineCollectionParam GetLines(ATGuid a_user)
        {
            // The user Guid is passed as the object id, so the read returns that user's lines.
            return TestHost.Param<CFGVirtualLineCollectionParam>(cVLine, "VirtualLine.ActionGetVirtualLines", null, a_user.ToString());
        }

        private static IATVisualActionResult Modify(ATGuid a_user, CFGVirtualLineCollectionParam a_param)
        {
            return TestHost.Exec(cVLine, "VirtualLine.ActionVirtualLineModify", null, a_user.ToString(), a_param);
        }

        [Fact]
        public void VirtualLinesAddTwoChangeOneRemoveOneAndShowProperty()
        {
            // Generated names add a suffix of position plus one after the first line: position 1
            // gives "(2)".
            CFGVirtualLineCollectionParam l_param = AddTwoLines();
            Assert.Equal(new[] { "Berg, Anna", "Berg, Anna (2)" }, l_param.VirtualLines.Values.Cast<CFGVirtualLineParm>().OrderBy(l => l.ChildIndex).Select(l => l.Name));

            CFGVirtualLineParm[] l_lines = l_param.VirtualLines.Values.Cast<CFGVirtualLineParm>().OrderBy(l => l.ChildIndex).ToArray();
            l_lines[0].Name = "Hotline";
            // A line is removed by moving it out of VirtualLines into RemovedLines, keyed by its
            // Guid, in the same collection that is saved.
            l_param.VirtualLines.Remove(l_lines[1].Guid);
            l_param.RemovedLines[l_lines[1].Guid] = l_lines[1];
            Assert.Equal(EnActionResult.Ok, Modify(s_anna, l_param).Result);

            CFGVirtualLineParm l_left = Assert.Single(GetLines(s_anna).VirtualLines.Values.Cast<CFGVirtualLineParm>());
            // The property action looks up the remaining line by its own Guid. Its position stays
            // 0 and the rename is stored.
            var l_shown = TestHost.Param<CFGVirtualLineParm>(cVLine, "VirtualLine.ActionVirtualLineProperty", null, l_left.Guid.ToString());
            Assert.Equal(("Hotline", 0, s_anna), (l_shown.Name, l_shown.ChildIndex, l_shown.LineOwnerGuid));
            // s_tom gets no stored line. A returned entry with an empty Guid is only the unsaved
            // placeholder, as the unknown-user test shows.
            Assert.DoesNotContain(GetLines(s_tom).VirtualLines.Values.Cast<CFGVirtualLineParm>(), l => !l.Guid.IsEmptyGuid);
        }

        /// <summary>Saves two new lines of Anna's (positions 0 and 1); gives the collection as shown afterwards.</summary>
        private static CFGVirtualLineCollectionParam AddTwoLines(bool a_syncUserNumber = false)
        {
            // SyncUserNumber goes through the save and is read back by the test below.
            var l_param = new CFGVirtualLineCollectionParam(new ListDictionary(), false) { SyncUserNumber = a_syncUserNumber };
            foreach (CFGVirtualLineParm l_new in new[] { NewLine(0, s_anna), NewLine(1, s_anna) })
            {
                l_param.VirtualLines[l_new.Guid] = l_new;
            }
            Assert.Equal(EnActionResult.Ok, Modify(s_anna, l_param).Result);
            // Rereads the lines after saving so that callers see the generated names and stored
            // Guids.
            return GetLines(s_anna);
        }

        [Fact]
        public void VirtualLinesKeepNumberSync()
        {
            Assert.True(AddTwoLines(true).SyncUserNumber);
        }

        [Fact]
        public void VirtualLinesSwapPositionsInOneSave()
        {
            CFGVirtualLineCollectionParam l_param = AddTwoLines();
            CFGVirtualLineParm[] l_lines = l_param.VirtualLines.Values.Cast<CFGVirtualLineParm>().OrderBy(l => l.ChildIndex).ToArray();
            (l_lines[0].ChildIndex, l_lines[1].ChildIndex) = (1, 0);
            Assert.Equal(EnActionResult.Ok, Modify(s_anna, l_param).Result);
            // Each name stays with its line, so the order by position is reversed.
            Assert.Equal(new[] { "Berg, Anna (2)", "Berg, Anna" }, GetLines(s_anna).VirtualLines.Values.Cast<CFGVirtualLineParm>().OrderBy(l => l.ChildIndex).Select(l => l.Name));
        }

        [Fact]
        public void NewVirtualLineWithoutNameGetsAGeneratedName()
        {
            AddTwoLines();
            ATGuid l_added = ATGuid.NewGuid();
            // Builds the line with the shell's dotted key=value form, with no Name and at position
            // 2. The generated suffix is then position plus one, "(3)".
            Assert.Contains("result: Ok", TestHost.Shell($"exec {cVLine} VirtualLine.ActionVirtualLineModify - {s_anna} VirtualLines.{l_added}.Guid={l_added} VirtualLines.{l_added}.ChildIndex=2 VirtualLines.{l_added}.LineOwnerGuid={s_anna}"));
            Assert.Contains("Name = Berg, Anna (3)", TestHost.Shell($"param {cVLine} VirtualLine.ActionGetVirtualLines - {s_anna}"));
        }

        [Fact]
        public void VirtualLinesOfUnknownUserAreRefused()
        {
            CFGVirtualLineCollectionParam l_param = GetLines(s_nobody);
            // For a user with no lines the read gives one placeholder whose Guid is empty.
            CFGVirtualLineParm l_default = Assert.Single(l_param.VirtualLines.Values.Cast<CFGVirtualLineParm>());
            Assert.True(l_default.Guid.IsEmptyGuid);

            // Giving the placeholder a Guid and flagging a primary number change makes the save
            // try to store it. It is refused for the unknown owner.
            l_default.Guid = ATGuid.NewGuid();
            l_param.PrimaryLineNumberChanged = true;
            Assert.Equal(EnActionResult.Error, Modify(s_nobody, l_param).Result);
            // Querying with a null value is used throughout as the list of every stored line, so
            // nothing was written.
            Assert.Empty(Lines.Query(ATTVirtualLineQueryParam.Guid, null));
            Assert.Throws<Exception>(() => TestHost.Param<CFGVirtualLineParm>(cVLine, "VirtualLine.ActionVirtualLineProperty", null, l_default.Guid.ToString()));
        }

        [Fact]
        public void ChangedLineWithUnknownPbxLineIsRefused()
        {
            var l_param = new CFGVirtualLineCollectionParam(new ListDictionary(), false);
            CFGVirtualLineParm l_line = NewLine(0, s_anna);
            // Points the line at a PBX line Guid that does not exist. The whole save is refused
            // and no line is stored.
            l_line.RealLineGuid = ATGuid.NewGuid();
            l_param.VirtualLines[l_line.Guid] = l_line;
            var l_result = Modify(s_anna, l_param);
            Assert.Equal(EnActionResult.Error, l_result.Result);
            Assert.Contains("does not exist", ((ATVisualParamObjectError)l_result.Param).Message);
            Assert.Empty(Lines.Query(ATTVirtualLineQueryParam.Guid, null));
        }

        [Fact]
        public void FormatNameUsesCtiTemplatesAndSavesNothing()
        {
            // Formats two unowned lines for an optional user and returns the proposed names in
            // position order. Nothing is stored.
            string[] Format(CFGUser a_user)
            {
                var l_param = new CFGVirtualLineFormatNameParm { User = a_user };
                foreach (CFGVirtualLineParm l_new in new[] { NewLine(0, ATGuid.Empty), NewLine(1, ATGuid.Empty) })
                {
                    l_param.VirtualLineCollection.VirtualLines[l_new.Guid] = l_new;
                }
                var l_result = TestHost.Exec(cVLine, "VirtualLine.ActionVirtualLineFormatName", null, null, l_param);
                Assert.Equal(EnActionResult.Ok, l_result.Result);
                return ((CFGVirtualLineCollectionParam)l_result.Param).VirtualLines.Values.Cast<CFGVirtualLineParm>().OrderBy(l => l.ChildIndex).Select(l => l.Name).ToArray();
            }

            Assert.Equal(new[] { "Neu, Eva", "Neu, Eva (2)" }, Format(new CFGUser { FirstName = "Eva", LastName = "Neu" }));
            // Without a user the names fall back to "Line" plus position plus one.
            Assert.Equal(new[] { "Line 1", "Line 2" }, Format(null));

            var l_cti = TestHost.Param<CFGCTISettings>("ActionManager.TelConfig.CTI", "ContainerCTI.Settings.ActionCTISettings", null, null);
            // The main line takes the first pattern and later lines take the second. §Index$
            // becomes position plus one, so position 1 gives "(2)".
            l_cti.DefaultPatternMainLine = "§FirstName$ §LastName$";
            l_cti.DefaultPatternOtherLines = "§FirstName$ §LastName$ (§Index$)";
            Assert.Equal(EnActionResult.Ok, TestHost.Exec("ActionManager.TelConfig.CTI", "ContainerCTI.Settings.ActionCTISettings", null, null, l_cti).Result);
            Assert.Equal(new[] { "Eva Neu", "Eva Neu (2)" }, Format(new CFGUser { FirstName = "Eva", LastName = "Neu" }));
            // Neither the formatting nor the CTI save stored any line.
            Assert.Empty(Lines.Query(ATTVirtualLineQueryParam.Guid, null));
        }

        private static ATTVirtualLineObjectSerial Serial(ATGuid a_owner, int a_index)
        {
            // The manager only builds the object here. Nothing is stored until MultiUpdate.
            ATTVirtualLineObjectSerial l_line = Lines.GetNew();
            l_line.ParentGuid = a_owner;
            l_line.ChildIndex = a_index;
            return l_line;
        }

        [Fact]
        public void MultiUpdateGivesOneResultPerItemAndKeepsTheGoodOnes()
        {
            // Stores two lines for s_anna at positions 0 and 1. The stored objects come back in
            // the same order, so index 1 is the line at position 1.
            ArrayList l_first = Lines.MultiUpdate(new ArrayList { Serial(s_anna, 0), Serial(s_anna, 1) }, null);
            ATTVirtualLineObjectSerial l_anna1 = (ATTVirtualLineObjectSerial)l_first[1];
            ATGuid l_unknown = ATGuid.NewGuid();
            ATTVirtualLineObjectSerial l_ghost = Serial(s_tom, 5);
            l_ghost.Guid = l_unknown;

            // Four updates plus two Guids to delete. The results list the deletions first, then
            // one entry per update. A failure comes back as an exception object in its slot and
            // does not stop the other items.
            ArrayList l_results = Lines.MultiUpdate(new ArrayList { Serial(s_anna, 0), Serial(s_tom, 0), Serial(ATGuid.Empty, 0), l_ghost },
                new ATGuidCollection(new[] { l_anna1.Guid, l_unknown }));

            Assert.Equal(6, l_results.Count);
            // Deleting a stored line returns its Guid. Deleting the unknown Guid gives an
            // ATTConfigException.
            Assert.Equal(l_anna1.Guid, l_results[0]);
            Assert.IsType<ATTConfigException>(l_results[1]);
            // The new s_anna line clashes with the line still stored at position 0, while s_tom's
            // line is stored and returned.
            Assert.Contains("position 0", ((Exception)l_results[2]).Message);
            Assert.Equal(s_tom, ((ATTVirtualLineObjectSerial)l_results[3]).ParentGuid);
            // An empty owner is refused, and the line with an unknown Guid is treated as an update
            // of a line that does not exist.
            Assert.Contains("no owner", ((Exception)l_results[4]).Message);
            Assert.Contains("does not exist", ((Exception)l_results[5]).Message);
            // Afterwards s_tom's new line and s_anna's original position-0 line remain. The
            // expected pairs are sorted by the owner Guid text, which is the order the query
            // result must match.
            Assert.Equal(new[] { (s_tom, 0), (s_anna, 0) }.OrderBy(t => t.Item1.ToString()),
                Lines.Query(ATTVirtualLineQueryParam.Guid, null).Cast<ATTVirtualLineObjectSerial>().Select(v => (v.ParentGuid, v.ChildIndex)));
        }

        private static string NewGateway(string a_objectId)
        {
            // Creates a FreeSwitch PBX under the given object id, pointed at the local host on
            // port 5060.
            var l_pbx = TestHost.Param<CFGPBXParam>("ActionManager.TelConfig.PBXContainerFreeSwitch", "PBX.ActionIdNew", null, a_objectId);
            l_pbx.Name = "GW " + a_objectId;
            l_pbx.HostIPAddress = "127.0.0.1";
            l_pbx.Port = 5060;
            Assert.Equal(EnActionResult.Ok, TestHost.Exec("ActionManager.TelConfig.PBXContainerFreeSwitch", "PBX.ActionIdNew", null, a_objectId, l_pbx).Result);
            // Looks up the stored Guid by the unique name just given. Single throws if that name
            // is missing or repeated.
            return new ATTConfigManager(true).PBXManager.QueryNames().Cast<DictionaryEntry>().Single(e => (string)e.Value == l_pbx.Name).Key.ToString();
        }

        private static DataRowCollection Fmc(string a_action, string a_gateway, out EnActionResult a_result)
        {
            // One row per user, in the order s_anna, s_tom, s_nobody, so row indexes identify the
            // users in the tests below.
            var l_param = new CFGFMCConfigurationActionParam { FMCGatewayGuid = a_gateway, ActionID = "User.ActionIdFMCConfigurationMultiple" };
            foreach (ATGuid l_user in new[] { s_anna, s_tom, s_nobody })
            {
                DataRow l_row = l_param.Users.Tables[0].NewRow();
                l_row["UserGuid"] = l_user.ToString();
                l_param.Users.Tables[0].Rows.Add(l_row);
            }
            IATVisualActionResult l_result = TestHost.Exec(cFmc, "FMCConfiguration." + a_action, null, null, l_param);
            a_result = l_result.Result;
            // The result rows carry each user's state, name and info text. The overall outcome is
            // returned through a_result.
            return ((CFGFMCConfigurationActionParam)l_result.Param).Users.Tables[0].Rows;
        }

        private static ATTFMCUserState[] States(string a_action, string a_gateway)
        {
            return Fmc(a_action, a_gateway, out _).Cast<DataRow>().Select(r => (ATTFMCUserState)r["UserState"]).ToArray();
        }

        private static int FmcLines()
        {
            // Counts the stored AnyDevice lines, which FMC activation creates and clearing
            // removes.
            return Lines.Query(ATTVirtualLineQueryParam.Guid, null).Cast<ATTVirtualLineObjectSerial>().Count(v => v.VirtualLineType == enumVirtualLineType.AnyDevice);
        }

        [Fact]
        public void FmcGetStateActivateAndClearForTwoUsers()
        {
            string l_gateway = NewGateway("00000000-0000-0000-0000-000000000715");
            var l_activate = new[] { ATTFMCUserState.ValidActivateUser, ATTFMCUserState.ValidActivateUser, ATTFMCUserState.ErrorUnknownUser };
            var l_ready = new[] { ATTFMCUserState.Valid, ATTFMCUserState.Valid, ATTFMCUserState.ErrorUnknownUser };

            // Before activation both known users can be activated and the unknown user is flagged
            // in its own row.
            Assert.Equal(l_activate, States("ActionIDGetUserState", l_gateway));
            DataRowCollection l_rows = Fmc("ActionIDActivateFMC", l_gateway, out EnActionResult l_result);
            Assert.Equal(EnActionResult.Ok, l_result);
            Assert.Equal(("Berg, Anna", "FMC activated."), ((string)l_rows[0]["UserName"], (string)l_rows[0]["UserStateInfo"]));
            Assert.Equal("Unknown user.", l_rows[2]["UserStateInfo"]);
            // One line for each known user.
            Assert.Equal(2, FmcLines());

            Assert.Equal(l_ready, States("ActionIDGetUserState", l_gateway));
            // Activating again keeps the one line each user has.
            Assert.Equal(l_ready, States("ActionIDActivateFMC", l_gateway));
            Assert.Equal(2, FmcLines());

            // The clear action reports the users as Valid while it removes the lines. Reading
            // afterwards shows them ready to activate again.
            Assert.Equal(l_ready, States("ActionIDClearFMC", l_gateway));
            Assert.Equal(0, FmcLines());
            Assert.Equal(l_activate, States("ActionIDGetUserState", l_gateway));
        }

        [Theory]
        [InlineData(false, EnActionResult.Ok)]
        [InlineData(true, EnActionResult.Error)]
        public void FmcWithoutGatewayFailsPerUser(bool a_malformed, EnActionResult a_expected)
        {
            // A Guid of no PBX fails each known user's row; a malformed one fails the whole run.
            string l_gateway = a_malformed ? "not a guid" : ATGuid.NewGuid().ToString();
            // Both the read and the activation behave the same way for the bad gateway.
            foreach (string l_action in new[] { "ActionIDGetUserState", "ActionIDActivateFMC" })
            {
                DataRowCollection l_rows = Fmc(l_action, l_gateway, out EnActionResult l_result);
                Assert.Equal(a_expected, l_result);
                // Row 1 is s_tom, a known user, whose row fails with an "Error: " info text.
                Assert.Equal(ATTFMCUserState.ErrorUnknown, (ATTFMCUserState)l_rows[1]["UserState"]);
                Assert.StartsWith("Error: ", (string)l_rows[1]["UserStateInfo"]);
            }
            // Neither action created an FMC line.
            Assert.Equal(0, FmcLines());
        }
    }
}
