using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;

using CALBEREL.Atlas.User;

namespace CALBEREL.Atlas.Telephony.Config
{
    /// <summary>
    /// Virtual lines of users in the process-wide store.
    /// </summary>
    public class ATTVirtualLineManager : IATTVirtualLineManager
    {
        private readonly ATTConfigStore m_store;

        internal ATTVirtualLineManager(ATTConfigStore a_store)
        {
            m_store = a_store;
        }

        /// <summary>
        /// Copies of the selected lines: Guid gives the one line, eqContainerGuid/QueryByLineNo
        /// the lines of the owner with that Guid by ChildIndex; an empty argument gives all.
        /// </summary>
        public ArrayList Query(ATTVirtualLineQueryParam a_param, string a_value)
        {
            string l_value = (a_value ?? string.Empty).Trim();
            lock (m_store.m_sync)
            {
                IEnumerable<ATTVirtualLineObjectSerial> l_lines = m_store.m_virtualLines.Values;
                if (l_value.Length > 0)
                {
                    if (!ATGuid.IsValidGuid(l_value))
                    {
                        return new ArrayList();
                    }
                    ATGuid l_guid = new ATGuid(l_value);
                    l_lines = a_param == ATTVirtualLineQueryParam.Guid
                        ? l_lines.Where(v => v.Guid.Equals(l_guid))
                        : l_lines.Where(v => v.ParentGuid.Equals(l_guid));
                }
                return new ArrayList(l_lines.OrderBy(v => v.ParentGuid.ToString()).ThenBy(v => v.ChildIndex).Select(v => v.Clone()).ToArray());
            }
        }

        /// <summary>
        /// A new, private line with an empty Guid (created by MultiUpdate).
        /// </summary>
        public ATTVirtualLineObjectSerial GetNew()
        {
            return new ATTVirtualLineObjectSerial(ATGuid.Empty, DateTime.Now);
        }

        /// <summary>
        /// Removes the given lines first, then creates (empty Guid) or updates the given ones; a
        /// position is checked against the owner's lines as they are after the whole batch.
        /// Never throws: each item gives the stored line copy, the removed Guid or its Exception.
        /// </summary>
        public ArrayList MultiUpdate(ArrayList a_updates, ATGuidCollection a_removals)
        {
            ArrayList l_results = new ArrayList();
            if (a_removals != null)
            {
                foreach (ATGuid l_guid in a_removals)
                {
                    lock (m_store.m_sync)
                    {
                        l_results.Add(m_store.m_virtualLines.Remove(l_guid) ? l_guid : new ATTConfigException("The virtual line " + l_guid + " does not exist."));
                    }
                }
            }
            if (a_updates != null)
            {
                List<ATTVirtualLineObjectSerial> l_batch = a_updates.OfType<ATTVirtualLineObjectSerial>().ToList();
                foreach (object l_item in a_updates)
                {
                    try
                    {
                        l_results.Add(Store(l_item as ATTVirtualLineObjectSerial, l_batch));
                    }
                    catch (Exception l_ex)
                    {
                        l_results.Add(l_ex);
                    }
                }
            }
            return l_results;
        }

