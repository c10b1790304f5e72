/*
 * Integration tests that drive the call-center configuration actions through TestHost and check
 * what they store and return. Groups are built in memory by small helpers, created through the
 * container's new action, reloaded through the group's properties action, and compared as
 * pipe-joined row text. The group tests cover what survives a create or a load-and-save round
 * trip, how agent rows follow the agent role flag, and when a save changes LastModified. They also
 * cover hidden fields, single and multiple delete, and the global settings. The sound tests upload
 * bytes, fetch them by id, download them through a shell command, and check rename and multiple
 * delete.
 */
using System;
using System.Data;
using System.IO;
using System.Linq;
using CALBEREL.Atlas.Config;
using CALBEREL.Atlas.Visualization;
using CALBEREL.Atlas.Visualization.ATVisualServices;
using CALBEREL.Atlas.Visualization.Config.Telephony;
using Xunit;

namespace CALBEREL.Atlas.Tests
{
    public class CallCenterTests
    {
        /// <summary>
        /// Action-manager ids and action ids handed to TestHost.Param and TestHost.Exec. cGroups
        /// with cNew creates a group, and cGroup with cProperties loads or saves an existing one by
        /// id.
        /// </summary>
        private const string cGroups = "ActionManager.CallCenter.Group.Container";
        private const string cGroup = "ActionManager.CallCenter.Group";
        private const string cSounds = "ActionManager.CallCenter.Music.Container";
        private const string cSound = "ActionManager.CallCenter.Music";
        private const string cNew = "CallCenter.Group.Container.ActionIdNew";
        private const string cProperties = "CallCenter.Group.ActionIdProperties";
        /// <summary>
        /// User keys, used both as ATVisualListItem keys through Guid.Parse and as ID values in
        /// QueueAgents rows, so each must stay a parseable GUID.
        /// </summary>
        private const string cAnna = "6a060513-33b7-4aeb-9c1e-98325cbaef6d";
        private const string cTom = "1b1b9083-6850-4a21-8222-203084a338d1";
        private const string cLena = "9c925321-7e63-453a-946b-06b39311e696";
        /// <summary>
        /// Queue ids that tie the rows of the other queue tables to their Queues row through the
        /// QueueID column.
        /// </summary>
        private const string cQ1 = "11111111-1111-1111-1111-111111111111";
        private const string cQ2 = "22222222-2222-2222-2222-222222222222";

        public CallCenterTests()
        {
            // xUnit builds a new instance for every test, so the host is started before each test
            // runs.
            TestHost.Start();
        }

        /// <summary>
        /// Takes alternating column names and values, so ("QueueID", cQ1, "ID", cAnna) makes one
        /// row with two cells set. An odd count throws at a_columnsAndValues[i + 1].
        /// </summary>
        private static void Row(CFGCallCenterGroup a_group, string a_table, params string[] a_columnsAndValues)
        {
            DataRow l_row = a_group.Queues.Tables[a_table].NewRow();
            for (int i = 0; i < a_columnsAndValues.Length; i += 2)
            {
                l_row[a_columnsAndValues[i]] = a_columnsAndValues[i + 1];
            }
            a_group.Queues.Tables[a_table].Rows.Add(l_row);
        }

        /// <summary>
        /// Adds a member whose role flags are strings from bool.ToString. An agent gets
        /// CanBeAssignedAgentRole True and HasSupervisorRole False, a non-agent the reverse, and
        /// HasAnalystRole is False either way.
        /// </summary>
        private static void Member(CFGCallCenterGroup a_group, string a_user, bool a_agent)
        {
            var l_item = new ATVisualListItem(Guid.Parse(a_user), null, false);
            l_item.Properties["CanBeAssignedAgentRole"] = a_agent.ToString();
            l_item.Properties["HasAnalystRole"] = bool.FalseString;
            l_item.Properties["HasSupervisorRole"] = (!a_agent).ToString();
            a_group.Users.Add(l_item);
        }

        /// <summary>
        /// Gets the parameter object of the new action with no id and only sets its name. Nothing
        /// is stored until Create runs.
        /// </summary>
        private static CFGCallCenterGroup Blank(string a_name)
        {
            var l_group = TestHost.Param<CFGCallCenterGroup>(cGroups, cNew, null, null);
            l_group.Name = a_name;
            return l_group;
        }

