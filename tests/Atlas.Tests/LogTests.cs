/*
 * Tests the log actions of PBXs and of the CTI log view: opening, listing, reading, zipping and
 * deleting log files. It also covers general log settings and CTI line-name templates. Pbx creates
 * PBXs directly through the store, and LogFile lays down files with a chosen start time and last
 * write time. Actions are called through Run, which fails the test unless the result is Ok. File
 * selection depends on two times per file, the start stamped into the name and the last write
 * time. Both are set relative to s_day, which keeps every expected name fixed.
 */
using System;
using System.Collections;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Linq;
using CALBEREL.Atlas.Telephony.Config;
using CALBEREL.Atlas.Visualization;
using CALBEREL.Atlas.Visualization.ATVisualServices;
using CALBEREL.Atlas.Visualization.Config.Telephony;
using Xunit;

namespace CALBEREL.Atlas.Tests
{
    /// <summary>
    /// PBX and CTI log files, log settings and CTI line-name templates.
    /// </summary>
    public class LogTests
    {
        private const string cPbx = "ActionManager.TelConfig.PBX";
        private const string cCtiLog = "ActionManager.TelConfig.CTILog";
        private const string cCtiLogContainer = "ActionManager.TelConfig.CTILogContainer";
        private const string cCti = "ActionManager.TelConfig.CTI";
        private const string cCtiSettings = "ContainerCTI.Settings.ActionCTISettings";
        /// <summary>
        /// Base day for every generated log file. Expected names such as PBX_..._080000 are derived
        /// from it, so changing it changes every expectation.
        /// </summary>
        private static readonly DateTime s_day = new DateTime(2024, 3, 10);

        public LogTests()
        {
            TestHost.Start();
        }

        /// <summary>
        /// Fetched anew on each access, not cached in a field.
        /// </summary>
        private static IATTConfigManager Store
        {
            get { return ConfigVisTelephonyServices.GetTelephonyConfigManager(); }
        }

        /// <summary>
        /// Creates a PBX in the store without going through an action. Name, type, enabled flag and
        /// log mode can be chosen; host and port are the same for every PBX made here.
        /// </summary>
        private static ATGuid Pbx(string a_name, ATTPBXType a_type = ATTPBXType.IP, bool a_enabled = true, ATTPBXLogMode a_mode = ATTPBXLogMode.Off)
        {
            ATTPBXObjectSerial l_pbx = Store.PBXManager.GetNew();
            l_pbx.Name = a_name;
            l_pbx.PBXType = a_type;
            l_pbx.HostIPAddress = "127.0.0.1";
            l_pbx.Port = 5060;
            l_pbx.Enabled = a_enabled;
            l_pbx.LogMode = a_mode;
            // Create takes the object by ref, and the Guid is read only after the call.
            Store.PBXManager.Create(ref l_pbx);
            return l_pbx.Guid;
        }

        /// <summary>Writes a log file begun at a_start and last written at a_lastWrite; gives its file name.</summary>
        private static string LogFile(ATGuid a_pbx, string a_log, DateTime a_start, DateTime a_lastWrite, string a_text = "line\n")
        {
            // Each PBX has its own folder from GetPBXLogFolder. CreateDirectory makes it when
            // absent and does nothing when it exists.
            string l_folder = ATTAdmin.GetPBXLogFolder(a_pbx);
            System.IO.Directory.CreateDirectory(l_folder);
            // The name is the log kind, an underscore, the start as yyyyMMdd_HHmmss in the
            // invariant culture, and .log. A PBX log begun at hour 8 of s_day ends in _080000.log,
            // and the tests read the start back from this part.
            string l_path = Path.Combine(l_folder, a_log + "_" + a_start.ToString("yyyyMMdd_HHmmss", CultureInfo.InvariantCulture) + ".log");
            File.WriteAllText(l_path, a_text);
            // Set after writing, because writing itself sets the last write time to the current
            // time.
            File.SetLastWriteTime(l_path, a_lastWrite);
            // Returns only the file name, the form the actions report in Item2 of each Logs entry.
            return Path.GetFileName(l_path);
        }

