using System;
using System.Collections;
using System.Linq;

using CALBEREL.Atlas.Telephony.Config.Queue;

namespace CALBEREL.Atlas.Telephony.Config
{
    /// <summary>
    /// PBX lines in the process-wide store.
    /// </summary>
    public class ATTPBXLineManager : IATTPBXLineManager
    {
        private readonly ATTConfigStore m_store;

        internal ATTPBXLineManager(ATTConfigStore a_store)
        {
            m_store = a_store;
        }

        /// <summary>
        /// Copies of the selected lines, sorted by name: all for an empty (or null) argument, the
        /// one line for a Guid.
        /// </summary>
        public ArrayList Query(ATTPBXLineQueryParam a_param, string a_value)
        {
            return m_store.QueryObjects(m_store.m_lines, a_value);
        }

        /// <summary>
        /// A new line: empty Guid (unsaved), enabled, on the first PBX by name.
        /// </summary>
        public ATTPBXLineObjectSerial GetNew()
        {
            ATTPBXLineObjectSerial l_line = new ATTPBXLineObjectSerial(ATGuid.Empty, DateTime.Now);
            lock (m_store.m_sync)
            {
                ATTPBXObjectSerial l_pbx = m_store.m_pbxs.Values.OrderBy(p => p.Name, StringComparer.CurrentCultureIgnoreCase).FirstOrDefault();
                if (l_pbx != null)
                {
                    l_line.PBXGuid = l_pbx.Guid;
                }
            }
            return l_line;
        }

        /// <summary>
        /// Validates and stores a new line under a new Guid (or its own unused one).
        /// </summary>
        public void Create(ref ATTPBXLineObjectSerial a_line)
        {
            m_store.CreateObject(ref a_line, m_store.m_lines, ATTConfigObject.PBXLine, "line", Validate);
        }

        /// <summary>
        /// Validates and stores the changes of an existing line.
        /// </summary>
        public void Modify(ref ATTPBXLineObjectSerial a_line)
        {
            m_store.ModifyObject(ref a_line, m_store.m_lines, ATTConfigObject.PBXLine, "line", Validate, a_beforeFire: PublishIfConferencingLine);
        }

        /// <summary>
        /// Deletes a line.
        /// </summary>
        public void Delete(ATGuid a_guid)
        {
            m_store.DeleteObject(a_guid, m_store.m_lines, ATTConfigObject.PBXLine, "line", PublishIfConferencingLine);
        }

        /// <summary>
        /// Republishes the conferencing line after it changed; runs outside the store lock, before
        /// the change event.
        /// </summary>
        private void PublishIfConferencingLine(ATGuid a_guid)
        {
            if (m_store.IsConferencingLine(a_guid))
            {
                m_store.PublishConferencingLine();
            }
        }

        /// <summary>
        /// A line needs a name (the DID is taken when empty), an existing PBX, an existing dial
        /// param and line setting of that PBX when given, and a DID not used on the same PBX.
        /// </summary>
        private void Validate(ATTPBXLineObjectSerial a_line)
        {
            a_line.LineAddressDID = (a_line.LineAddressDID ?? string.Empty).Trim();
            if (string.IsNullOrWhiteSpace(a_line.Name))
            {
                a_line.Name = a_line.LineAddressDID;
            }
            if (string.IsNullOrWhiteSpace(a_line.Name))
            {
                throw new ATTConfigException("The line name must not be empty.");
            }
            a_line.Name = a_line.Name.Trim();
            ATTPBXObjectSerial l_pbx;
            if (!m_store.m_pbxs.TryGetValue(a_line.PBXGuid, out l_pbx))
            {
                throw new ATTConfigException("The line needs an existing PBX.");
            }
            if (!a_line.DialParamGuid.IsEmptyGuid && !m_store.m_dialParams.ContainsKey(a_line.DialParamGuid))
            {
                throw new ATTConfigException("The dial param " + a_line.DialParamGuid + " does not exist.");
            }
            if (!a_line.PBXLineVarConfigGuid.IsEmptyGuid && !l_pbx.PBXLineVarConfig.Cast<ATTVarConfigObjectSerial>().Any(s => s.Guid.Equals(a_line.PBXLineVarConfigGuid)))
            {
                throw new ATTConfigException("The PBX " + l_pbx.Name + " has no line setting " + a_line.PBXLineVarConfigGuid + ".");
            }
            if (a_line.LineAddressDID.Length > 0 && m_store.m_lines.Values.Any(l => !l.Guid.Equals(a_line.Guid) && l.PBXGuid.Equals(a_line.PBXGuid) && l.LineAddressDID == a_line.LineAddressDID))
            {
                throw new ATTConfigException("The PBX " + l_pbx.Name + " already has a line with the number " + a_line.LineAddressDID + ".");
            }
        }

        /// <summary>
        /// Type of the line's PBX; Unknown when the line or its PBX does not exist.
        /// </summary>
        public ATTPBXType GetPBXType(ATGuid a_lineGuid)
        {
            lock (m_store.m_sync)
            {
                ATTPBXLineObjectSerial l_line;
                ATTPBXObjectSerial l_pbx;
                if (m_store.m_lines.TryGetValue(a_lineGuid, out l_line) && m_store.m_pbxs.TryGetValue(l_line.PBXGuid, out l_pbx))
                {
                    return l_pbx.PBXType;
                }
                return ATTPBXType.Unknown;
            }
        }

        /// <summary>
        /// Known settings of a line; the conferencing line also has its conference settings.
        /// </summary>
        public ArrayList GetVarConfigInfo(ATTPBXLineObjectSerial a_line)
        {
            ArrayList l_info = new ArrayList
            {
                new ATTVarConfigInfo("ConsoleIdentification", "Identification of the line at an operator console", string.Empty, "Free text shown with the line"),
            };
            if (m_store.IsConferencingLine(a_line.Guid))
            {
                l_info.Add(new ATTVarConfigInfo("ConferenceAutoAuthEnabled", "Internal participants join without PIN", "0", "1 = on, 0 = off"));
                l_info.Add(new ATTVarConfigInfo("ConferenceModeratorTimeout", "Closing of a conference after the moderator left", "-1", "-1 = never, 0 = at once, n = after n seconds"));
                l_info.Add(new ATTVarConfigInfo("ConferenceComfortNoise", "Comfort noise in conferences", "1", "1 = on, 0 = off"));
                l_info.Add(new ATTVarConfigInfo("ConferencePinLength", "Number of digits of a conference PIN", "4", "Number of digits"));
            }
            return l_info;
        }
    }
}
