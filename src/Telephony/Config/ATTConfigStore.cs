using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

using CALBEREL.Atlas.Config;
using CALBEREL.Atlas.Directory;
using CALBEREL.Atlas.Telephony.Config.Queue;

namespace CALBEREL.Atlas.Telephony.Config
{
    /// <summary>
    /// The process-wide, in-memory telephony configuration shared by every ATTConfigManager: PBXs,
    /// lines, dial params, virtual lines and general settings. It starts with the internal
    /// softswitch PBX and its conferencing line.
    /// </summary>
    public sealed class ATTConfigStore
    {
        /// <summary>Parent of fixnet PBXs in listings.</summary>
        public static readonly ATGuid PBXContainerGuid = new ATGuid("00000000-0000-0000-0000-000000000711");
        /// <summary>Parent of lines in listings.</summary>
        public static readonly ATGuid LineContainerGuid = new ATGuid("00000000-0000-0000-0000-000000000713");
        /// <summary>Parent of dial params in listings.</summary>
        public static readonly ATGuid DialParamContainerGuid = new ATGuid("00000000-0000-0000-0000-000000000714");
        /// <summary>Guid of the CTI log container.</summary>
        public static readonly ATGuid TelephonyLogContainerGuid = new ATGuid("00000000-0000-0000-0000-000000000716");

        private static readonly ATTConfigStore s_instance = new ATTConfigStore();

        internal readonly object m_sync = new object();
        internal readonly Dictionary<ATGuid, ATTPBXObjectSerial> m_pbxs = new Dictionary<ATGuid, ATTPBXObjectSerial>();
        internal readonly Dictionary<ATGuid, ATTPBXLineObjectSerial> m_lines = new Dictionary<ATGuid, ATTPBXLineObjectSerial>();
        internal readonly Dictionary<ATGuid, ATTDialParamObjectSerial> m_dialParams = new Dictionary<ATGuid, ATTDialParamObjectSerial>();
        internal readonly Dictionary<ATGuid, ATTVirtualLineObjectSerial> m_virtualLines = new Dictionary<ATGuid, ATTVirtualLineObjectSerial>();
        private readonly List<ATTConfigManager> m_listeners = new List<ATTConfigManager>();

        internal string m_pbxLogFolder = string.Empty;
        internal int m_pbxLogAutoDeleteAfterDays = 7;
        internal string m_userLineFormatTemplate;
        internal string m_userMasterLineFormatTemplate;

        private ATTConfigStore()
        {
            SeedSettings();
            SeedSystemObjects();
        }

        /// <summary>The process-wide store.</summary>
        public static ATTConfigStore Instance
        {
            get { return s_instance; }
        }

        /// <summary>
        /// Empties the store and recreates the system objects and default settings, as at start.
        /// Listeners stay registered and get a Remove event for each object removed.
        /// </summary>
        public void Reset()
        {
            List<ATTConfigObjectSerial> l_removedPbxs;
            List<ATTConfigObjectSerial> l_removedLines;
            List<ATTConfigObjectSerial> l_removedDialParams;
            lock (m_sync)
            {
                l_removedPbxs = m_pbxs.Values.Cast<ATTConfigObjectSerial>().ToList();
                l_removedLines = m_lines.Values.Cast<ATTConfigObjectSerial>().ToList();
                l_removedDialParams = m_dialParams.Values.Cast<ATTConfigObjectSerial>().ToList();
                m_pbxs.Clear();
                m_lines.Clear();
                m_dialParams.Clear();
                m_virtualLines.Clear();
                SeedSettings();
            }
            l_removedLines.ForEach(o => Fire(ATTConfigObject.PBXLine, o.Guid, ATTConfigChangeReason.Remove, o));
            l_removedPbxs.ForEach(o => Fire(ATTConfigObject.PBX, o.Guid, ATTConfigChangeReason.Remove, o));
            l_removedDialParams.ForEach(o => Fire(ATTConfigObject.DialParam, o.Guid, ATTConfigChangeReason.Remove, o));
            SeedSystemObjects();
        }

        /// <summary>
        /// The CTI log container (a directory object with a fixed Guid).
        /// </summary>
        internal ATDirectoryObject TelephonyLogContainer
        {
            get { return new ATDirectoryObject("calberelAtlasContainer", TelephonyLogContainerGuid, ATGuid.Empty, "CTI logs", string.Empty); }
        }