        /// <summary>
        /// Executes an action, requires Ok, and returns the result's parameter as T. The as cast
        /// yields null if the action hands back another type.
        /// </summary>
        private static T Run<T>(string a_manager, string a_action, string a_objectId, T a_param) where T : class, IATVisualParamObject
        {
            IATVisualActionResult l_result = TestHost.Exec(a_manager, a_action, null, a_objectId, a_param);
            Assert.Equal(EnActionResult.Ok, l_result.Result);
            return l_result.Param as T;
        }

        private static string[] Entries(string a_zip)
        {
            // Entry names are sorted ordinally so the comparison does not depend on the order
            // inside the zip. The archive is disposed before the array is returned.
            using (ZipArchive l_zip = ZipFile.OpenRead(a_zip))
            {
                return l_zip.Entries.Select(e => e.FullName).OrderBy(n => n, StringComparer.Ordinal).ToArray();
            }
        }

        /// <summary>
        /// Both managers offer a show-logfiles action for the same PBX; the link parameter tells
        /// the PBX view from the CTI view.
        /// </summary>
        [Theory]
        [InlineData(cPbx, "PBX.ActionIdLogsShowLogfiles", "aid=pbx")]
        [InlineData(cCtiLog, "CTILog.Container.ActionShowLogfiles", "aid=cti")]
        public void ShowLogfilesOpensTheLogWindow(string a_manager, string a_action, string a_link)
        {
            ATGuid l_pbx = Pbx("Alpha");
            Assert.Equal(EnActionResult.Ok, TestHost.Exec(a_manager, a_action, null, l_pbx.ToString(), null).Result);
            // Lists the actions for the PBX under the Log.PBX object type, one per line as the
            // action id followed by |. The log-page link keeps %ID% unreplaced.
            string l_actions = TestHost.Shell("actions " + a_manager + " " + l_pbx + " Log.PBX");
            Assert.Contains(a_action + " |", l_actions);
            Assert.Contains("PBXLogs.aspx?" + a_link + "&id=%ID%", l_actions);
        }

        [Fact]
        public void ChangeLogModeIsSavedAndListed()
        {
            ATGuid l_pbx = Pbx("Alpha");
            var l_param = TestHost.Param<CFGCTILogParam>(cCtiLog, "CTILog.ActionIdChangeCTILogData", null, l_pbx.ToString());
            // The mode list holds the keys 0 to 4 in that order. LogMode is an int, so the enum
            // value is cast.
            Assert.Equal(new[] { 0, 1, 2, 3, 4 }, l_param.LogModeList.Keys.ToArray());
            l_param.LogMode = (int)ATTPBXLogMode.Debug;
            Run(cCtiLog, "CTILog.ActionIdChangeCTILogData", l_pbx.ToString(), l_param);
            // The saved mode is checked in the store through QueryPBX and in the shell listing.
            Assert.Equal(ATTPBXLogMode.Debug, ATTAdmin.QueryPBX(l_pbx).LogMode);
            Assert.Contains("LogMode = Debug", TestHost.Shell("list ctilogs Alpha"));

            // The same parameter sent with a Guid that matches no PBX is refused.
            Assert.Equal(EnActionResult.Error, TestHost.Exec(cCtiLog, "CTILog.ActionIdChangeCTILogData", null, ATGuid.NewGuid().ToString(), l_param).Result);
        }

        [Fact]
        public void DiagnosticShowsStateRestartsAndLogsARefusedRestart()
        {
            ATGuid l_on = Pbx("Alpha");
            // The second PBX is disabled and logs at Error level, so its refused restart is
            // written to its log below.
            ATGuid l_off = Pbx("Beta", a_enabled: false, a_mode: ATTPBXLogMode.Error);
            var l_param = TestHost.Param<CFGPBXDiagnosticParam>(cCtiLog, "PBX.ActionIdDiagnostic", null, l_on.ToString());
            Assert.Equal("Alpha", l_param.PbxName);
            Assert.Contains("State: Started", l_param.StatusDescription);
            l_param.RestartPBX = true;
            // Restarting an enabled PBX leaves the action running.
            Assert.True(Run(cCtiLog, "PBX.ActionIdDiagnostic", l_on.ToString(), l_param).ActionRunning);

            // The diagnostic is reached through the PBX manager as well as the CTI log manager.
            l_param = TestHost.Param<CFGPBXDiagnosticParam>(cPbx, "PBX.ActionIdDiagnostic", null, l_off.ToString());
            l_param.RestartPBX = true;
            l_param = Run(cPbx, "PBX.ActionIdDiagnostic", l_off.ToString(), l_param);
            Assert.False(l_param.ActionRunning);
            Assert.Contains("cannot be restarted", l_param.StatusDescription);

            // The stand-in queues the line; the download flushes it into the PBX's log file.
            var l_download = Run(cPbx, "PBX.ActionIdLogsDownloadLogfiles", l_off.ToString(), new CFGPBXLogsDownloadLogfiles { GuidPBX = l_off });
            using (ZipArchive l_zip = ZipFile.OpenRead(l_download.DataPath))
            using (StreamReader l_reader = new StreamReader(l_zip.Entries.Single(e => e.Name.StartsWith("PBX_")).Open()))
            {
                Assert.Contains("ERROR PBX 'Beta' is deactivated and cannot be restarted.", l_reader.ReadToEnd());
            }
            // The downloaded zip stays on disk, so the test deletes it.
            File.Delete(l_download.DataPath);
        }

