/*
 * Tests the dial-parameter actions end to end. Entries are created through the container's new
 * action, then edited and removed through the single-entry manager by Guid. Results are checked
 * both in the configuration store and in the shell's "list dialparams" text. Create is the shared
 * first step, and later calls address the entry by the Guid it returns.
 */
using System.Linq;
using CALBEREL.Atlas.Telephony.Config;
using CALBEREL.Atlas.Visualization;
using CALBEREL.Atlas.Visualization.ATVisualServices;
using CALBEREL.Atlas.Visualization.Config.Telephony;
using Xunit;

namespace CALBEREL.Atlas.Tests
{
    public class DialParamTests
    {
        private const string cContainer = "ActionManager.TelConfig.DialParamContainer";
        private const string cManager = "ActionManager.TelConfig.DialParam";

        public DialParamTests()
        {
            TestHost.Start();
        }

        /// <summary>
        /// Asks the container for the new-entry parameter, fills it in, and executes the same
        /// action with it. It then finds the entry again by name in a fresh store query. Single
        /// throws unless exactly one entry has that name, so each call in a test needs its own
        /// name.
        /// </summary>
        private static ATTDialParamObjectSerial Create(string a_name)
        {
            var l_param = TestHost.Param<CFGDialParam>(cContainer, "DialParam.ActionIdNew", null, null);
            l_param.Name = a_name;
            l_param.LenInternalNumber = 3;
            Assert.Equal(EnActionResult.Ok, TestHost.Exec(cContainer, "DialParam.ActionIdNew", null, null, l_param).Result);
            return new ATTConfigManager(true).DialParamManager.Query(ATTDialParamQueryParam.All, null).Cast<ATTDialParamObjectSerial>().Single(d => d.Name == a_name);
        }

        [Fact]
        public void CreateEditListAndDelete()
        {
            ATTDialParamObjectSerial l_office = Create("Office");
            Create("Branch");
            Assert.Contains("\"Branch\"", TestHost.Shell("list dialparams"));

            // The property parameter is fetched with the entry's Guid as object id. It arrives
            // holding the stored values, as the Name check shows, and is sent back to the same
            // action to save the change.
            var l_edit = TestHost.Param<CFGDialParam>(cManager, "DialParam.ActionIdProperty", null, l_office.Guid.ToString());
            Assert.Equal("Office", l_edit.Name);
            l_edit.MainNumber = "4711";
            Assert.Equal(EnActionResult.Ok, TestHost.Exec(cManager, "DialParam.ActionIdProperty", null, l_office.Guid.ToString(), l_edit).Result);
            // The shell lists the MainNumber set above under the label HomeNumber.
            Assert.Contains("HomeNumber = 4711", TestHost.Shell("list dialparams"));

            Assert.Equal(EnActionResult.Ok, TestHost.Exec(cManager, "DialParam.ActionIDRemoveEntry", null, l_office.Guid.ToString(), null).Result);
            string l_list = TestHost.Shell("list dialparams");
            Assert.DoesNotContain("\"Office\"", l_list);
            Assert.Contains("\"Branch\"", l_list);
        }

        [Fact]
        public void EmptyNameIsRefused()
        {
            var l_param = TestHost.Param<CFGDialParam>(cContainer, "DialParam.ActionIdNew", null, null);
            l_param.Name = "";
            Assert.Equal(EnActionResult.Error, TestHost.Exec(cContainer, "DialParam.ActionIdNew", null, null, l_param).Result);
        }
    }
}