        private ATTVirtualLineObjectSerial Store(ATTVirtualLineObjectSerial a_line, List<ATTVirtualLineObjectSerial> a_batch)
        {
            if (a_line == null)
            {
                throw new ATTConfigException("The item is not a virtual line.");
            }
            ATTVirtualLineObjectSerial l_stored = (ATTVirtualLineObjectSerial)a_line.Clone();
            lock (m_store.m_sync)
            {
                if (!l_stored.Guid.IsEmptyGuid && !m_store.m_virtualLines.ContainsKey(l_stored.Guid))
                {
                    throw new ATTConfigException("The virtual line " + l_stored.Guid + " does not exist.");
                }
                if (l_stored.ParentGuid.IsEmptyGuid)
                {
                    throw new ATTConfigException("The virtual line " + l_stored.Name + " has no owner.");
                }
                if (l_stored.ChildIndex < 0)
                {
                    throw new ATTConfigException("The position of the virtual line " + l_stored.Name + " must not be negative.");
                }
                IEnumerable<ATTVirtualLineObjectSerial> l_after = m_store.m_virtualLines.Values.Where(v => !a_batch.Any(b => b.Guid.Equals(v.Guid))).Concat(a_batch.Where(b => b != a_line));
                if (l_after.Any(v => v.ParentGuid.Equals(l_stored.ParentGuid) && v.ChildIndex == l_stored.ChildIndex))
                {
                    throw new ATTConfigException("The owner already has a virtual line at position " + l_stored.ChildIndex + ".");
                }
                if (!l_stored.PrimaryLine.IsEmptyGuid && !m_store.m_lines.ContainsKey(l_stored.PrimaryLine))
                {
                    throw new ATTConfigException("The line " + l_stored.PrimaryLine + " of the virtual line " + l_stored.Name + " does not exist.");
                }
                if (l_stored.Guid.IsEmptyGuid)
                {
                    l_stored.Guid = ATGuid.NewGuid();
                }
                l_stored.Name = (l_stored.Name ?? string.Empty).Trim();
                l_stored.ModifyTimeStamp = DateTime.Now;
                m_store.m_virtualLines[l_stored.Guid] = l_stored;
                return (ATTVirtualLineObjectSerial)l_stored.Clone();
            }
        }

        /// <summary>
        /// Makes the user the line's owner and checks that its PBX line exists.
        /// </summary>
        public void SyncPrimaryLine(ref ATTVirtualLineObjectSerial a_line, ATUserSerial a_user)
        {
            if (a_user != null && !a_user.ObjectGuid.IsEmptyGuid)
            {
                a_line.ParentGuid = a_user.ObjectGuid;
            }
            lock (m_store.m_sync)
            {
                if (!a_line.PrimaryLine.IsEmptyGuid && !m_store.m_lines.ContainsKey(a_line.PrimaryLine))
                {
                    throw new ATTConfigException("The line " + a_line.PrimaryLine + " does not exist.");
                }
            }
        }

        /// <summary>
        /// Names the line without a user: the PBX line's name, else "Line n".
        /// </summary>
        public void FormatName(ref ATTVirtualLineObjectSerial a_line)
        {
            FormatName(ref a_line, null);
        }

        /// <summary>
        /// Names the line from the main-line template (ChildIndex 0) or the line template.
        /// Placeholders: &lt;FirstName&gt;, &lt;LastName&gt;, &lt;AccountName&gt;, &lt;Index&gt;,
        /// &lt;LineNumber&gt;, &lt;LineName&gt;. When nothing is left, the PBX line's name or
        /// "Line n" is used.
        /// </summary>
        public void FormatName(ref ATTVirtualLineObjectSerial a_line, ATUserSerial a_user)
        {
            string l_template;
            string l_lineNumber = string.Empty;
            string l_lineName = string.Empty;
            lock (m_store.m_sync)
            {
                l_template = a_line.ChildIndex == 0 ? m_store.m_userMasterLineFormatTemplate : m_store.m_userLineFormatTemplate;
                ATTPBXLineObjectSerial l_pbxLine;
                if (m_store.m_lines.TryGetValue(a_line.PrimaryLine, out l_pbxLine))
                {
                    l_lineName = l_pbxLine.Name;
                    l_lineNumber = m_store.GetLineAddress(l_pbxLine.DialParamGuid, l_pbxLine.PBXGuid, l_pbxLine.LineAddressDID);
                }
            }
            string l_name = l_template
                .Replace("<FirstName>", a_user == null ? string.Empty : (a_user.FirstName ?? string.Empty).Trim())
                .Replace("<LastName>", a_user == null ? string.Empty : (a_user.LastName ?? string.Empty).Trim())
                .Replace("<AccountName>", a_user == null ? string.Empty : (a_user.AccountName ?? string.Empty).Trim())
                .Replace("<Index>", (a_line.ChildIndex + 1).ToString())
                .Replace("<LineNumber>", l_lineNumber)
                .Replace("<LineName>", l_lineName);
            l_name = Regex.Replace(l_name, @"\(\s*\)", string.Empty);
            l_name = Regex.Replace(l_name, @"\s+", " ").Trim(' ', ',', '-');
            if (a_user == null || l_name.Length == 0)
            {
                l_name = l_lineName.Length > 0 ? l_lineName : "Line " + (a_line.ChildIndex + 1);
            }
            a_line.Name = l_name;
        }