        [Fact]
        public void CtiLogTreeHidesUnlicensedContexts()
        {
            // Four PBXs of different types. Only the first and the mobile context appear in the
            // CTI log list; the CT50 context and the all-context type do not.
            Pbx("Alpha");
            Pbx("Ct50Ctx", ATTPBXType.PBX_CONTEXT_CT50);
            Pbx("AllCtx", ATTPBXType.PBX_TYPE_CONTEXTALL);
            Pbx("MobileCtx", ATTPBXType.PBX_TYPE_ELION_CONTEXT);
            string l_list = TestHost.Shell("list ctilogs");
            Assert.Contains("\"Alpha\"", l_list);
            Assert.Contains("\"MobileCtx\"", l_list);
            Assert.DoesNotContain("\"Ct50Ctx\"", l_list);
            Assert.DoesNotContain("\"AllCtx\"", l_list);
        }

        [Fact]
        public void GeneralSettingsShowDefaultAndSetFolderAndDays()
        {
            const string cAction = "CTILog.Container.ActionGeneralSettings";
            IATTGeneralSettingsManager l_settings = Store.GeneralSettingsManager;
            var l_param = TestHost.Param<CFGCTILogsGeneralSettings>(cCtiLogContainer, cAction, null, null);
            // Before any change, the parameter's default folder and current folder both equal the
            // store's default folder.
            Assert.Equal(l_settings.DefaultPBXLogFolder, l_param.DefaultPBXLogFolder);
            Assert.Equal(l_settings.DefaultPBXLogFolder, l_param.PBXLogFolder);

            // A new folder under the temp path. The Guid in N format keeps runs from colliding.
            string l_folder = Path.Combine(Path.GetTempPath(), "AtlasLogTests_" + Guid.NewGuid().ToString("N"));
            l_param.PBXLogFolder = l_folder;
            l_param.PBXLogAutoDeleteAfterDays = 3;
            Run(cCtiLogContainer, cAction, null, l_param);
            Assert.Equal(l_folder, l_settings.PBXLogFolder);
            Assert.Equal(3, l_settings.PBXLogAutoDeleteAfterDays);

            // Find looks in the folder just set.
            ATGuid l_pbx = Pbx("Alpha");
            // Log files are looked up in a subfolder named by the PBX Guid under the folder just
            // configured.
            System.IO.Directory.CreateDirectory(Path.Combine(l_folder, l_pbx.ToString()));
            File.WriteAllText(Path.Combine(l_folder, l_pbx.ToString(), "PBX_20240310_080000.log"), "x");
            // FindAll lists files without a time window, as FileSelection also shows, so no Time
            // is set here.
            var l_files = Run(cPbx, "PBX.ActionIdLogsLogfiles", l_pbx.ToString(), new CFGPBXLogsLogfiles { GuidPBX = l_pbx, FindAll = true });
            Assert.Equal("PBX_20240310_080000.log", l_files.Logs.Single().Item2);
            // Recursive delete removes the temp folder together with the log written into it.
            System.IO.Directory.Delete(l_folder, true);
        }