        private void SeedSettings()
        {
            m_pbxLogFolder = string.Empty;
            m_pbxLogAutoDeleteAfterDays = 7;
            m_userMasterLineFormatTemplate = ATTGeneralSettingsManager.DefaultMasterLineTemplate;
            m_userLineFormatTemplate = ATTGeneralSettingsManager.DefaultLineTemplate;
        }

        /// <summary>
        /// Creates the internal softswitch PBX and its conferencing line and publishes them in
        /// Config.Base.Telephony.
        /// </summary>
        private void SeedSystemObjects()
        {
            ATTPBXManager l_pbxManager = new ATTPBXManager(this);
            ATTPBXObjectSerial l_pbx = l_pbxManager.GetNew();
            l_pbx.Name = "Softswitch";
            l_pbx.Description = "Internal softswitch";
            l_pbx.PBXType = ATTPBXType.FreeSwitch;
            l_pbx.HostIPAddress = "localhost";
            l_pbx.Port = 8021;
            l_pbx.VarConfig["XccOs"] = "win";
            l_pbx.VarConfig["XccStartService"] = "true";
            l_pbx.VarConfig["XccEventSocketACLs"] = "127.0.0.1/32";
            l_pbxManager.Create(ref l_pbx);
            CALBEREL.Atlas.Config.Base.Telephony.FreeSwitchGuid = l_pbx.Guid;

            ATTPBXLineManager l_lineManager = new ATTPBXLineManager(this);
            ATTPBXLineObjectSerial l_line = l_lineManager.GetNew();
            l_line.Name = "Conferencing";
            l_line.LineAddressDID = "conference";
            l_line.PBXGuid = l_pbx.Guid;
            l_line.PBXLineVarConfigGuid = ((ATTVarConfigObjectSerial)l_pbx.PBXLineVarConfig[0]).Guid;
            l_line.VarConfig["ConferenceAutoAuthEnabled"] = "0";
            l_line.VarConfig["ConferenceModeratorTimeout"] = "-1";
            l_line.VarConfig["ConferenceComfortNoise"] = "1";
            l_line.VarConfig["ConferencePinLength"] = "4";
            l_lineManager.Create(ref l_line);
            m_conferencingLineGuid = l_line.Guid;
            PublishConferencingLine();
        }

        private ATGuid m_conferencingLineGuid = ATGuid.Empty;

        /// <summary>
        /// Sets Config.Base.Telephony.ConferencingLine to the stored conferencing line (its readers
        /// get copies), or null once it is deleted.
        /// </summary>
        internal void PublishConferencingLine()
        {
            ATTPBXLineObjectSerial l_line;
            lock (m_sync)
            {
                m_lines.TryGetValue(m_conferencingLineGuid, out l_line);
            }
            CALBEREL.Atlas.Config.Base.Telephony.ConferencingLine = l_line;
        }

        /// <summary>True for the conferencing line's Guid.</summary>
        internal bool IsConferencingLine(ATGuid a_guid)
        {
            return !m_conferencingLineGuid.IsEmptyGuid && m_conferencingLineGuid.Equals(a_guid);
        }

        /// <summary>
        /// Adds a manager that wants change events.
        /// </summary>
        internal void AddListener(ATTConfigManager a_manager)
        {
            lock (m_listeners)
            {
                if (!m_listeners.Contains(a_manager))
                {
                    m_listeners.Add(a_manager);
                }
            }
        }

        /// <summary>
        /// Sends a change event to every registered manager. Called outside the store lock.
        /// </summary>
        internal void Fire(ATTConfigObject a_objectType, ATGuid a_guid, ATTConfigChangeReason a_reason, ATTConfigObjectSerial a_deletedObject)
        {
            ATTConfigManager[] l_listeners;
            lock (m_listeners)
            {
                l_listeners = m_listeners.ToArray();
            }
            foreach (ATTConfigManager l_listener in l_listeners)
            {
                try
                {
                    l_listener.RaiseConfigChange(a_objectType, a_guid, a_reason, a_reason == ATTConfigChangeReason.Unknown ? ATTConfigObjectChange.Properties : ATTConfigObjectChange.None, a_deletedObject);
                }
                catch (Exception l_ex)
                {
                    LogConfig.Generic.LOG_ERROR("ATTConfigStore.Fire", l_ex);
                }
            }
        }