        /// <summary>
        /// The returned Param is the stored group, and its ContainerId is the id that Load and Save
        /// use afterwards.
        /// </summary>
        private static Guid Create(CFGCallCenterGroup a_group)
        {
            IATVisualActionResult l_result = TestHost.Exec(cGroups, cNew, null, null, a_group);
            Assert.Equal(EnActionResult.Ok, l_result.Result);
            return ((CFGCallCenterGroup)l_result.Param).ContainerId;
        }

        /// <summary>A group with two queues, three members (Tom without the agent role, yet listed as agent), times, exclusions and forwardings.</summary>
        private static Guid CreateGroup(string a_name)
        {
            CFGCallCenterGroup l_group = Blank(a_name);
            Member(l_group, cAnna, true);
            Member(l_group, cTom, false);
            Member(l_group, cLena, true);
            Row(l_group, "Queues", "QueueID", cQ1, "Description", "Sales", "DistributionStrategy", "LongestIdle", "MaxWaitTime", "200");
            Row(l_group, "Queues", "QueueID", cQ2, "Description", "Support", "JournalDetails", "Full");
            Row(l_group, "QueueAgents", "QueueID", cQ1, "ID", cAnna, "AgentLevel", "2", "AgentPriority", "5");
            // cTom gets an agent row although Member gave him no agent role.
            // NewGroupKeepsQueuesAgentsTimesExclusionsAndForwardings expects this row to be gone
            // after creation.
            Row(l_group, "QueueAgents", "QueueID", cQ1, "ID", cTom);
            Row(l_group, "QueueAgents", "QueueID", cQ2, "ID", cLena);
            // Written as "8:00", and the first test expects it back as "08:00".
            Row(l_group, "QueueTimes", "QueueID", cQ1, "DayOfWeek", "Monday", "StartTime", "8:00", "EndTime", "12:30");
            Row(l_group, "QueueTimes", "QueueID", cQ1, "DayOfWeek", "Monday", "StartTime", "13:00", "EndTime", "17:00");
            Row(l_group, "QueueTimes", "QueueID", cQ1, "DayOfWeek", "Friday", "StartTime", "09:00", "EndTime", "15:00");
            Row(l_group, "QueueExclusions", "QueueID", cQ1, "Name", "Christmas", "StartDate", "12/24/2025", "EndDate", "12/26/2025", "Annual", "True");
            Row(l_group, "QueueExclusions", "QueueID", cQ2, "Name", "Training", "StartDate", "03/10/2026", "StartTime", "09:00", "EndTime", "11:00");
            // Only a start date is given. The first test expects the end date to come back as
            // DateTime.MinValue and both times as empty cells.
            Row(l_group, "QueueExclusions", "QueueID", cQ2, "Name", "Inventory", "StartDate", "05/04/2026");
            // Targets cQ2, a queue of this group, so this forwarding is expected to stay valid.
            Row(l_group, "ForwardingForOutsideBusinessTime", "QueueID", cQ1, "IsActive", "True", "TargetType", "Hotline", "HotlineTarget", cQ2, "Duration", "30");
            Row(l_group, "ForwardingForInsideBusinessTime", "QueueID", cQ2, "IsActive", "True", "TargetType", "VoiceMail", "VmPhoneTarget", "0815");
            // A fresh GUID matches no queue, so this forwarding is expected back with
            // ForwardingInvalid True. It also sets no IsActive.
            Row(l_group, "ForwardingForInsideBusinessTime", "QueueID", cQ2, "TargetType", "Hotline", "HotlineTarget", Guid.NewGuid().ToString());
            return Create(l_group);
        }

        private static CFGCallCenterGroup Load(Guid a_id)
        {
            // Loads through the group action manager, passing the id as the string key.
            return TestHost.Param<CFGCallCenterGroup>(cGroup, cProperties, null, a_id.ToString());
        }