        /// <summary>
        /// Prepares (does not store) the user's any-device line for the gateway: the user's
        /// existing any-device line, else a new one at the next free position, named from the
        /// templates. The options are not kept: the line has no field for them.
        /// </summary>
        public void CreateFmcLine(ATGuid a_gatewayGuid, ATUserSerial a_user, ref ATTVirtualLineObjectSerial a_line, bool a_optionsStandalone, bool a_sipPreviewEnabled)
        {
            CheckGateway(a_gatewayGuid);
            CheckUser(a_user);
            ATTVirtualLineObjectSerial l_line;
            lock (m_store.m_sync)
            {
                List<ATTVirtualLineObjectSerial> l_userLines = m_store.m_virtualLines.Values.Where(v => v.ParentGuid.Equals(a_user.ObjectGuid)).ToList();
                ATTVirtualLineObjectSerial l_existing = l_userLines.FirstOrDefault(IsFmcLine);
                if (l_existing != null)
                {
                    l_line = (ATTVirtualLineObjectSerial)l_existing.Clone();
                }
                else
                {
                    l_line = GetNew();
                    l_line.ParentGuid = a_user.ObjectGuid;
                    l_line.ChildIndex = l_userLines.Count == 0 ? 0 : l_userLines.Max(v => v.ChildIndex) + 1;
                }
            }
            l_line.VirtualLineType = enumVirtualLineType.AnyDevice;
            l_line.OwnerOpenMode = ATTVirtualLineOwnerOpenMode.Fix;
            l_line.AddFlags(ATTVirtualLineFlags.AnyDeviceLine);
            FormatName(ref l_line, a_user);
            a_line = l_line;
        }

        /// <summary>
        /// Removes the user's any-device lines; nothing happens when there are none.
        /// </summary>
        public void DeleteFmcLine(ATUserSerial a_user)
        {
            CheckUser(a_user);
            lock (m_store.m_sync)
            {
                foreach (ATTVirtualLineObjectSerial l_line in m_store.m_virtualLines.Values.Where(v => v.ParentGuid.Equals(a_user.ObjectGuid) && IsFmcLine(v)).ToList())
                {
                    m_store.m_virtualLines.Remove(l_line.Guid);
                }
            }
        }

        /// <summary>
        /// Dry run of CreateFmcLine: true when the user's any-device line is already in place (FMC
        /// is ready), false when activating would create it.
        /// </summary>
        public bool TryCreateFmcLine(ATGuid a_gatewayGuid, ATUserSerial a_user)
        {
            CheckGateway(a_gatewayGuid);
            CheckUser(a_user);
            lock (m_store.m_sync)
            {
                return m_store.m_virtualLines.Values.Any(v => v.ParentGuid.Equals(a_user.ObjectGuid) && IsFmcLine(v));
            }
        }

        private static bool IsFmcLine(ATTVirtualLineObjectSerial a_line)
        {
            return a_line.VirtualLineType == enumVirtualLineType.AnyDevice && a_line.HasFlags(ATTVirtualLineFlags.AnyDeviceLine);
        }

        private void CheckGateway(ATGuid a_gatewayGuid)
        {
            lock (m_store.m_sync)
            {
                ATTPBXObjectSerial l_pbx;
                if (!m_store.m_pbxs.TryGetValue(a_gatewayGuid, out l_pbx) || (l_pbx.PBXType != ATTPBXType.FreeSwitchGateway && l_pbx.PBXType != ATTPBXType.FreeSwitchInternal))
                {
                    throw new ATTConfigException("The softswitch gateway " + a_gatewayGuid + " does not exist.");
                }
            }
        }

        private static void CheckUser(ATUserSerial a_user)
        {
            if (a_user == null || a_user.ObjectGuid.IsEmptyGuid)
            {
                throw new ATTConfigException("The user is unknown.");
            }
        }
    }
}
