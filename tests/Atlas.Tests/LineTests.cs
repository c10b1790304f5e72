/*
 * Tests the PBX line actions through two routes: typed Param and Exec calls, and the text shell's
 * exec and list commands. Results are checked against the line store read directly. xUnit builds a
 * new class instance per test, so every test starts from the constructor's two PBXs. Lines are
 * created with NewLine and found again by name through Lines and Line. The store also holds a line
 * named Conferencing that no test creates, and the count, order and delete-all assertions include
 * it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using CALBEREL.Atlas.Telephony.Config;
using CALBEREL.Atlas.Visualization;
using CALBEREL.Atlas.Visualization.ATVisualServices;
using CALBEREL.Atlas.Visualization.Config.Telephony;
using Xunit;

namespace CALBEREL.Atlas.Tests
{
    /// <summary>
    /// Line jobs: new, delete selected, delete all, properties, remove, diagnostic, usage, list.
    /// </summary>
    public class LineTests
    {
        private const string cContainer = "ActionManager.TelConfig.PBXLineContainer";
        private const string cLine = "ActionManager.TelConfig.PBXLine";
        private const string cNew = "Line.ActionIdNew";

        /// <summary>
        /// Guids of the two PBXs made for each test; tests that need lines on different PBXs pick
        /// one or the other.
        /// </summary>
        private readonly ATGuid m_office;
        private readonly ATGuid m_branch;

        public LineTests()
        {
            TestHost.Start();
            m_office = PbxTests.New("Office", "PbxType=3 HostIPAddress=127.0.0.1 Port=5060");
            m_branch = PbxTests.New("Branch", "PbxType=3 HostIPAddress=127.0.0.1 Port=5061");
        }

        /// <summary>
        /// Reads all lines straight from the store rather than through an action, so a test sees
        /// what an action really saved. It is internal, so other classes in this test assembly can
        /// reach it.
        /// </summary>
        internal static List<ATTPBXLineObjectSerial> Lines()
        {
            return PbxTests.Store.PBXLineManager.Query(ATTPBXLineQueryParam.All, null).Cast<ATTPBXLineObjectSerial>().ToList();
        }

        /// <summary>
        /// Single throws unless exactly one line has the name, so a duplicate name in a test fails
        /// here rather than in the assertion.
        /// </summary>
        private static ATTPBXLineObjectSerial Line(string a_name)
        {
            return Lines().Single(l => l.Name == a_name);
        }

        /// <summary>
        /// Creates a line through the shell's exec command. The two dashes fill the positional
        /// slots before the name=value fields; the second slot is the object id, as the PBX
        /// property call further down shows, and a new line has none. Returns the new line's Guid,
        /// looked up by name.
        /// </summary>
        private ATGuid NewLine(string a_name, string a_did, ATGuid a_pbx)
        {
            Assert.Contains("result: Ok", TestHost.Shell($"exec {cContainer} {cNew} - - m_name={a_name} m_addressDID={a_did} m_pbxGuid={a_pbx}"));
            return Line(a_name).Guid;
        }

        [Fact]
        public void NewCreatesLinesOnTheChosenPbx()
        {
            NewLine("Reception", "10", m_office);
            // DID 10 is accepted again on the other PBX. The uniqueness check is per PBX, as the
            // refused Dup line on the office PBX shows.
            NewLine("Fax", "10", m_branch);
            Assert.Equal(m_office, Line("Reception").PBXGuid);
            Assert.Equal(m_branch, Line("Fax").PBXGuid);
            Assert.Contains("already has a line with the number 10", TestHost.Shell($"exec {cContainer} {cNew} - - m_name=Dup m_addressDID=10 m_pbxGuid={m_office}"));
            // A freshly generated Guid matches no PBX, so creation is refused even though DID 11
            // is still free.
            Assert.Contains("needs an existing PBX", TestHost.Shell($"exec {cContainer} {cNew} - - m_name=Lost m_addressDID=11 m_pbxGuid={ATGuid.NewGuid()}"));
        }

        [Fact]
        public void NewIsRefusedWhileNoPbxExists()
        {
            // Removes every PBX in the store, not only the two from the constructor, so none is
            // left when the new action is asked for its parameter.
            foreach (ATTPBXObjectSerial l_pbx in PbxTests.Store.PBXManager.Query(ATTPBXQueryParam.All, null))
            {
                Assert.Equal(EnActionResult.Ok, TestHost.Exec(PbxTests.cPbx, "PBX.ActionIdRemoveEntry", null, l_pbx.Guid.ToString(), null).Result);
            }
            // With no PBX, the parameter request yields an error object with a fixed message. The
            // action's generic parameter is null as well.
            var l_error = TestHost.Param<ATVisualParamObjectError>(cContainer, cNew, null, null);
            Assert.Equal("A line cannot be created because no PBX is configured.", l_error.Message);
            var l_manager = (ATVisualActionManager)ConfigVisTelephonyServices.GetObject(cContainer);
            Assert.Null(l_manager.GetAction(cNew).GetGenericParameter(null, null));
        }

        [Fact]
        public void DeleteResourcesDeletesTheSelectedLines()
        {
            // Two lines on the office PBX and one on the branch PBX. Objects takes a
            // comma-separated list of Guids.
            ATGuid l_a = NewLine("A", "10", m_office), l_b = NewLine("B", "11", m_office);
            NewLine("C", "12", m_branch);
            Assert.Contains("result: Ok", TestHost.Shell($"exec {cContainer} LineContainer.ActionIdDeleteResources - - Objects={l_a},{l_b}"));
            // Only A and B are gone. C and the Conferencing line remain, listed in this order.
            Assert.Equal(new[] { "C", "Conferencing" }, Lines().Select(l => l.Name));

            // A line that the single delete refuses is counted as a failure.
            Assert.Contains("1 line(s) could not be deleted.", TestHost.Shell($"exec {cContainer} LineContainer.ActionIdDeleteResources - - Objects={l_a}"));
        }

        [Fact]
        public void DeleteAllKeepsOnlyTheConferencingLineAndIsHiddenUnlessEnabled()
        {
            NewLine("A", "10", m_office);
            NewLine("B", "10", m_branch);
            var l_manager = (ATVisualActionManager)ConfigVisTelephonyServices.GetObject(cContainer);
            // Rebuilds the action info on every call, so the Hidden check reflects the current
            // setting. The action is hidden until EnableDeleteAllLines is true.
            Func<bool> l_hidden = () => l_manager.Actions.First(a => a.ActionID == "LineContainer.ActionIdDeleteAll").GetActionInfo(null, null, null).Properties.ContainsKey("Hidden");
            Assert.True(l_hidden());
            TestHost.Settings(("EnableDeleteAllLines", "true"));
            Assert.False(l_hidden());
            Assert.Equal(EnActionResult.Ok, TestHost.Exec(cContainer, "LineContainer.ActionIdDeleteAll", null, null, null).Result);
            // The outcome is checked through WaitUntil rather than right after Exec. The one line
            // left must have the Conferencing line's Guid.
            TestHost.WaitUntil(() => Lines().Count == 1);
            Assert.Equal(CALBEREL.Atlas.Config.Base.Telephony.ConferencingLine.Guid, Lines().Single().Guid);
        }

        [Fact]
        public void PropertyShowsAndSavesTheLine()
        {
            ATGuid l_line = NewLine("Reception", "10", m_office);
            var l_param = TestHost.Param<CFGLineParam>(cLine, "Line.ActionIdProperty", null, l_line.ToString());
            // The property parameter comes back with the name, DID and PBX given at creation.
            Assert.Equal(("Reception", "10", m_office), (l_param.Name, l_param.AddressDID, l_param.PbxGuid));
            l_param.Name = "Desk";
            l_param.PbxGuid = m_branch;
            l_param.Active = true;
            // Adds one row to the ExtendedSettings table with columns in the order given: a flag,
            // a fresh Guid, the empty Guid, a category, the key ConsoleIdentification and its
            // value. The value must then appear in the stored line's VarConfig and in the shell
            // listing.
            l_param.ExtendedSettings.Tables["ExtendedSettings"].Rows.Add(false, ATGuid.NewGuid().ToString(), ATGuid.Empty.ToString(), "CTIParameter", "ConsoleIdentification", "Desk1");
            Assert.Equal(EnActionResult.Ok, TestHost.Exec(cLine, "Line.ActionIdProperty", null, l_line.ToString(), l_param).Result);

            // The line is looked up under its new name, which proves the rename was saved along
            // with the PBX change.
            ATTPBXLineObjectSerial l_stored = Line("Desk");
            Assert.Equal((m_branch, false, "Desk1"), (l_stored.PBXGuid, l_stored.Enabled, l_stored.VarConfig["ConsoleIdentification"]));
            Assert.Contains("ConsoleIdentification = Desk1", TestHost.Shell("list lines Desk"));
        }

        [Fact]
        public void RemoveDeletesTheLine()
        {
            ATGuid l_line = NewLine("Reception", "10", m_office);
            Assert.Equal(EnActionResult.Ok, TestHost.Exec(cLine, "Line.ActionIDRemoveEntry", null, l_line.ToString(), null).Result);
            Assert.DoesNotContain(Lines(), l => l.Guid == l_line);
            // Removing the same Guid a second time is an error, because the line no longer exists.
            Assert.Equal(EnActionResult.Error, TestHost.Exec(cLine, "Line.ActionIDRemoveEntry", null, l_line.ToString(), null).Result);
        }

        [Fact]
        public void DiagnosticShowsTheNumberAndStateAndStartsALineTest()
        {
            ATGuid l_dialParam = PbxTests.DialParam();
            // Attaches a dial parameter from the PBX tests to the new line. This gives
            // CallNumberComplete its full form, ending in the line's DID 10.
            Assert.Contains("result: Ok", TestHost.Shell($"exec {cContainer} {cNew} - - m_name=Reception m_addressDID=10 m_pbxGuid={m_office} m_dialParamGuid={l_dialParam}"));
            string l_line = Line("Reception").Guid.ToString();
            var l_param = TestHost.Param<CFGLineDiagnosticParam>(cLine, "Line.ActionIDDiagnostic", null, l_line);
            Assert.Equal("+49 (89) 1234-10", l_param.CallNumberComplete);
            Assert.Contains("State: Registered", l_param.StatusDescription);
            l_param.TestLine = true;
            l_param.ActionRunning = true;
            // Executing with TestLine and ActionRunning returns a new parameter object. The action
            // stays running, and the state reads Busy instead of Registered.
            l_param = (CFGLineDiagnosticParam)TestHost.Exec(cLine, "Line.ActionIDDiagnostic", null, l_line, l_param).Param;
            Assert.True(l_param.ActionRunning);
            Assert.Contains("State: Busy", l_param.StatusDescription);
        }

        [Fact]
        public void UsageListsTheUsersWhosePrimaryLineItIs()
        {
            ATGuid l_line = NewLine("Reception", "10", m_office);
            // These two user Guids match cAnna and cLena in MobileTests.
            ATGuid l_anna = new ATGuid("6a060513-33b7-4aeb-9c1e-98325cbaef6d"), l_lena = new ATGuid("9c925321-7e63-453a-946b-06b39311e696");
            IATTVirtualLineManager l_virtual = PbxTests.Store.VirtualLineManager;
            ArrayList l_updates = new ArrayList();
            // The users are added in one order, but the expected usage rows come back in
            // alphabetical order of display name. The action therefore does not keep insertion
            // order.
            foreach (ATGuid l_user in new[] { l_lena, l_anna })
            {
                ATTVirtualLineObjectSerial l_vline = l_virtual.GetNew();
                l_vline.ParentGuid = l_user;
                // The usage action finds a user through a virtual line whose ParentGuid is the
                // user and whose PrimaryLine is the tested line.
                l_vline.PrimaryLine = l_line;
                l_vline.Name = "Line of " + l_user;
                l_updates.Add(l_vline);
            }
            // Any Exception in MultiUpdate's returned collection is treated as a failed update of
            // that virtual line.
            Assert.DoesNotContain(l_virtual.MultiUpdate(l_updates, new ATGuidCollection()).Cast<object>(), o => o is Exception);

            var l_param = TestHost.Param<CFGLineUsageParam>(cLine, "Line.ActionIDUsage", null, l_line.ToString());
            // The usage parameter is sent back unchanged. The user table is read from the executed
            // result's parameter, not from the fetched one.
            var l_result = (CFGLineUsageParam)TestHost.Exec(cLine, "Line.ActionIDUsage", null, l_line.ToString(), l_param).Param;
            Assert.Equal(new[] { "Berg, Anna (anna.berg)", "Vogt, Lena (lena.vogt)" }, l_result.UserOfLine.Tables[0].Rows.Cast<DataRow>().Select(r => (string)r["User"]));
        }

        [Fact]
        public void ListLinesFollowsTheDialParamOfThePbx()
        {
            NewLine("Reception", "10", m_office);
            ATGuid l_dialParam = PbxTests.DialParam();
            // Attaching the dial parameter to the office PBX through the shell changes how its
            // lines are listed: the bare DID becomes the full number.
            Assert.Contains("result: Ok", TestHost.Shell($"exec {PbxTests.cPbx} PBX.ActionIdProperty - {m_office} DialParam={l_dialParam}"));
            Assert.Contains("LineAddress = +49 (89) 1234-10", TestHost.Shell("list lines Reception"));
            Assert.Contains("result: Ok", TestHost.Shell($"exec {PbxTests.cPbx} PBX.ActionIdRemoveEntry - {m_office}"));
            // Once the PBX is removed the line is still listed, and its address falls back to the
            // bare DID. The \s after 10 makes sure nothing else follows the number.
            Assert.Matches(@"LineAddress = 10\s", TestHost.Shell("list lines Reception"));
        }

        [Fact]
        public void ListLinesShowsEachLineWithItsPbxStateAndFilter()
        {
            NewLine("Reception", "10", m_office);
            NewLine("Fax", "11", m_branch);
            // Deactivating the branch PBX makes its line report State = Stopped in the listing.
            Assert.Contains("result: Ok", TestHost.Shell($"exec {PbxTests.cPbx} PBX.ActionIdProperty - {m_branch} Inactive=true"));
            // Splitting on each line's header gives one block per line, ordered by name:
            // Conferencing, Fax, Reception. The indexes below rely on that order.
            string[] l_blocks = TestHost.Shell("list lines").Split("Line.Object ", StringSplitOptions.RemoveEmptyEntries);
            Assert.Equal(3, l_blocks.Length);
            // (?s) lets .* span the lines inside a block, so each pattern matches name, PBX and
            // state in that order.
            Assert.Matches("(?s)\"Conferencing\".*PbxName = Softswitch", l_blocks[0]);
            Assert.Matches("(?s)\"Fax\" 11.*PbxName = Branch.*State = Stopped", l_blocks[1]);
            Assert.Matches("(?s)\"Reception\" 10.*PbxName = Office.*State = Registered", l_blocks[2]);
            // A trailing name limits the listing to matching lines.
            string l_filtered = TestHost.Shell("list lines Fax");
            Assert.Contains("\"Fax\"", l_filtered);
            Assert.DoesNotContain("\"Reception\"", l_filtered);
        }
    }
}