        /// <summary>The rows of a queue table as text: the given columns, or all but the TimeIDs that change on every load.</summary>
        private static string[] Rows(CFGCallCenterGroup a_group, string a_table, params string[] a_columns)
        {
            DataTable l_table = a_group.Queues.Tables[a_table];
            // With no columns given, every column except TimeID is used, so the text stays
            // comparable across loads.
            string[] l_columns = a_columns.Length > 0 ? a_columns : l_table.Columns.Cast<DataColumn>().Select(c => c.ColumnName).Where(c => c != "TimeID").ToArray();
            // Convert.ToString turns DBNull into an empty string, so an unset cell shows as
            // nothing between two pipes, as in the Inventory row below.
            return l_table.Rows.Cast<DataRow>().Select(r => string.Join("|", l_columns.Select(c => Convert.ToString(r[c])))).ToArray();
        }

        private static EnActionResult Save(CFGCallCenterGroup a_group)
        {
            // Uses ContainerId as the key and passes the whole group as the parameter. Only the
            // result code is returned.
            return TestHost.Exec(cGroup, cProperties, null, a_group.ContainerId.ToString(), a_group).Result;
        }

        [Fact]
        public void NewGroupKeepsQueuesAgentsTimesExclusionsAndForwardings()
        {
            CFGCallCenterGroup l_group = Load(CreateGroup("Hotline"));

            // Neither queue was given a Name, yet both report the group name.
            Assert.Equal(new[] { "Hotline", "Hotline" }, l_group.Queues.Tables["Queues"].Rows.Cast<DataRow>().Select(r => (string)r["Name"]));
            // The row of cTom is missing because he lacks the agent role. The row of cLena,
            // created without level or priority, reads back as 1 and 0.
            Assert.Equal(new[] { cQ1 + "|" + cAnna + "|2|5", cQ2 + "|" + cLena + "|1|0" }, Rows(l_group, "QueueAgents"));
            // Times keep their insertion order, and the hour of "8:00" comes back zero-padded.
            Assert.Equal(new[] { cQ1 + "|Monday|08:00|12:30", cQ1 + "|Monday|13:00|17:00", cQ1 + "|Friday|09:00|15:00" }, Rows(l_group, "QueueTimes"));
            // An exclusion without an end date takes its start date when it has times (Training),
            // or DateTime.MinValue when it has none (Inventory). Christmas has no times but shows
            // midnight for both, while Inventory shows empty cells.
            Assert.Equal(new[]
            {
                "Christmas|12/24/2025 00:00:00|12/26/2025 00:00:00|00:00:00|00:00:00|True",
                "Training|03/10/2026 00:00:00|03/10/2026 00:00:00|09:00:00|11:00:00|False",
                "Inventory|05/04/2026 00:00:00|01/01/0001 00:00:00|||False"
            }, Rows(l_group, "QueueExclusions", "Name", "StartDate", "EndDate", "StartTime", "EndTime", "Annual"));
            // AllExclusions lists the exclusions of every queue in row order.
            Assert.Equal(new[] { "Christmas", "Training", "Inventory" }, l_group.AllExclusions.Select(e => e.Name));
            Assert.Equal(new[] { "True|Hotline|" + cQ2 + "|30|False" },
                Rows(l_group, "ForwardingForOutsideBusinessTime", "IsActive", "TargetType", "HotlineTarget", "Duration", "ForwardingInvalid"));
            // Forwardings keep their order; a hotline to a queue that does not exist is shown as invalid.
            Assert.Equal(new[] { "VoiceMail|0815|False", "Hotline||True" },
                Rows(l_group, "ForwardingForInsideBusinessTime", "TargetType", "VmPhoneTarget", "ForwardingInvalid"));
            Assert.Equal(2, l_group.AllQueues.Count);
        }

        [Fact]
        public void QueueTablesSurviveALoadAndSaveRoundTrip()
        {
            Guid l_id = CreateGroup("Hotline");
            CFGCallCenterGroup l_first = Load(l_id);
            // Only the description is changed, so any difference in the queue tables or users
            // after saving comes from the load and save path itself.
            l_first.Description = "changed";
            Assert.Equal(EnActionResult.Ok, Save(l_first));

            CFGCallCenterGroup l_second = Load(l_id);
            Assert.Equal("changed", l_second.Description);
            // Walks every table of the first load and compares it by name with the second load.
            // Rows drops TimeID, so the ids that change on each load don't count.
            foreach (DataTable l_table in l_first.Queues.Tables)
            {
                Assert.Equal(Rows(l_first, l_table.TableName), Rows(l_second, l_table.TableName));
            }
            // Compares the property entries of each user in order, which covers the role flags
            // written by Member.
            Assert.Equal(l_first.Users.Select(u => string.Join(",", u.Properties)), l_second.Users.Select(u => string.Join(",", u.Properties)));
        }