        /// <summary>
        /// Copies of the objects of a_objects, sorted by name: all for an empty (or null) a_value,
        /// the one object for a Guid, none for anything else.
        /// </summary>
        internal ArrayList QueryObjects<T>(Dictionary<ATGuid, T> a_objects, string a_value) where T : ATTConfigObjectSerial
        {
            string l_value = (a_value ?? string.Empty).Trim();
            lock (m_sync)
            {
                IEnumerable<T> l_objects = a_objects.Values;
                if (l_value.Length > 0)
                {
                    if (!ATGuid.IsValidGuid(l_value))
                    {
                        return new ArrayList();
                    }
                    ATGuid l_guid = new ATGuid(l_value);
                    l_objects = l_objects.Where(o => o.Guid.Equals(l_guid));
                }
                return SortedCopies(l_objects);
            }
        }

        /// <summary>
        /// Copies of the objects, sorted by name; the caller holds the store lock.
        /// </summary>
        internal static ArrayList SortedCopies<T>(IEnumerable<T> a_objects) where T : ATTConfigObjectSerial
        {
            return new ArrayList(a_objects.OrderBy(o => o.Name, StringComparer.CurrentCultureIgnoreCase).Select(o => o.Clone()).ToArray());
        }

        /// <summary>
        /// Guid of each object of a_objects to the value a_select takes from it.
        /// </summary>
        internal Hashtable MapObjects<T>(Dictionary<ATGuid, T> a_objects, Func<T, object> a_select) where T : ATTConfigObjectSerial
        {
            Hashtable l_map = new Hashtable();
            lock (m_sync)
            {
                foreach (T l_object in a_objects.Values)
                {
                    l_map.Add(l_object.Guid, a_select(l_object));
                }
            }
            return l_map;
        }

        /// <summary>
        /// Validates a copy of a new object, gives it a new Guid (unless it brings its own unused
        /// one), stamps it, runs a_prepare (when given) and stores it in a_objects; a_object gets a
        /// copy of what was stored. Fires New after the lock is released. a_noun names the kind in
        /// messages ("A line with the Guid ... already exists.").
        /// </summary>
        internal void CreateObject<T>(ref T a_object, Dictionary<ATGuid, T> a_objects, ATTConfigObject a_kind, string a_noun, Action<T> a_validate, Action<T> a_prepare = null) where T : ATTConfigObjectSerial
        {
            T l_stored = (T)a_object.Clone();
            lock (m_sync)
            {
                if (!l_stored.Guid.IsEmptyGuid && a_objects.ContainsKey(l_stored.Guid))
                {
                    throw new ATTConfigException("A " + a_noun + " with the Guid " + l_stored.Guid + " already exists.");
                }
                a_validate(l_stored);
                if (l_stored.Guid.IsEmptyGuid)
                {
                    l_stored.Guid = ATGuid.NewGuid();
                }
                l_stored.ModifyTimeStamp = DateTime.Now;
                a_prepare?.Invoke(l_stored);
                a_objects.Add(l_stored.Guid, l_stored);
                a_object = (T)l_stored.Clone();
            }
            Fire(a_kind, a_object.Guid, ATTConfigChangeReason.New, null);
        }

        /// <summary>
        /// Validates a copy of an existing object, stamps it, runs a_prepare (when given) and
        /// replaces the stored one; a_object gets a copy of what was stored. After the lock is
        /// released a_beforeFire (when given) runs with the Guid, then Unknown is fired.
        /// </summary>
        internal void ModifyObject<T>(ref T a_object, Dictionary<ATGuid, T> a_objects, ATTConfigObject a_kind, string a_noun, Action<T> a_validate, Action<T> a_prepare = null, Action<ATGuid> a_beforeFire = null) where T : ATTConfigObjectSerial
        {
            T l_stored = (T)a_object.Clone();
            lock (m_sync)
            {
                if (!a_objects.ContainsKey(l_stored.Guid))
                {
                    throw new ATTConfigException("The " + a_noun + " " + l_stored.Guid + " does not exist.");
                }
                a_validate(l_stored);
                l_stored.ModifyTimeStamp = DateTime.Now;
                a_prepare?.Invoke(l_stored);
                a_objects[l_stored.Guid] = l_stored;
                a_object = (T)l_stored.Clone();
            }
            a_beforeFire?.Invoke(a_object.Guid);
            Fire(a_kind, a_object.Guid, ATTConfigChangeReason.Unknown, null);
        }

