/*
 * Runs shell command lines through TestHost.Shell and checks what they print against the action
 * managers that ConfigVisTelephonyServices returns. One test compares the manager and action
 * listings. The other creates two virtual lines with exec, then modifies and removes one, and
 * checks both the stored state and a later param listing.
 */
using System.Linq;
using CALBEREL.Atlas.Visualization;
using CALBEREL.Atlas.Visualization.Config.Telephony;
using Xunit;

namespace CALBEREL.Atlas.Tests
{
    public class ShellTests
    {
        /// <summary>
        /// xUnit builds a new instance for each test, so every test starts from freshly started
        /// server objects and emptied stores.
        /// </summary>
        public ShellTests()
        {
            TestHost.Start();
        }

        [Fact]
        public void ManagersListsEveryManagerAndActionsEveryAction()
        {
            // RemoveEmptyEntries drops the empty piece after a trailing newline; the Trim calls
            // below strip leftover whitespace such as a carriage return.
            string[] l_names = TestHost.Shell("managers").Split('\n', System.StringSplitOptions.RemoveEmptyEntries);
            Assert.Equal(27, l_names.Length);
            foreach (string l_name in l_names)
            {
                var l_manager = (ATVisualActionManager)ConfigVisTelephonyServices.GetObject(l_name.Trim());
                string l_actions = TestHost.Shell("actions " + l_name.Trim());
                Assert.NotEmpty(l_manager.Actions);
                Assert.All(l_manager.Actions, a => Assert.Contains(a.ActionID + " | " + a.DisplayName + " | ", l_actions));
            }
        }

        [Fact]
        public void ExecCreatesObjectsForAtClassValuesAndGuidKeysOfEmptyDictionaries()
        {
            const string cVLine = "exec ActionManager.TelConfig.ActionManagerVirtualLine VirtualLine.";
            string l_user = "6a060513-33b7-4aeb-9c1e-98325cbaef6d", l_first = ATGuid.NewGuid().ToString(), l_second = ATGuid.NewGuid().ToString();
            // Both ids are "-". Each @ value names the parameter class to create, and the two new
            // Guids become keys of the empty VirtualLines dictionary, the second with ChildIndex
            // 1.
            string l_format = $"{cVLine}ActionVirtualLineFormatName - - @CFGVirtualLineFormatNameParm VirtualLineCollection.VirtualLines.{l_first}=@CFGVirtualLineParm "
                + $"VirtualLineCollection.VirtualLines.{l_second}=@CFGVirtualLineParm VirtualLineCollection.VirtualLines.{l_second}.ChildIndex=1";
            Assert.Matches(@"(?s)Name = Neu, Eva\s.*Name = Neu, Eva \(2\)", TestHost.Shell(l_format + " User.FirstName=Eva User.LastName=Neu"));
            Assert.Matches(@"(?s)Name = Line 1\s.*Name = Line 2", TestHost.Shell(l_format));

            Assert.Contains("result: Ok", TestHost.Shell($"{cVLine}ActionVirtualLineModify - {l_user} VirtualLines.{l_first}.Guid={l_first} VirtualLines.{l_first}.LineOwnerGuid={l_user}"));
            string l_stored = ConfigVisTelephonyServices.GetTelephonyConfigManager().VirtualLineManager.Query(Telephony.Config.ATTVirtualLineQueryParam.Guid, null).Cast<Telephony.Config.ATTVirtualLineObjectSerial>().Single().Guid.ToString();
            // Clearing the stored line's Guid and listing it under RemovedLines removes it, so the
            // param output must no longer show it.
            Assert.Contains("result: Ok", TestHost.Shell($"{cVLine}ActionVirtualLineModify - {l_user} VirtualLines.{l_stored}.Guid= RemovedLines.{l_stored}=@CFGVirtualLineParm"));
            Assert.DoesNotContain(l_stored, TestHost.Shell($"param ActionManager.TelConfig.ActionManagerVirtualLine VirtualLine.ActionGetVirtualLines - {l_user}"));
        }
    }
}
