using System.Linq;
using CALBEREL.Atlas.Visualization;
using CALBEREL.Atlas.Visualization.Config.Telephony;
using Xunit;

namespace CALBEREL.Atlas.Tests
{
    public class ShellTests
    {
        public ShellTests()
        {
            TestHost.Start();
        }

        [Fact]
        public void ManagersListsEveryManagerAndActionsEveryAction()
        {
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
    }
}