        /// <summary>
        /// With the agent role, the extra cTom row joins cAnna's and queue 1 has 2 agents. Without
        /// it, only cAnna's row stays and the count is 1.
        /// </summary>
        [Theory]
        [InlineData(true, 2)]
        [InlineData(false, 1)]
        public void AnAgentIsKeptOnlyWithTheAgentRole(bool a_tomIsAgent, int a_agentsOfQueue1)
        {
            CFGCallCenterGroup l_group = Load(CreateGroup("Hotline"));
            // Only Tom's role flag changes besides his agent row.
            l_group.Users.Single(u => u.Key == cTom).Properties["CanBeAssignedAgentRole"] = a_tomIsAgent.ToString();
            Row(l_group, "QueueAgents", "QueueID", cQ1, "ID", cTom);
            Assert.Equal(EnActionResult.Ok, Save(l_group));

            // DataTable.Select with a filter expression returns the rows of queue 1 after a fresh
            // load.
            Assert.Equal(a_agentsOfQueue1, Load(l_group.ContainerId).Queues.Tables["QueueAgents"].Select("QueueID = '" + cQ1 + "'").Length);
        }

        [Fact]
        public void PropertiesSavesAChangedRoleFlagAloneAndSkipsAnUnchangedGroup()
        {
            Guid l_id = CreateGroup("Hotline");
            CFGCallCenterGroup l_group = Load(l_id);
            // Saving a group that was just loaded must leave LastModified as it was, which is the
            // check that nothing was written.
            Assert.Equal(EnActionResult.Ok, Save(l_group));
            Assert.Equal(l_group.LastModified, Load(l_id).LastModified);

            // Only the analyst flag of one user changes. The save must store it and move
            // LastModified.
            l_group.Users.Single(u => u.Key == cTom).Properties["HasAnalystRole"] = bool.TrueString;
            Assert.Equal(EnActionResult.Ok, Save(l_group));
            CFGCallCenterGroup l_saved = Load(l_id);
            Assert.Equal(bool.TrueString, l_saved.Users.Single(u => u.Key == cTom).Properties["HasAnalystRole"]);
            Assert.NotEqual(l_group.LastModified, l_saved.LastModified);
        }

        [Fact]
        public void LicensedFieldsStayHiddenAndThePlainConfirmTextShows()
        {
            CFGCallCenterGroup l_group = Load(CreateGroup("Hotline"));
            // Each of these fields is expected to be hidden in the loaded group's ParameterInfos,
            // while Name stays editable.
            foreach (string l_field in new[] { "DataProtectionLevel", "DiscardExistingData", "IsActive", "IsActiveAnalytics", "IsDirectCallsEnabled" })
            {
                Assert.Equal(EnVisualInfo.Hidden, l_group.ParameterInfos[l_field].VisualInfo);
            }
            Assert.Equal(EnVisualInfo.ReadWrite, l_group.ParameterInfos["Name"].VisualInfo);
            // Fetches the group action manager itself, so the delete action's info can be read
            // without running the action.
            var l_manager = (ATVisualActionManager)ConfigVisTelephonyServices.GetObject(cGroup);
            Assert.Equal(Config.Base.ResX.Ids_ActionCallCenterGroupDeleteConfirm,
                l_manager.Actions.Single(a => a.ActionID == "CallCenter.Group.ActionIdDelete").GetActionInfo(null, null, null).Properties["ConfirmText"]);
        }