        /// <summary>
        /// In the first row the day count is valid, so the relative folder alone causes the error.
        /// The second row pairs an empty folder with -1 days.
        /// </summary>
        [Theory]
        [InlineData("relative/folder", 3)]
        [InlineData("", -1)]
        public void GeneralSettingsRefuseBadValues(string a_folder, int a_days)
        {
            var l_param = TestHost.Param<CFGCTILogsGeneralSettings>(cCtiLogContainer, "CTILog.Container.ActionGeneralSettings", null, null);
            l_param.PBXLogFolder = a_folder;
            l_param.PBXLogAutoDeleteAfterDays = a_days;
            Assert.Equal(EnActionResult.Error, TestHost.Exec(cCtiLogContainer, "CTILog.Container.ActionGeneralSettings", null, null, l_param).Result);
        }

        [Fact]
        public void CtiTemplatesShowSaveAndReadBack()
        {
            var l_param = TestHost.Param<CFGCTISettings>(cCti, cCtiSettings, null, null);
            // Each template is a DictionaryEntry. Its key uses the §...$ notation shown in the
            // parameter, and its value is the <...> form the store holds.
            DictionaryEntry l_first = (DictionaryEntry)l_param.MainLineTemplates[0];
            Assert.Equal("§LastName$, §FirstName$", l_first.Key);
            Assert.Equal("<LastName>, <FirstName>", l_first.Value);
            // There is one other-line template per entry in the store's UserLineFormatTemplates.
            Assert.Equal(Store.GeneralSettingsManager.UserLineFormatTemplates.Count, l_param.OtherLineTemplates.Count);
            Assert.Equal("§LastName$, §FirstName$", l_param.DefaultPatternMainLine);

            l_param.DefaultPatternMainLine = "§FirstName$ §LastName$";
            l_param.DefaultPatternOtherLines = "§LastName$ (§LineNumber$)";
            Run(cCti, cCtiSettings, null, l_param);
            // Saving converts the chosen §...$ patterns into the <...> form, stored as
            // UserMasterLineFormatTemplate and UserLineFormatTemplate. A fresh parameter then
            // shows them converted back.
            Assert.Equal("<FirstName> <LastName>", Store.GeneralSettingsManager.UserMasterLineFormatTemplate);
            Assert.Equal("<LastName> (<LineNumber>)", Store.GeneralSettingsManager.UserLineFormatTemplate);
            l_param = TestHost.Param<CFGCTISettings>(cCti, cCtiSettings, null, null);
            Assert.Equal("§FirstName$ §LastName$", l_param.DefaultPatternMainLine);
            Assert.Equal("§LastName$ (§LineNumber$)", l_param.DefaultPatternOtherLines);

            // A pattern of only whitespace is refused.
            l_param.DefaultPatternMainLine = " ";
            Assert.Equal(EnActionResult.Error, TestHost.Exec(cCti, cCtiSettings, null, null, l_param).Result);
        }

        [Fact]
        public void LogfilesOfOnePbxAndOfAll()
        {
            ATGuid l_beta = Pbx("Beta");
            // Beta is created first, yet the all-PBX listing below expects Alpha first, so that
            // list is not in creation order.
            ATGuid l_alpha = Pbx("Alpha");
            string l_a = LogFile(l_alpha, "PBX", s_day.AddHours(8), s_day.AddHours(9));
            string l_b = LogFile(l_beta, "PBX", s_day.AddHours(8), s_day.AddHours(9));

            // With a PBX Guid, only that PBX's files on the day are listed. Each Logs entry
            // carries the PBX Guid string, the file name and, as Item3, the full path.
            var l_one = Run(cPbx, "PBX.ActionIdLogsLogfiles", l_beta.ToString(), new CFGPBXLogsLogfiles { GuidPBX = l_beta, Time = s_day });
            Assert.Equal("Beta", l_one.NamePBX);
            Assert.Equal(Tuple.Create(l_beta.ToString(), l_b), l_one.Logs.Select(l => Tuple.Create(l.Item1, l.Item2)).Single());

            // A null object id and no GuidPBX list the files of every PBX.
            var l_all = Run(cPbx, "PBX.ActionIdLogsLogfiles", null, new CFGPBXLogsLogfiles { Time = s_day });
            Assert.Equal(new[] { l_alpha.ToString(), l_beta.ToString() }, l_all.Logs.Select(l => l.Item1).ToArray());
            Assert.Equal(Path.Combine(ATTAdmin.GetPBXLogFolder(l_alpha), l_a), l_all.Logs[0].Item3);
        }

