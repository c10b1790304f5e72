/*
 * Gives admin access to PBXs and their lines: it finds them in the configuration store, then asks
 * PbxSystems.Instance for live state, runs actions and writes to the PBX log. Watched Guids keep
 * their kind in one dictionary, and UpdateWatchedObjects fills a second dictionary with states.
 * GetObjectState returns that cached state first and reads live only for Guids that were never
 * updated. CreatePBXLines expands each number range of a PBX into line records. Log files are
 * named "<log>_<time stamp>.log" in a folder per PBX; GetCurrentPBXLogFile picks or starts a file
 * and prunes old ones, while the find, delete and download calls choose among files by the start
 * time parsed back from their names.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Text;
using CALBEREL.Atlas.Stubs.Pbx;
using CALBEREL.Atlas.User;

namespace CALBEREL.Atlas.Telephony.Config
{
    /// <summary>
    /// Admin calls into the telephony store and the PBX systems: object states, restarts, line tests, line creation
    /// from number ranges, line usage and the PBX log files (a folder per PBX Guid under the PBX log folder).
    /// </summary>
    public class ATTAdmin : IDisposable
    {
        /// <summary>
        /// Time stamp written into log file names and download names. LogFiles parses names back
        /// with this same format, so changing it would leave existing files unparsed and skipped.
        /// Its length is 15 characters, which LogFiles relies on to find the split point.
        /// </summary>
        private const string c_timeFormat = "yyyyMMdd_HHmmss";

        /// <summary>
        /// File name prefix of the PBX log downloads that DownloadPBXLog writes to the temp folder.
        /// </summary>
        public const string PBXLogDownloadPrefix = "PBXLogs_";
        /// <summary>
        /// Kind of each watched Guid. ReadState uses it to query only PBXs or only lines, and a
        /// Guid missing here is read as ObjectAll.
        /// </summary>
        private readonly Dictionary<ATGuid, ATTAdminObject> m_watch = new Dictionary<ATGuid, ATTAdminObject>();
        /// <summary>
        /// States as last read by UpdateWatchedObjects. GetObjectState returns them without
        /// refreshing, so they stay as read until the next update or a clear.
        /// </summary>
        private readonly Dictionary<ATGuid, ATTAdminObjectState> m_states = new Dictionary<ATGuid, ATTAdminObjectState>();

        /// <summary>
        /// Creates an admin access on the server objects.
        /// </summary>
        public ATTAdmin(object a_serverObjects)
        {
        }

        /// <summary>
        /// Uses the shared config manager when one is set; otherwise each access constructs a new
        /// ATTConfigManager.
        /// </summary>
        private static IATTConfigManager Store
        {
            get { return global::CALBEREL.Atlas.Config.Base.Telephony.ATTConfigManager ?? new ATTConfigManager(true); }
        }

        internal static ATTPBXObjectSerial QueryPBX(ATGuid a_guid)
        {
            // An empty Guid gives null without querying. Otherwise this returns the first match of
            // a Guid query, or null when there is none.
            return a_guid.IsEmptyGuid ? null : Store.PBXManager.Query(ATTPBXQueryParam.Guid, a_guid.ToString()).Cast<ATTPBXObjectSerial>().FirstOrDefault();
        }

        private static ATTPBXLineObjectSerial QueryLine(ATGuid a_guid)
        {
            // Same as QueryPBX, but against the line manager.
            return a_guid.IsEmptyGuid ? null : Store.PBXLineManager.Query(ATTPBXLineQueryParam.Guid, a_guid.ToString()).Cast<ATTPBXLineObjectSerial>().FirstOrDefault();
        }

        private static List<ATTPBXLineObjectSerial> QueryLinesOfPBX(ATGuid a_pbx)
        {
            // Loads every line and filters in memory by PBX, so the cost grows with the total line
            // count. State reads, line creation and the config export all go through this.
            return Store.PBXLineManager.Query(ATTPBXLineQueryParam.All, null).Cast<ATTPBXLineObjectSerial>().Where(l => l.PBXGuid == a_pbx).ToList();
        }

        #region watch and state
        /// <summary>
        /// Removes every watched object.
        /// </summary>
        public void ClearObjectWatch()
        {
            // Both dictionaries are cleared together. If the states stayed, GetObjectState would
            // keep returning cached states for Guids that are no longer watched.
            m_watch.Clear();
            m_states.Clear();
        }

        /// <summary>
        /// Watches the given objects as PBXs, lines or either (ObjectAll); unknown Guids are kept and read as Unknown.
        /// </summary>
        public void CreateObjectWatch(ATGuidCollection a_guids, ATTAdminObject a_object, ATTAdminObjectWatch a_watch, ATTAdminObjectWatch a_watchRemoved)
        {
            // Watching a Guid again overwrites its kind. A state already cached for it is kept
            // until the next UpdateWatchedObjects.
            foreach (ATGuid l_guid in a_guids)
            {
                m_watch[l_guid] = a_object;
            }
        }

        /// <summary>
        /// Reads the current state of the given watched objects from the PBX systems.
        /// </summary>
        public void UpdateWatchedObjects(ATGuidCollection a_guids)
        {
            // Every given Guid gets a cached state, watched or not. Unwatched ones are read as
            // ObjectAll, and Guids that match nothing cache an "Unknown object" state.
            foreach (ATGuid l_guid in a_guids)
            {
                ATTAdminObject l_kind;
                m_states[l_guid] = ReadState(l_guid, m_watch.TryGetValue(l_guid, out l_kind) ? l_kind : ATTAdminObject.ObjectAll);
            }
        }

        /// <summary>
        /// State of a PBX or line: the one last read by UpdateWatchedObjects, else read now. Never null.
        /// </summary>
        public ATTAdminObjectState GetObjectState(ATGuid a_guid)
        {
            ATTAdminObjectState l_state;
            ATTAdminObject l_kind;
            // A cached state wins however old it is. Only Guids never updated are read live, and
            // that live read is not cached.
            if (m_states.TryGetValue(a_guid, out l_state))
            {
                return l_state;
            }
            return ReadState(a_guid, m_watch.TryGetValue(a_guid, out l_kind) ? l_kind : ATTAdminObject.ObjectAll);
        }

        private static ATTAdminObjectState ReadState(ATGuid a_guid, ATTAdminObject a_kind)
        {
            // The PBX is tried unless the kind is PBXLine, and the line unless the kind is PBX. So
            // ObjectAll tries both, PBX first.
            ATTPBXObjectSerial l_pbx = a_kind == ATTAdminObject.PBXLine ? null : QueryPBX(a_guid);
            if (l_pbx != null)
            {
                return PBXState(l_pbx);
            }
            ATTPBXLineObjectSerial l_line = a_kind == ATTAdminObject.PBX ? null : QueryLine(a_guid);
            if (l_line != null)
            {
                return LineState(l_line);
            }
            // Neither found: the state has an empty name, and its description is also added as a
            // detail with the number 1 that the "State:" details use.
            ATTAdminObjectState l_state = new ATTAdminObjectState(a_guid, string.Empty);
            l_state.StateDescription = "Unknown object " + a_guid;
            l_state.AddDetail(1, l_state.StateDescription);
            return l_state;
        }

        private static ATTAdminObjectState PBXState(ATTPBXObjectSerial a_pbx)
        {
            ATTAdminObjectState l_state = new ATTAdminObjectState(a_pbx.Guid, a_pbx.Name);
            // Combines the PBX state, the running flag and line counts from PbxSystems into one
            // state with detail lines.
            l_state.PBXState = PbxSystems.Instance.GetPBXState(a_pbx);
            bool l_running = PbxSystems.Instance.IsRunning(a_pbx.Guid);
            // AdminRunning while PbxSystems reports an action running for this Guid, else
            // AdminIdle.
            l_state.State = (int)(l_running ? ATTAdminObjectState.ATTAdminObjectStatesState.AdminRunning : ATTAdminObjectState.ATTAdminObjectStatesState.AdminIdle);
            // Asks PbxSystems for each line's state against this PBX. For example, 5 lines of
            // which 3 are Registered give "Lines: 5, registered: 3".
            List<ATTPBXLineState> l_lines = QueryLinesOfPBX(a_pbx.Guid).Select(l => PbxSystems.Instance.GetLineState(l, a_pbx)).ToList();
            string l_last = PbxSystems.Instance.GetLastAction(a_pbx.Guid);
            l_state.AddDetail(3, "PBX: " + a_pbx.Name + " (" + a_pbx.PBXType + ")");
            l_state.AddDetail(1, "State: " + l_state.PBXState + (l_running ? " (restart running)" : string.Empty));
            if (!string.IsNullOrEmpty(a_pbx.HostIPAddress))
            {
                l_state.AddDetail(3, "Host: " + a_pbx.HostIPAddress + ":" + a_pbx.Port);
            }
            l_state.AddDetail(3, "Lines: " + l_lines.Count + ", registered: " + l_lines.Count(s => s == ATTPBXLineState.Registered));
            if (l_last != null)
            {
                l_state.AddDetail(3, "Last action: " + l_last);
            }
            // The last action's text is preferred as the description; without one it falls back to
            // the PBX state.
            l_state.StateDescription = l_last ?? "State: " + l_state.PBXState;
            return l_state;
        }

        private static ATTAdminObjectState LineState(ATTPBXLineObjectSerial a_line)
        {
            // The line's PBX may not exist. Then PBXState is Unknown, GetLineState is handed a
            // null PBX, and the details say "PBX: not found".
            ATTPBXObjectSerial l_pbx = QueryPBX(a_line.PBXGuid);
            ATTAdminObjectState l_state = new ATTAdminObjectState(a_line.Guid, a_line.Name);
            l_state.PBXLineState = PbxSystems.Instance.GetLineState(a_line, l_pbx);
            l_state.PBXState = l_pbx == null ? ATTPBXState.Unknown : PbxSystems.Instance.GetPBXState(l_pbx);
            bool l_running = PbxSystems.Instance.IsRunning(a_line.Guid);
            l_state.State = (int)(l_running ? ATTAdminObjectState.ATTAdminObjectStatesState.AdminRunning : ATTAdminObjectState.ATTAdminObjectStatesState.AdminIdle);
            string l_last = PbxSystems.Instance.GetLastAction(a_line.Guid);
            // Adds " (deactivated)" to the line's name when the line is not enabled.
            l_state.AddDetail(3, "Line: " + a_line.Name + (a_line.Enabled ? string.Empty : " (deactivated)"));
            l_state.AddDetail(1, "State: " + l_state.PBXLineState);
            l_state.AddDetail(3, "Number: " + a_line.LineAddress);
            l_state.AddDetail(3, l_pbx == null ? "PBX: not found" : "PBX: " + l_pbx.Name + " (" + l_state.PBXState + ")");
            if (l_last != null)
            {
                l_state.AddDetail(3, "Last action: " + l_last);
            }
            // Same fallback as PBXState: last action text, else the line state.
            l_state.StateDescription = l_last ?? "State: " + l_state.PBXLineState;
            return l_state;
        }

        private static ATTAdminObjectState NotFound(ATGuid a_guid, string a_what)
        {
            // Used by the actions when a Guid resolves to nothing. The description reads for
            // example "PBX <guid> not found." and is repeated as a detail.
            ATTAdminObjectState l_state = new ATTAdminObjectState(a_guid, string.Empty);
            l_state.StateDescription = a_what + " " + a_guid + " not found.";
            l_state.AddDetail(1, l_state.StateDescription);
            return l_state;
        }
        #endregion

        #region actions
        /// <summary>
        /// Starts a restart of the PBX: Running while it runs (poll GetObjectState), RES_ERROR when it cannot restart.
        /// </summary>
        public ATTAdminActionState RestartPBX(ATGuid a_pbx, ATTAdminAction a_action, TimeSpan a_timeout, out ATTAdminObjectState a_state)
        {
            // An unknown PBX returns RES_ERROR at once, without calling PbxSystems.
            ATTPBXObjectSerial l_pbx = QueryPBX(a_pbx);
            if (l_pbx == null)
            {
                a_state = NotFound(a_pbx, "PBX");
                return ATTAdminActionState.RES_ERROR;
            }
            string l_message;
            bool l_ok = PbxSystems.Instance.RestartPBX(l_pbx, out l_message);
            // The state is read after the restart call, so it already shows the running flag. Its
            // description is then replaced by the restart message, which hides any last action
            // text.
            a_state = PBXState(l_pbx);
            a_state.StateDescription = l_message;
            // Running rather than Success because the restart goes on after this returns; callers
            // poll GetObjectState to see it end.
            return l_ok ? ATTAdminActionState.Running : ATTAdminActionState.RES_ERROR;
        }

        /// <summary>
        /// Reopens a line: Start begins it (Started while it runs); Stop runs it to its end. The end gives Success or
        /// RES_ERROR.
        /// </summary>
        public ATTAdminActionState ReopenPBXLine(ATGuid a_line, ATTAdminAction a_action, TimeSpan a_timeout, out ATTAdminObjectState a_state)
        {
            // "reopen" is the operation name handed to PbxSystems.LineOperation.
            return LineOperation(a_line, "reopen", a_action, a_timeout, out a_state);
        }

        /// <summary>
        /// Tests a line: Start begins the test (Started while it runs); Stop runs it to its end. The end gives Success
        /// or RES_ERROR.
        /// </summary>
        public ATTAdminActionState TestPBXLine(ATGuid a_line, ATTAdminAction a_action, TimeSpan a_timeout, out ATTAdminObjectState a_state)
        {
            // "test" is the operation name handed to PbxSystems.LineOperation.
            return LineOperation(a_line, "test", a_action, a_timeout, out a_state);
        }

        private static ATTAdminActionState LineOperation(ATGuid a_line, string a_operation, ATTAdminAction a_action, TimeSpan a_timeout, out ATTAdminObjectState a_state)
        {
            // Shared by reopen and test. An unknown line returns RES_ERROR without calling
            // PbxSystems.
            ATTPBXLineObjectSerial l_line = QueryLine(a_line);
            if (l_line == null)
            {
                a_state = NotFound(a_line, "Line");
                return ATTAdminActionState.RES_ERROR;
            }
            string l_message;
            // The wait flag is true for every action other than Start, so Stop or any other action
            // waits for the end within the timeout. A null result means the operation is still
            // running.
            bool? l_result = PbxSystems.Instance.LineOperation(l_line, QueryPBX(l_line.PBXGuid), a_operation, a_action != ATTAdminAction.Start, a_timeout, out l_message);
            a_state = LineState(l_line);
            a_state.StateDescription = l_message;
            // Maps the result: null gives Started, true gives Success, false gives RES_ERROR.
            return l_result == null ? ATTAdminActionState.Started : l_result.Value ? ATTAdminActionState.Success : ATTAdminActionState.RES_ERROR;
        }

        /// <summary>
        /// Stops the call controller service of a PBX within the timeout: Success, else RES_ERROR with the reason.
        /// </summary>
        public ATTAdminActionState StopXccService(ATGuid a_pbx, ATTAdminAction a_action, TimeSpan a_timeout, out ATTAdminObjectState a_state)
        {
            ATTPBXObjectSerial l_pbx = QueryPBX(a_pbx);
            if (l_pbx == null)
            {
                a_state = NotFound(a_pbx, "PBX");
                return ATTAdminActionState.RES_ERROR;
            }
            string l_message;
            // Success depends only on the flag returned by StopService. The state is read
            // afterwards, so it shows the PBX as it is after the stop.
            bool l_ok = PbxSystems.Instance.StopService(l_pbx, a_timeout, out l_message);
            a_state = PBXState(l_pbx);
            a_state.StateDescription = l_message;
            return l_ok ? ATTAdminActionState.Success : ATTAdminActionState.RES_ERROR;
        }

        /// <summary>
        /// External IP address of an XCC by the given STUN server ("host" or "host:port"): Success with the address,
        /// else RES_ERROR with the reason in the state.
        /// </summary>
        public ATTAdminActionState XccGetExternalIP(ATGuid a_pbx, ATTAdminAction a_action, TimeSpan a_timeout, string a_stunServer, out ATTAdminObjectState a_state, out IPAddress a_address)
        {
            // Set first so the out address is assigned on every path, including a PBX that is not
            // found.
            a_address = null;
            ATTPBXObjectSerial l_pbx = QueryPBX(a_pbx);
            if (l_pbx == null)
            {
                a_state = NotFound(a_pbx, "XCC");
                return ATTAdminActionState.RES_ERROR;
            }
            string l_message;
            a_address = PbxSystems.Instance.GetExternalIP(l_pbx, a_stunServer, a_timeout, out l_message);
            a_state = PBXState(l_pbx);
            a_state.StateDescription = l_message;
            // Success depends only on whether an address came back; the message in the state
            // describes either outcome.
            return a_address != null ? ATTAdminActionState.Success : ATTAdminActionState.RES_ERROR;
        }

        /// <summary>
        /// Lines of the PBX's number ranges: ePreview lists the numbers per range, eCreate adds a line per number that has
        /// none (with the range's dial param and line setting), eDelete removes the PBX's lines of those numbers.
        /// </summary>
        public ATTAdminActionState CreatePBXLines(ATGuid a_pbx, ATTAdminAction a_action, out string a_startMessage, out string a_finishMessage)
        {
            ATTPBXObjectSerial l_pbx = QueryPBX(a_pbx);
            if (l_pbx == null)
            {
                // Without a PBX the reason goes into the start message, and the finish message is
                // empty.
                a_startMessage = "PBX " + a_pbx + " not found.";
                a_finishMessage = string.Empty;
                return ATTAdminActionState.RES_ERROR;
            }
            IATTPBXLineManager l_lineManager = Store.PBXLineManager;
            // Maps each DID number to the PBX's line. Lines without a DID never match a range
            // number, and of duplicate DIDs the last one read wins.
            Dictionary<string, ATTPBXLineObjectSerial> l_existing = new Dictionary<string, ATTPBXLineObjectSerial>();
            foreach (ATTPBXLineObjectSerial l_line in QueryLinesOfPBX(l_pbx.Guid).Where(l => !string.IsNullOrEmpty(l.LineAddressDID)))
            {
                l_existing[l_line.LineAddressDID] = l_line;
            }
            // This line is never deleted by eDelete.
            ATTPBXLineObjectSerial l_conferencing = global::CALBEREL.Atlas.Config.Base.Telephony.ConferencingLine;
            // Any action other than eCreate or eDelete is treated as a preview and changes
            // nothing.
            string l_verb = a_action == ATTAdminAction.eCreate ? "Create" : a_action == ATTAdminAction.eDelete ? "Delete" : "Preview of";
            int l_ranges = 0, l_done = 0, l_failed = 0;
            StringBuilder l_finish = new StringBuilder();
            // Ranges run one after another against the shared l_existing map. Overlapping ranges
            // therefore see the lines an earlier range created or deleted, and do not create a
            // number twice.
            foreach (ATTPBXLineCreateInfo l_range in l_pbx.PBXLineCreateInfo)
            {
                l_ranges++;
                string l_title = l_range.FirstNumber + " - " + l_range.LastNumber + ": ";
                // An invalid range is reported and skipped. It does not count as failed, so it
                // does not change the returned result.
                List<string> l_numbers = RangeNumbers(l_range.FirstNumber, l_range.LastNumber);
                if (l_numbers == null)
                {
                    l_finish.AppendLine(l_title + "not a valid number range (digits only, first <= last, at most 10000 numbers).");
                    continue;
                }
                // Numbers that already have a line, and numbers without one, in range order.
                List<string> l_have = l_numbers.Where(l_existing.ContainsKey).ToList();
                List<string> l_new = l_numbers.Where(n => !l_existing.ContainsKey(n)).ToList();
                if (a_action == ATTAdminAction.eCreate)
                {
                    int l_created = 0;
                    foreach (string l_number in l_new)
                    {
                        // Each number is created in its own try block, so one failure is recorded
                        // and the remaining numbers still go on.
                        try
                        {
                            ATTPBXLineObjectSerial l_line = l_lineManager.GetNew();
                            l_line.Name = l_number;
                            l_line.LineAddressDID = l_number;
                            l_line.PBXGuid = l_pbx.Guid;
                            l_line.DialParamGuid = l_range.DialParamGuid;
                            l_line.PBXLineVarConfigGuid = l_range.PBXLineVarConfigGuid;
                            l_line.Enabled = true;
                            // The line passed back through ref is the one recorded in l_existing.
                            l_lineManager.Create(ref l_line);
                            l_existing[l_number] = l_line;
                            l_created++;
                            l_done++;
                        }
                        catch (Exception l_e)
                        {
                            l_failed++;
                            l_finish.AppendLine(l_title + l_number + " failed: " + l_e.Message);
                        }
                    }
                    // The "existed" count comes from the split before this range's creations.
                    l_finish.AppendLine(l_title + l_created + " lines created, " + l_have.Count + " existed.");
                }
                else if (a_action == ATTAdminAction.eDelete)
                {
                    int l_deleted = 0;
                    foreach (string l_number in l_have)
                    {
                        ATTPBXLineObjectSerial l_line = l_existing[l_number];
                        // The conferencing line is skipped silently; it counts neither as deleted
                        // nor as failed.
                        if (l_conferencing != null && l_conferencing.Guid == l_line.Guid)
                        {
                            continue;
                        }
                        try
                        {
                            l_lineManager.Delete(l_line.Guid);
                            l_existing.Remove(l_number);
                            l_deleted++;
                            l_done++;
                        }
                        catch (Exception l_e)
                        {
                            l_failed++;
                            l_finish.AppendLine(l_title + l_number + " failed: " + l_e.Message);
                        }
                    }
                    l_finish.AppendLine(l_title + l_deleted + " lines deleted.");
                }
                else
                {
                    // For example, range 100 - 104 where only 101 has a line gives "5 numbers, 1
                    // with a line, 4 to create."
                    l_finish.AppendLine(l_title + l_numbers.Count + " numbers, " + l_have.Count + " with a line, " + l_new.Count + " to create.");
                    l_finish.AppendLine("  to create: " + (l_new.Count == 0 ? "-" : string.Join(", ", l_new)));
                    l_finish.AppendLine("  with a line: " + (l_have.Count == 0 ? "-" : string.Join(", ", l_have)));
                }
            }
            a_startMessage = l_verb + " the lines of PBX '" + l_pbx.Name + "': " + l_ranges + " number range(s).";
            // TrimEnd drops the newline left by the last AppendLine.
            a_finishMessage = l_finish.ToString().TrimEnd();
            if (a_action == ATTAdminAction.eCreate || a_action == ATTAdminAction.eDelete)
            {
                // Totals are added only for create and delete. A preview has no failures, so it
                // always returns Success.
                a_finishMessage += (a_finishMessage.Length > 0 ? "\n" : string.Empty) + (a_action == ATTAdminAction.eCreate ? "Created: " : "Deleted: ") + l_done + ", failed: " + l_failed + ".";
                // The same summary goes to the PBX's LogLines log, flagged when any number failed.
                PbxSystems.Instance.Write(l_pbx.Guid, PbxSystems.LogLines, a_startMessage + " " + (a_action == ATTAdminAction.eCreate ? "Created: " : "Deleted: ") + l_done + ", failed: " + l_failed + ".", l_failed > 0);
            }
            return l_failed == 0 ? ATTAdminActionState.Success : ATTAdminActionState.RES_ERROR;
        }

        /// <summary>
        /// Returns the numbers of a range as strings, or null when the range is invalid.
        /// </summary>
        private static List<string> RangeNumbers(string a_first, string a_last)
        {
            long l_first, l_last;
            a_first = (a_first ?? string.Empty).Trim();
            a_last = (a_last ?? string.Empty).Trim();
            // After trimming, both ends must be plain digits that parse as longs.
            // NumberStyles.None rejects signs and spaces. Empty ends and values too large for a
            // long fail to parse.
            if (!a_first.All(char.IsDigit) || !a_last.All(char.IsDigit)
                || !long.TryParse(a_first, NumberStyles.None, CultureInfo.InvariantCulture, out l_first)
                || !long.TryParse(a_last, NumberStyles.None, CultureInfo.InvariantCulture, out l_last)
                || l_first > l_last || l_last - l_first >= 10000)
            {
                return null;
            }
            // Leading zeros are kept only when both ends have the same length. For example, "0100"
            // - "0103" yields "0100" to "0103", while "0099" - "101" has width 0 and yields "99",
            // "100", "101".
            int l_width = a_first.Length == a_last.Length ? a_first.Length : 0;
            List<string> l_numbers = new List<string>();
            for (long l_n = l_first; l_n <= l_last; l_n++)
            {
                l_numbers.Add(l_n.ToString(CultureInfo.InvariantCulture).PadLeft(l_width, '0'));
            }
            return l_numbers;
        }

        /// <summary>
        /// Users whose virtual lines have the given line as primary line, one entry per virtual line.
        /// </summary>
        public List<ATTAdminPBXLineUsage> GetPBXLineUsage(ATGuid a_line)
        {
            List<ATTAdminPBXLineUsage> l_result = new List<ATTAdminPBXLineUsage>();
            // Queries virtual lines with an empty container Guid, then filters in memory by
            // primary line. Sorting by ChildIndex here fixes the order within each user.
            foreach (ATTVirtualLineObjectSerial l_vline in Store.VirtualLineManager.Query(ATTVirtualLineQueryParam.eqContainerGuid, string.Empty)
                .Cast<ATTVirtualLineObjectSerial>().Where(v => v.PrimaryLine == a_line).OrderBy(v => v.ChildIndex))
            {
                // The user's Guid text is the fallback name when the user manager is absent, finds
                // nothing or throws.
                string l_user = l_vline.ParentGuid.ToString();
                try
                {
                    // Lookup errors are swallowed, so one failing user does not stop the listing.
                    ATUserSerial l_serial = global::CALBEREL.Atlas.Config.Base.User.UserManager?.UserGet(l_vline.ParentGuid, ATUserIncludeFlag.None);
                    if (l_serial != null)
                    {
                        l_user = global::CALBEREL.Atlas.Config.Base.User.UserManager.UserGetName(l_serial, withLogin: true, withID: false);
                    }
                }
                catch (Exception)
                {
                }
                l_result.Add(new ATTAdminPBXLineUsage(l_vline.ParentGuid, l_user, "Line " + (l_vline.ChildIndex + 1) + ": " + l_vline.Name
                    + " (" + l_vline.VirtualLineType + ", " + l_vline.OwnerOpenMode + ")"));
            }
            // OrderBy is stable, so each user's entries keep their ChildIndex order.
            return l_result.OrderBy(u => u.UserName).ToList();
        }
        #endregion

        #region log files
        /// <summary>
        /// Folder of a PBX's log files: its Guid under PBXLogFolder, or under DefaultPBXLogFolder when that is empty.
        /// </summary>
        public static string GetPBXLogFolder(ATGuid a_pbx)
        {
            IATTGeneralSettingsManager l_settings = Store.GeneralSettingsManager;
            // A PBXLogFolder that is only whitespace counts as empty.
            string l_root = string.IsNullOrWhiteSpace(l_settings.PBXLogFolder) ? l_settings.DefaultPBXLogFolder : l_settings.PBXLogFolder;
            return Path.Combine(l_root, a_pbx.ToString());
        }

        /// <summary>
        /// The file a PBX log writes to: its newest file when begun today and not before a_notBefore, else a new one
        /// ("LOG_yyyyMMdd_HHmmss.log"); beginning a file deletes the PBX's files older than PBXLogAutoDeleteAfterDays.
        /// </summary>
        public static string GetCurrentPBXLogFile(ATGuid a_pbx, string a_log, DateTime a_notBefore)
        {
            string l_folder = GetPBXLogFolder(a_pbx);
            // Creates the folder so that the returned path can be written to.
            System.IO.Directory.CreateDirectory(l_folder);
            // The newest file of exactly this log name, judged by the start time in its file name.
            Tuple<string, string, DateTime, DateTime> l_newest = LogFiles(l_folder).Where(f => f.Item1 == a_log).OrderByDescending(f => f.Item4).FirstOrDefault();
            // The limit is today's midnight, unless a_notBefore is later. Then it is a_notBefore
            // cut to whole seconds, because file stamps have only seconds. For example,
            // 10:15:30.700 today gives the limit 10:15:30, so a file started at 10:15:30 is
            // reused.
            DateTime l_limit = a_notBefore > DateTime.Today ? a_notBefore.AddTicks(-(a_notBefore.Ticks % TimeSpan.TicksPerSecond)) : DateTime.Today;
            if (l_newest != null && l_newest.Item4 >= l_limit)
            {
                return l_newest.Item2;
            }
            // Pruning happens only when a new file is started; a value of 0 or less turns it off.
            int l_days = Store.GeneralSettingsManager.PBXLogAutoDeleteAfterDays;
            if (l_days > 0)
            {
                // Deletes by last write time, not start time, across every log in the folder, not
                // just a_log.
                foreach (Tuple<string, string, DateTime, DateTime> l_old in LogFiles(l_folder).Where(f => f.Item3 < DateTime.Now.AddDays(-l_days)))
                {
                    File.Delete(l_old.Item2);
                }
            }
            // Only the path is returned; the file is not created here. Two calls within the same
            // second give the same name.
            return Path.Combine(l_folder, a_log + "_" + DateTime.Now.ToString(c_timeFormat, CultureInfo.InvariantCulture) + ".log");
        }

        /// <summary>Log files of a folder: log name, full path, last write time, start time from the file name.</summary>
        private static IEnumerable<Tuple<string, string, DateTime, DateTime>> LogFiles(string a_folder)
        {
            // A missing folder yields nothing instead of throwing.
            if (!System.IO.Directory.Exists(a_folder))
            {
                yield break;
            }
            foreach (string l_path in System.IO.Directory.GetFiles(a_folder, "*.log"))
            {
                string l_name = Path.GetFileNameWithoutExtension(l_path);
                // Position of the underscore before the stamp. For example, "LOG_" plus a
                // 15-character stamp is 19 characters long: split = 19 - 15 - 1 = 3, and the log
                // name is "LOG". A split of 0 or less means there is no log name.
                int l_split = l_name.Length - c_timeFormat.Length - 1;
                DateTime l_start;
                // Files whose names do not parse are skipped, so finding, deleting, downloading
                // and pruning never see them.
                if (l_split > 0 && l_name[l_split] == '_'
                    && DateTime.TryParseExact(l_name.Substring(l_split + 1), c_timeFormat, CultureInfo.InvariantCulture, DateTimeStyles.None, out l_start))
                {
                    yield return Tuple.Create(l_name.Substring(0, l_split), l_path, File.GetLastWriteTime(l_path), l_start);
                }
            }
        }

        private static List<Tuple<string, string, DateTime, DateTime>> SelectLogFiles(ATGuid a_pbx, DateTime? a_time, bool a_wholeDay, bool a_findAll)
        {
            // Newest start time first; every later choice relies on this order.
            List<Tuple<string, string, DateTime, DateTime>> l_files = LogFiles(GetPBXLogFolder(a_pbx)).OrderByDescending(f => f.Item4).ToList();
            if (a_findAll)
            {
                return l_files;
            }
            // The day of a_time, or today when it is null.
            DateTime l_day = (a_time ?? DateTime.Now).Date;
            // A file counts for a day when it started before the day's end and was written at or
            // after the day's start. A file running past midnight therefore counts for both days.
            l_files = l_files.Where(f => f.Item4 < l_day.AddDays(1) && f.Item3 >= l_day).ToList();
            // GroupBy keeps the sorted order, so the first file of each group is the newest of
            // that log.
            return a_wholeDay ? l_files : l_files.GroupBy(f => f.Item1).Select(g => g.First()).ToList();
        }

        /// <summary>
        /// Log files of a PBX (name, full path, last write time), newest first: all with findAll, else those of the
        /// time's day (today when null): all of them with wholeDay, else the newest of each log.
        /// </summary>
        public IEnumerable<Tuple<string, string, DateTime>> FindPBXLog(ATGuid a_pbx, DateTime? a_time, bool a_wholeDay, bool a_findAll)
        {
            // Returns the file name, full path and last write time, as a finished list.
            return SelectLogFiles(a_pbx, a_time, a_wholeDay, a_findAll).Select(f => Tuple.Create(Path.GetFileName(f.Item2), f.Item2, f.Item3)).ToList();
        }

        /// <summary>
        /// Writes the PBX's queued log lines into its files.
        /// </summary>
        public void FlushPBXLog(ATGuid a_pbx)
        {
            // Passes the flush on to PbxSystems for this PBX.
            PbxSystems.Instance.Flush(a_pbx);
        }

        /// <summary>
        /// Deletes a PBX's log files: the active ones (the newest of each log) and/or the recent ones (all others).
        /// </summary>
        public void DeletePBXLog(ATGuid a_pbx, bool a_deleteActive, bool a_deleteRecent)
        {
            // Flushes first so that queued lines are in the files before they are selected.
            PbxSystems.Instance.Flush(a_pbx);
            // All files of every day, newest first.
            List<Tuple<string, string, DateTime, DateTime>> l_files = SelectLogFiles(a_pbx, null, false, true);
            // "Active" means the newest file of each log name across all days; every other file is
            // "recent".
            HashSet<string> l_active = new HashSet<string>(l_files.GroupBy(f => f.Item1).Select(g => g.First().Item2));
            foreach (Tuple<string, string, DateTime, DateTime> l_file in l_files)
            {
                // Chooses the flag by category: a_deleteActive for active files, a_deleteRecent
                // for the rest.
                if (l_active.Contains(l_file.Item2) ? a_deleteActive : a_deleteRecent)
                {
                    File.Delete(l_file.Item2);
                }
            }
        }

        /// <summary>
        /// Zips the PBX's log files chosen as FindPBXLog does (not all), with an export of the PBX's configuration and
        /// of its dial params when asked, into the temp folder; returns the zip's path, null when there is nothing.
        /// </summary>
        public string DownloadPBXLog(ATGuid a_pbx, DateTime? a_date, bool a_wholeDay, bool a_addConfig, bool a_addDialparams)
        {
            // Flushes first so that the zip includes queued lines.
            PbxSystems.Instance.Flush(a_pbx);
            ATTPBXObjectSerial l_pbx = QueryPBX(a_pbx);
            List<Tuple<string, string, DateTime, DateTime>> l_files = SelectLogFiles(a_pbx, a_date, a_wholeDay, false);
            // Nothing to zip: there are no files and no export is possible. A found PBX with
            // a_addConfig still gets a zip holding only the config.
            if (l_files.Count == 0 && (l_pbx == null || !a_addConfig && !a_addDialparams))
            {
                return null;
            }
            // Prefix, PBX Guid, time stamp and the first 8 characters of a new Guid, so two
            // downloads within the same second get different names.
            string l_path = Path.Combine(Path.GetTempPath(), PBXLogDownloadPrefix + a_pbx + "_" + DateTime.Now.ToString(c_timeFormat, CultureInfo.InvariantCulture) + "_" + ATGuid.NewGuid().ToString().Substring(0, 8) + ".zip");
            using (ZipArchive l_zip = ZipFile.Open(l_path, ZipArchiveMode.Create))
            {
                foreach (Tuple<string, string, DateTime, DateTime> l_file in l_files)
                {
                    // Opened with read/write and delete sharing, so files that are still being
                    // written can be read.
                    using (Stream l_in = new FileStream(l_file.Item2, FileMode.Open, FileAccess.Read, FileShare.ReadWrite | FileShare.Delete))
                    using (Stream l_out = l_zip.CreateEntry(Path.GetFileName(l_file.Item2)).Open())
                    {
                        // Entries are named by file name only, so the zip is flat.
                        l_in.CopyTo(l_out);
                    }
                }
                if (l_pbx != null && a_addConfig)
                {
                    AddText(l_zip, "PBXConfig.txt", ExportConfig(l_pbx));
                }
                if (l_pbx != null && a_addDialparams)
                {
                    AddText(l_zip, "DialParams.txt", ExportDialParams(l_pbx));
                }
            }
            // The caller gets the zip in the temp folder; this method never deletes it.
            return l_path;
        }

        private static void AddText(ZipArchive a_zip, string a_name, string a_text)
        {
            // UTF-8 without a byte order mark. Disposing the writer also closes the entry's
            // stream.
            using (StreamWriter l_writer = new StreamWriter(a_zip.CreateEntry(a_name).Open(), new UTF8Encoding(false)))
            {
                l_writer.Write(a_text);
            }
        }

        private static void AppendVarConfig(StringBuilder a_text, ATStringDictionary a_varConfig, string a_indent)
        {
            // A null config writes nothing.
            if (a_varConfig == null)
            {
                return;
            }
            foreach (string l_key in a_varConfig.Keys.Cast<string>().OrderBy(k => k))
            {
                // A key containing "pwd" or "password", in any case, has its value written as
                // "***".
                bool l_secret = l_key.IndexOf("pwd", StringComparison.OrdinalIgnoreCase) >= 0 || l_key.IndexOf("password", StringComparison.OrdinalIgnoreCase) >= 0;
                a_text.AppendLine(a_indent + l_key + " = " + (l_secret ? "***" : a_varConfig[l_key]));
            }
        }

        /// <summary>
        /// Writes the PBX's fields and its sections: settings, line settings, number ranges and
        /// lines.
        /// </summary>
        private static string ExportConfig(ATTPBXObjectSerial a_pbx)
        {
            StringBuilder l_text = new StringBuilder();
            l_text.AppendLine("PBX " + a_pbx.Guid);
            l_text.AppendLine("Name = " + a_pbx.Name);
            l_text.AppendLine("Description = " + a_pbx.Description);
            l_text.AppendLine("Type = " + a_pbx.PBXType);
            l_text.AppendLine("Host = " + a_pbx.HostIPAddress + ":" + a_pbx.Port);
            l_text.AppendLine("Enabled = " + a_pbx.Enabled);
            l_text.AppendLine("LogMode = " + a_pbx.LogMode);
            l_text.AppendLine("DialParam = " + a_pbx.DialParamGuid);
            // The "s" format gives a sortable date and time.
            l_text.AppendLine("Modified = " + a_pbx.ModifyTimeStamp.ToString("s"));
            l_text.AppendLine("[Settings]");
            AppendVarConfig(l_text, a_pbx.VarConfig, "  ");
            l_text.AppendLine("[Line settings]");
            foreach (ATTVarConfigObjectSerial l_setting in a_pbx.PBXLineVarConfig)
            {
                l_text.AppendLine("  " + l_setting.Name + " (" + l_setting.Guid + ")");
                AppendVarConfig(l_text, l_setting.VarConfig, "    ");
            }
            l_text.AppendLine("[Number ranges]");
            foreach (ATTPBXLineCreateInfo l_range in a_pbx.PBXLineCreateInfo)
            {
                l_text.AppendLine("  " + l_range.FirstNumber + " - " + l_range.LastNumber + ", dial param " + l_range.DialParamGuid + ", line setting " + l_range.PBXLineVarConfigGuid);
            }
            l_text.AppendLine("[Lines]");
            // Lines are listed by name.
            foreach (ATTPBXLineObjectSerial l_line in QueryLinesOfPBX(a_pbx.Guid).OrderBy(l => l.Name))
            {
                l_text.AppendLine("  " + l_line.Name + ", number " + l_line.LineAddressDID + ", dial param " + l_line.DialParamGuid + ", line setting " + l_line.PBXLineVarConfigGuid + (l_line.Enabled ? string.Empty : ", deactivated"));
            }
            return l_text.ToString();
        }

        private static string ExportDialParams(ATTPBXObjectSerial a_pbx)
        {
            // The HashSet collects the dial params of the PBX, its ranges and its lines, so each
            // one is exported only once.
            HashSet<ATGuid> l_guids = new HashSet<ATGuid> { a_pbx.DialParamGuid };
            l_guids.UnionWith(a_pbx.PBXLineCreateInfo.Cast<ATTPBXLineCreateInfo>().Select(r => r.DialParamGuid));
            l_guids.UnionWith(QueryLinesOfPBX(a_pbx.Guid).Select(l => l.DialParamGuid));
            StringBuilder l_text = new StringBuilder();
            // Empty Guids are skipped rather than queried.
            foreach (ATGuid l_guid in l_guids.Where(g => !g.IsEmptyGuid))
            {
                foreach (ATTDialParamObjectSerial l_dp in Store.DialParamManager.Query(ATTDialParamQueryParam.Guid, l_guid.ToString()).Cast<ATTDialParamObjectSerial>())
                {
                    l_text.AppendLine("Dial param " + l_dp.Guid);
                    l_text.AppendLine("Name = " + l_dp.Name);
                    l_text.AppendLine("CountryCode = " + l_dp.CountryCode);
                    l_text.AppendLine("AreaCode = " + l_dp.AreaCode);
                    l_text.AppendLine("HomeNumber = " + l_dp.HomeNumber);
                    l_text.AppendLine("TrkAccessCode = " + l_dp.TrkAccessCode);
                    l_text.AppendLine("TrkAccessCodePrivate = " + l_dp.TrkAccessCodePrivate);
                    l_text.AppendLine("InternalCnoLength = " + l_dp.InternalCnoLength);
                    l_text.AppendLine("StripTrkAccessCodeInc = " + l_dp.StripTrkAccessCodeInc);
                    l_text.AppendLine("StripTrkAccessCodeOut = " + l_dp.StripTrkAccessCodeOut);
                    AppendVarConfig(l_text, l_dp.VarConfig, "  ");
                    l_text.AppendLine();
                }
            }
            // An empty result is replaced by a note, so the zip entry is never empty.
            return l_text.Length == 0 ? "No dial params assigned." + Environment.NewLine : l_text.ToString();
        }
        #endregion

        /// <summary>
        /// Ends the watch.
        /// </summary>
        public void Dispose()
        {
            // Clears the watch and the cached states.
            ClearObjectWatch();
        }
    }
}