        [Fact]
        public void DeleteRemovesAGroupAndAnUnknownIdIsAnError()
        {
            Guid l_id = CreateGroup("Hotline");
            Assert.Equal(EnActionResult.Ok, TestHost.Exec(cGroup, "CallCenter.Group.ActionIdDelete", null, l_id.ToString(), null).Result);
            // Loading a deleted id is expected to throw, not to return an empty group.
            Assert.ThrowsAny<Exception>(() => Load(l_id));
            // Deleting the same id again returns Error, not Ok.
            Assert.Equal(EnActionResult.Error, TestHost.Exec(cGroup, "CallCenter.Group.ActionIdDelete", null, l_id.ToString(), null).Result);
        }

        [Fact]
        public void DeleteMultipleRemovesTheSelectedGroupsAndRefusesAnotherParameter()
        {
            Guid l_first = CreateGroup("First");
            // Groups created from Blank alone have no members or queues.
            Guid l_secondId = Create(Blank("Second"));
            Guid l_kept = Create(Blank("Kept"));

            var l_selection = new ATVisualParamObjectMultiSelect();
            l_selection.Add(l_first.ToString());
            l_selection.Add(l_secondId.ToString());
            Assert.Equal(EnActionResult.Ok, TestHost.Exec(cGroups, "CallCenter.Group.Container.ActionIdDeleteMultiple", null, null, l_selection).Result);
            // Expects Kept to be the only group left in the store, so the store must hold no other
            // groups at this point.
            Assert.Equal(new[] { "Kept" }, Config.Base.CallCenter.CCConfigurationManager.GetContainers2().Select(c => c.Name));

            // A parameter that isn't a multi-select is refused with Error, and the check that
            // follows shows that Kept is untouched.
            Assert.Equal(EnActionResult.Error, TestHost.Exec(cGroups, "CallCenter.Group.Container.ActionIdDeleteMultiple", null, null, new CFGCallCenterMusic()).Result);
            Assert.Equal("Kept", Load(l_kept).Name);

            // A group that the single delete refuses makes the whole delete an error.
            Assert.Equal(EnActionResult.Error, TestHost.Exec(cGroups, "CallCenter.Group.Container.ActionIdDeleteMultiple", null, null, l_selection).Result);
        }

        [Fact]
        public void GlobalSettingsShowTheDefaultsAndSaveAChange()
        {
            // The same action serves for reading the global settings through Param and for saving
            // them through Exec.
            const string l_action = "CallCenter.Group.Container.ActionIdExtensions";
            var l_settings = TestHost.Param<CFGCallCenterGlobalSettings>(cGroups, l_action, null, null);
            // The four defaults come back in this order, so the index used below depends on it.
            Assert.Equal(new[] { "agentcalltimeout:15", "AgentRejectDelayTime:10", "AgentBusyDelayTime:10", "AgentNoAnswerDelayTime:3" },
                l_settings.GlobalTeamDeskSettings.Select(s => s.SettingName + ":" + s.SettingValue));

            // Index 3 is AgentNoAnswerDelayTime, changed from 3 to 5. The read-back expects only
            // that value to differ.
            l_settings.GlobalTeamDeskSettings[3].SettingValue = 5;
            Assert.Equal(EnActionResult.Ok, TestHost.Exec(cGroups, l_action, null, null, l_settings).Result);
            var l_read = TestHost.Param<CFGCallCenterGlobalSettings>(cGroups, l_action, null, null);
            Assert.Equal(new[] { 15, 10, 10, 5 }, l_read.GlobalTeamDeskSettings.Select(s => s.SettingValue));
        }

        private static CFGCallCenterMusic Upload(string a_description, byte[] a_content)
        {
            // The file name is derived from the description, so Upload("Waiting", ...) stores
            // "Waiting.wav". Get and the rename test check this.
            var l_music = new CFGCallCenterMusic { Content = a_content, Description = a_description, FileName = a_description + ".wav", SoundUsage = TeamDesk.ATCallCenterSoundUsage.Wait };
            IATVisualActionResult l_result = TestHost.Exec(cSounds, "CallCenter.Music.Container.ActionIdNew", null, null, l_music);
            Assert.Equal(EnActionResult.Ok, l_result.Result);
            return (CFGCallCenterMusic)l_result.Param;
        }

        private static CFGCallCenterMusic Get(Guid a_id)
        {
            // The Get action needs only SoundID set on the object it is given and returns the
            // stored sound as Param.
            return (CFGCallCenterMusic)TestHost.Exec(cSound, "CallCenter.Music.ActionIdGet", null, null, new CFGCallCenterMusic { SoundID = a_id }).Param;
        }