        /// <summary>Files: a PBX log begun the day before, a Lines log begun two days before and written into the
        /// day before, two PBX logs and one Lines log of the day.</summary>
        [Theory]
        [InlineData(0, true, false, "PBX_20240310_100000, PBX_20240310_080000, Lines_20240310_070000")]
        [InlineData(0, false, false, "PBX_20240310_100000, Lines_20240310_070000")]
        [InlineData(-1, true, false, "PBX_20240309_100000, Lines_20240308_230000")]
        [InlineData(1, true, false, "")]
        [InlineData(-30, false, true, "PBX_20240310_100000, PBX_20240310_080000, Lines_20240310_070000, PBX_20240309_100000, Lines_20240308_230000")]
        public void FileSelection(int a_dayOffset, bool a_wholeDay, bool a_findAll, string a_expected)
        {
            ATGuid l_pbx = Pbx("Alpha");
            // Day before: PBX log from hour 10 to hour 12. The Lines log starts at 23:00 two days
            // before and is last written at 01:00 on the day before.
            LogFile(l_pbx, "PBX", s_day.AddHours(-14), s_day.AddHours(-12));
            LogFile(l_pbx, "Lines", s_day.AddHours(-25), s_day.AddHours(-23));
            LogFile(l_pbx, "PBX", s_day.AddHours(8), s_day.AddHours(9));
            LogFile(l_pbx, "PBX", s_day.AddHours(10), s_day.AddHours(11));
            LogFile(l_pbx, "Lines", s_day.AddHours(7), s_day.AddHours(7.5));
            // Time is 15:00 on the chosen day. Offset 0 with WholeDay gives the day's three files,
            // newest start first. Without WholeDay, only the newest of each kind remains: PBX from
            // 10:00 and Lines from 07:00. Offset -1 gives the day-before PBX log plus the Lines
            // log begun two days earlier, since it was written into that day. Offset 1 gives
            // nothing. FindAll at -30 gives all five, newest start first.
            var l_param = new CFGPBXLogsLogfiles { GuidPBX = l_pbx, Time = s_day.AddDays(a_dayOffset).AddHours(15), WholeDay = a_wholeDay, FindAll = a_findAll };
            l_param = Run(cPbx, "PBX.ActionIdLogsLogfiles", l_pbx.ToString(), l_param);
            // Names are compared without extension, joined with comma and space, so the empty
            // expectation means an empty Logs list.
            Assert.Equal(a_expected, string.Join(", ", l_param.Logs.Select(l => Path.GetFileNameWithoutExtension(l.Item2))));
        }

        [Fact]
        public void LogfileShowsTheTailOfAFileOfThatPbxOnly()
        {
            ATGuid l_alpha = Pbx("Alpha");
            ATGuid l_beta = Pbx("Beta");
            // Both files have the same times. The own file holds head- followed by ten digits.
            string l_own = Path.Combine(ATTAdmin.GetPBXLogFolder(l_alpha), LogFile(l_alpha, "PBX", s_day, s_day, "head-0123456789"));
            string l_other = Path.Combine(ATTAdmin.GetPBXLogFolder(l_beta), LogFile(l_beta, "PBX", s_day, s_day, "secret"));

            var l_param = Run(cPbx, "PBX.ActionIdLogsLogfile", l_alpha.ToString(), new CFGPBXLogsLogfile { GuidPBX = l_alpha, Path = l_own, MaxLength = 20 });
            // With MaxLength 20 the answer is only the ten digits; the head- part is dropped.
            Assert.Equal("0123456789", l_param.Log);

            // A path of another PBX is not read, and no earlier text stays in the answer.
            l_param.Path = l_other;
            // Log still holds the first answer when the parameter is sent again. The result must
            // be the Ids_LogfileMissingOrEmpty message for the other PBX's path, not that file's
            // content.
            l_param = Run(cPbx, "PBX.ActionIdLogsLogfile", l_alpha.ToString(), l_param);
            Assert.Equal(ResX.Ids_LogfileMissingOrEmpty(l_other), l_param.Log);
        }