        /// <summary>
        /// Removes an existing object from a_objects. After the lock is released a_beforeFire
        /// (when given) runs with the Guid, then Remove is fired with the removed object.
        /// </summary>
        internal void DeleteObject<T>(ATGuid a_guid, Dictionary<ATGuid, T> a_objects, ATTConfigObject a_kind, string a_noun, Action<ATGuid> a_beforeFire = null) where T : ATTConfigObjectSerial
        {
            T l_deleted;
            lock (m_sync)
            {
                if (!a_objects.TryGetValue(a_guid, out l_deleted))
                {
                    throw new ATTConfigException("The " + a_noun + " " + a_guid + " does not exist.");
                }
                a_objects.Remove(a_guid);
            }
            a_beforeFire?.Invoke(a_guid);
            Fire(a_kind, a_guid, ATTConfigChangeReason.Remove, l_deleted);
        }

        /// <summary>
        /// Trunk address of a dial param, empty when there is none.
        /// </summary>
        internal string GetTrunkAddress(ATGuid a_dialParamGuid)
        {
            ATTDialParamObjectSerial l_dialParam = FindDialParam(a_dialParamGuid);
            return l_dialParam == null ? string.Empty : FormatTrunkAddress(l_dialParam);
        }

        /// <summary>
        /// Trunk address of a line: its own dial param, else its PBX's.
        /// </summary>
        internal string GetLineTrunkAddress(ATGuid a_dialParamGuid, ATGuid a_pbxGuid)
        {
            ATTDialParamObjectSerial l_dialParam = FindLineDialParam(a_dialParamGuid, a_pbxGuid);
            return l_dialParam == null ? string.Empty : FormatTrunkAddress(l_dialParam);
        }

        /// <summary>
        /// Full address of a line: "+49 (89) 1234-100" for a fixnet trunk, "+49 (171) 5551234"
        /// for a mobile one, the DID alone without a dial param.
        /// </summary>
        internal string GetLineAddress(ATGuid a_dialParamGuid, ATGuid a_pbxGuid, string a_did)
        {
            ATTDialParamObjectSerial l_dialParam = FindLineDialParam(a_dialParamGuid, a_pbxGuid);
            string l_trunk = l_dialParam == null ? string.Empty : FormatTrunkAddress(l_dialParam);
            string l_did = a_did ?? string.Empty;
            if (l_trunk.Length == 0 || l_did.Length == 0)
            {
                return l_trunk + l_did;
            }
            return l_trunk + (string.IsNullOrWhiteSpace(l_dialParam.HomeNumber) ? " " : "-") + l_did;
        }

        /// <summary>
        /// Canonical trunk address of a dial param, e.g. "+49 (89) 1234".
        /// </summary>
        internal static string FormatTrunkAddress(ATTDialParamObjectSerial a_dialParam)
        {
            List<string> l_parts = new List<string>();
            if (!string.IsNullOrWhiteSpace(a_dialParam.CountryCode))
            {
                l_parts.Add("+" + a_dialParam.CountryCode.Trim());
            }
            if (!string.IsNullOrWhiteSpace(a_dialParam.AreaCode))
            {
                l_parts.Add("(" + a_dialParam.AreaCode.Trim() + ")");
            }
            if (!string.IsNullOrWhiteSpace(a_dialParam.HomeNumber))
            {
                l_parts.Add(a_dialParam.HomeNumber.Trim());
            }
            return string.Join(" ", l_parts);
        }

        private ATTDialParamObjectSerial FindDialParam(ATGuid a_dialParamGuid)
        {
            lock (m_sync)
            {
                ATTDialParamObjectSerial l_dialParam;
                return m_dialParams.TryGetValue(a_dialParamGuid, out l_dialParam) ? l_dialParam : null;
            }
        }

        private ATTDialParamObjectSerial FindLineDialParam(ATGuid a_dialParamGuid, ATGuid a_pbxGuid)
        {
            lock (m_sync)
            {
                ATTDialParamObjectSerial l_dialParam;
                if (m_dialParams.TryGetValue(a_dialParamGuid, out l_dialParam))
                {
                    return l_dialParam;
                }
                ATTPBXObjectSerial l_pbx;
                if (m_pbxs.TryGetValue(a_pbxGuid, out l_pbx) && m_dialParams.TryGetValue(l_pbx.DialParamGuid, out l_dialParam))
                {
                    return l_dialParam;
                }
                return null;
            }
        }
    }
}