        private static byte[] Download(string a_ticket)
        {
            // Each download goes to a fresh file name in the temp folder, and the file is deleted
            // once read. File.ReadAllBytes throws if the shell command wrote nothing.
            string l_file = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
            TestHost.Shell("download " + a_ticket + " " + l_file);
            byte[] l_bytes = File.ReadAllBytes(l_file);
            File.Delete(l_file);
            return l_bytes;
        }

        [Fact]
        public void AnUploadedSoundIsOfferedAndItsTicketDownloadsTheSameBytesOnce()
        {
            // 3000 bytes of i * 7 wrapped into a byte in the default unchecked context, for
            // example i = 40 gives 280 - 256 = 24.
            byte[] l_content = Enumerable.Range(0, 3000).Select(i => (byte)(i * 7)).ToArray();
            CFGCallCenterMusic l_new = Upload("Waiting", l_content);
            // The object returned by the upload doesn't carry the content back.
            Assert.Null(l_new.Content);
            // A new group's WaitingSounds lists the upload by its id as a string.
            Assert.Contains(TestHost.Param<CFGCallCenterGroup>(cGroups, cNew, null, null).WaitingSounds, s => s.SoundId == l_new.SoundID.ToString());

            CFGCallCenterMusic l_got = Get(l_new.SoundID);
            Assert.Equal("Waiting.wav", l_got.FileName);
            // The first download with the returned ContentDataUri yields exactly the uploaded
            // bytes.
            Assert.Equal(l_content, Download(l_got.ContentDataUri));
            // A second download with the same value prints text containing "error", so the value
            // can be used once only.
            Assert.Contains("error", TestHost.Shell("download " + l_got.ContentDataUri + " " + Path.GetTempFileName()));
        }

        [Fact]
        public void RenameChangesOnlyTheDescription()
        {
            byte[] l_content = { 1, 2, 3 };
            Guid l_id = Upload("Waiting", l_content).SoundID;
            // The rename action takes an object with only SoundID and the new Description set.
            Assert.Equal(EnActionResult.Ok, TestHost.Exec(cSound, "CallCenter.Music.ActionIdRename", null, null, new CFGCallCenterMusic { SoundID = l_id, Description = "Loop" }).Result);

            CFGCallCenterMusic l_got = Get(l_id);
            Assert.Equal("Loop", l_got.Description);
            // The file name and content stay as uploaded, so only the description changed.
            Assert.Equal("Waiting.wav", l_got.FileName);
            Assert.Equal(l_content, Download(l_got.ContentDataUri));
        }

        [Fact]
        public void DeleteMultipleRemovesSoundsAndTheirFilesPassingUnknownIdsButNotMalformedOnes()
        {
            Guid l_first = Upload("One", new byte[] { 1 }).SoundID;
            Guid l_second = Upload("Two", new byte[] { 2 }).SoundID;
            var l_selection = new ATVisualParamObjectMultiSelect();
            l_selection.Add(l_first.ToString());
            // An unknown but well-formed id between the two real ones must not turn the result
            // into an error.
            l_selection.Add(Guid.NewGuid().ToString());
            l_selection.Add(l_second.ToString());
            Assert.Equal(EnActionResult.Ok, TestHost.Exec(cSounds, "CallCenter.Music.Container.ActionIdDeleteMultiple", null, null, l_selection).Result);
            // Get still answers for a deleted sound, but without a ContentDataUri.
            Assert.Null(Get(l_first).ContentDataUri);
            // The stored file, named by the sound id in ATConfigFile.DataFolder, is removed
            // together with the sound.
            Assert.False(File.Exists(Path.Combine(ATConfigFile.DataFolder, l_second.ToString())));

            var l_bad = new ATVisualParamObjectMultiSelect();
            // A string that isn't a GUID makes the whole multiple delete return Error.
            l_bad.Add("not-a-guid");
            Assert.Equal(EnActionResult.Error, TestHost.Exec(cSounds, "CallCenter.Music.Container.ActionIdDeleteMultiple", null, null, l_bad).Result);
        }
    }
}