        [Fact]
        public void DownloadWholeDayOrNewestRedeemAndRemove()
        {
            ATGuid l_pbx = Pbx("Alpha");
            string l_log = Path.Combine(ATTAdmin.GetPBXLogFolder(l_pbx), LogFile(l_pbx, "PBX", s_day.AddHours(8), s_day.AddHours(9)));
            LogFile(l_pbx, "PBX", s_day.AddHours(10), s_day.AddHours(11));
            // WholeDay with AddConfig and AddDialparams zips both logs of the day plus two text
            // files, one with the PBX configuration and one with the dial parameters.
            var l_param = new CFGPBXLogsDownloadLogfiles { GuidPBX = l_pbx, CreationDate = s_day, WholeDay = true, AddConfig = true, AddDialparams = true };
            l_param = Run(cPbx, "PBX.ActionIdLogsDownloadLogfiles", l_pbx.ToString(), l_param);
            string l_file = Path.Combine(Path.GetTempPath(), "AtlasLogTests_" + Guid.NewGuid().ToString("N") + ".zip");
            // The shell's download command fetches DataUri into the given file and reports its
            // size in bytes.
            Assert.Contains(" bytes", TestHost.Shell("download " + l_param.DataUri + " " + l_file));
            Assert.Equal(new[] { "DialParams.txt", "PBXConfig.txt", "PBX_20240310_080000.log", "PBX_20240310_100000.log" }, Entries(l_file));
            File.Delete(l_file);

            // The remove action takes the path as a plain string parameter.
            Run(cPbx, "PBX.ActionIdLogsRemoveDownloadedLogFilesFile", l_pbx.ToString(), new ATVisualParamString(l_param.DataPath));
            Assert.False(File.Exists(l_param.DataPath));
            // Only downloads are removed, not a file elsewhere.
            Run(cPbx, "PBX.ActionIdLogsRemoveDownloadedLogFilesFile", l_pbx.ToString(), new ATVisualParamString(l_log));
            Assert.True(File.Exists(l_log));

            // Without WholeDay, only the newest log of the day, begun at hour 10, goes into the
            // zip.
            l_param = Run(cPbx, "PBX.ActionIdLogsDownloadLogfiles", l_pbx.ToString(), new CFGPBXLogsDownloadLogfiles { GuidPBX = l_pbx, CreationDate = s_day });
            Assert.Equal(new[] { "PBX_20240310_100000.log" }, Entries(l_param.DataPath));
            File.Delete(l_param.DataPath);

            // On a day with no logs no zip is made, so DataPath and DataUri are both null.
            l_param = Run(cPbx, "PBX.ActionIdLogsDownloadLogfiles", l_pbx.ToString(), new CFGPBXLogsDownloadLogfiles { GuidPBX = l_pbx, CreationDate = s_day.AddDays(1) });
            Assert.Null(l_param.DataPath);
            Assert.Null(l_param.DataUri);
        }

        [Fact]
        public void DeleteRecentThenActiveLogfiles()
        {
            ATGuid l_pbx = Pbx("Alpha");
            LogFile(l_pbx, "PBX", s_day.AddHours(8), s_day.AddHours(9));
            string l_newest = LogFile(l_pbx, "PBX", s_day.AddHours(10), s_day.AddHours(11));
            string l_lines = LogFile(l_pbx, "Lines", s_day.AddHours(7), s_day.AddHours(8));
            string l_folder = ATTAdmin.GetPBXLogFolder(l_pbx);

            // DeleteRecent removes the older PBX log and keeps the newest file of each kind: the
            // PBX log begun at hour 10 and the Lines log.
            Run(cPbx, "PBX.ActionIdLogsDeleteLogfiles", l_pbx.ToString(), new CFGPBXLogsDeleteLogfiles { GuidPBX = l_pbx, DeleteRecent = true });
            // Names are sorted before comparing, which puts the Lines file ahead of the PBX file.
            Assert.Equal(new[] { l_lines, l_newest }, System.IO.Directory.GetFiles(l_folder).Select(Path.GetFileName).OrderBy(n => n).ToArray());
            // DeleteActive then removes the remaining files too, leaving the folder empty.
            Run(cPbx, "PBX.ActionIdLogsDeleteLogfiles", l_pbx.ToString(), new CFGPBXLogsDeleteLogfiles { GuidPBX = l_pbx, DeleteActive = true });
            Assert.Empty(System.IO.Directory.GetFiles(l_folder));
        }
    }
}
