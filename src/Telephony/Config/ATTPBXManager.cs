using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Net.Sockets;
using System.Threading.Tasks;

using CALBEREL.Atlas.Config;
using CALBEREL.Atlas.Telephony.Config.Queue;

namespace CALBEREL.Atlas.Telephony.Config
{
    /// <summary>
    /// PBX connections in the process-wide store, and the catalogue of PBX types.
    /// </summary>
    public class ATTPBXManager : IATTPBXManager
    {
        /// <summary>Time a connection test waits for the PBX to accept.</summary>
        private static readonly TimeSpan s_connectTimeout = TimeSpan.FromSeconds(3);

        /// <summary>
        /// The PBX types: display name, configuration family, connection test available, and the
        /// licence feature the type needs (null when none).
        /// </summary>
        private static readonly List<Tuple<ATTPBXType, string, ATTPBXConfig, bool, ATInstallationFeatures?>> s_types = new List<Tuple<ATTPBXType, string, ATTPBXConfig, bool, ATInstallationFeatures?>>
        {
            TypeEntry(ATTPBXType.Alcatel, "Alcatel OXE", ATTPBXConfig.Alcatel, true),
            TypeEntry(ATTPBXType.Avaya, "Avaya (DMCC)", ATTPBXConfig.Avaya, true),
            TypeEntry(ATTPBXType.AVMFritzBox, "AVM FRITZ!Box", ATTPBXConfig.None, true),
            TypeEntry(ATTPBXType.BroadWorks, "BroadWorks", ATTPBXConfig.BroadWorks, false),
            TypeEntry(ATTPBXType.Cisco, "Cisco CUCM", ATTPBXConfig.Cisco, false),
            TypeEntry(ATTPBXType.TR87, "CSTA (TR/87)", ATTPBXConfig.DefaultTR87, true),
            TypeEntry(ATTPBXType.Innovaphone, "Innovaphone", ATTPBXConfig.Innovaphone, true),
            TypeEntry(ATTPBXType.IP, "IP PBX", ATTPBXConfig.None, true),
            TypeEntry(ATTPBXType.LSCAPI, "LSCAPI", ATTPBXConfig.None, false),
            TypeEntry(ATTPBXType.ObserverLAN, "Observer (LAN)", ATTPBXConfig.DefaultUserPwd, true),
            TypeEntry(ATTPBXType.OpenScape, "OpenScape", ATTPBXConfig.None, true),
            TypeEntry(ATTPBXType.OpenScapeOffice, "OpenScape Office", ATTPBXConfig.None, true),
            TypeEntry(ATTPBXType.OpenStage, "OpenStage", ATTPBXConfig.None, true),
            TypeEntry(ATTPBXType.SipGateway, "SIP gateway", ATTPBXConfig.SipGateway, false),
            TypeEntry(ATTPBXType.TAPI, "TAPI", ATTPBXConfig.None, false),
            TypeEntry(ATTPBXType.TelesC5, "Teles C5", ATTPBXConfig.TelesC5, false),
            TypeEntry(ATTPBXType.TCM_PAP, "TCM PAP", ATTPBXConfig.None, false),
            TypeEntry(ATTPBXType.MA_CLIENT, "Mobile client context", ATTPBXConfig.None, false),
            TypeEntry(ATTPBXType.PBX_CONTEXT_CT50, "CT50 context", ATTPBXConfig.None, false, ATInstallationFeatures.CT50_Addon),
            TypeEntry(ATTPBXType.PBX_TYPE_CONTEXTALL, "Context (all lines)", ATTPBXConfig.None, false, ATInstallationFeatures.CT50_Addon),
            TypeEntry(ATTPBXType.PBX_TYPE_ELION_CONTEXT, "Mobile context", ATTPBXConfig.None, false),
            TypeEntry(ATTPBXType.FreeSwitch, "Softswitch", ATTPBXConfig.FreeSwitch, false),
            TypeEntry(ATTPBXType.FreeSwitchLine, "Softswitch lines", ATTPBXConfig.NoPBXFreeSwitch, false),
            TypeEntry(ATTPBXType.FreeSwitchInternal, "Softswitch (internal gateway)", ATTPBXConfig.FreeSwitchGateway, false),
            TypeEntry(ATTPBXType.FreeSwitchGateway, "Softswitch gateway", ATTPBXConfig.FreeSwitchGateway, false),
            TypeEntry(ATTPBXType.Mobile, "Mobile", ATTPBXConfig.MXP, false),
        };

        private readonly ATTConfigStore m_store;

        internal ATTPBXManager(ATTConfigStore a_store)
        {
            m_store = a_store;
        }

        private static Tuple<ATTPBXType, string, ATTPBXConfig, bool, ATInstallationFeatures?> TypeEntry(ATTPBXType a_type, string a_name, ATTPBXConfig a_config, bool a_connectionTest, ATInstallationFeatures? a_feature = null)
        {
            return Tuple.Create(a_type, a_name, a_config, a_connectionTest, a_feature);
        }

        private static Tuple<ATTPBXType, string, ATTPBXConfig, bool, ATInstallationFeatures?> FindType(ATTPBXType a_type)
        {
            return s_types.FirstOrDefault(t => t.Item1 == a_type);
        }

        /// <summary>
        /// Copies of the selected PBXs, sorted by name. An empty argument selects all (for
        /// AllActivePBX the enabled ones), a Guid the one PBX; ByType also takes a type name or
        /// number.
        /// </summary>
        public ArrayList Query(ATTPBXQueryParam a_param, string a_value)
        {
            string l_value = (a_value ?? string.Empty).Trim();
            lock (m_store.m_sync)
            {
                IEnumerable<ATTPBXObjectSerial> l_pbxs = m_store.m_pbxs.Values;
                if (l_value.Length == 0)
                {
                    if (a_param == ATTPBXQueryParam.AllActivePBX)
                    {
                        l_pbxs = l_pbxs.Where(p => p.Enabled);
                    }
                }
                else if (ATGuid.IsValidGuid(l_value))
                {
                    ATGuid l_guid = new ATGuid(l_value);
                    l_pbxs = l_pbxs.Where(p => p.Guid.Equals(l_guid));
                }
                else if (a_param == ATTPBXQueryParam.ByType)
                {
                    ATTPBXType l_type;
                    if (!TryParseType(l_value, out l_type))
                    {
                        return new ArrayList();
                    }
                    l_pbxs = l_pbxs.Where(p => p.PBXType == l_type);
                }
                else
                {
                    return new ArrayList();
                }
                return ATTConfigStore.SortedCopies(l_pbxs);
            }
        }

        private static bool TryParseType(string a_value, out ATTPBXType a_type)
        {
            int l_number;
            if (int.TryParse(a_value, NumberStyles.Integer, CultureInfo.InvariantCulture, out l_number))
            {
                a_type = (ATTPBXType)l_number;
                return Enum.IsDefined(typeof(ATTPBXType), l_number);
            }
            return Enum.TryParse(a_value, true, out a_type);
        }

        /// <summary>
        /// A new PBX: empty Guid (unsaved), type Any, enabled, one default line setting with an
        /// empty Guid, no number ranges.
        /// </summary>
        public ATTPBXObjectSerial GetNew()
        {
            ATTPBXObjectSerial l_pbx = new ATTPBXObjectSerial(ATGuid.Empty, DateTime.Now);
            ATTVarConfigObjectSerial l_setting = new ATTVarConfigObjectSerial(ATGuid.Empty, DateTime.Now);
            l_setting.Name = CALBEREL.Atlas.Config.Base.ResX.Ids_LineSettingsStandard;
            l_pbx.PBXLineVarConfig.Add(l_setting);
            return l_pbx;
        }

        /// <summary>
        /// Validates and stores a new PBX under a new Guid (or its own unused one).
        /// </summary>
        public void Create(ref ATTPBXObjectSerial a_pbx)
        {
            m_store.CreateObject(ref a_pbx, m_store.m_pbxs, ATTConfigObject.PBX, "PBX", Validate, Prepare);
        }

        /// <summary>
        /// Validates and stores the changes of an existing PBX.
        /// </summary>
        public void Modify(ref ATTPBXObjectSerial a_pbx)
        {
            m_store.ModifyObject(ref a_pbx, m_store.m_pbxs, ATTConfigObject.PBX, "PBX", Validate, Prepare);
        }

        /// <summary>
        /// Deletes a PBX. Its lines stay; they show without PBX.
        /// </summary>
        public void Delete(ATGuid a_guid)
        {
            m_store.DeleteObject(a_guid, m_store.m_pbxs, ATTConfigObject.PBX, "PBX");
        }

        /// <summary>
        /// Checks name (set, unique), type, port, host for the types that need one and the dial
        /// param reference. Messages use the placeholders &lt;Host&gt; and &lt;SIP URI&gt;.
        /// </summary>
        private void Validate(ATTPBXObjectSerial a_pbx)
        {
            if (string.IsNullOrWhiteSpace(a_pbx.Name))
            {
                throw new ATTConfigException("The PBX name must not be empty.");
            }
            a_pbx.Name = a_pbx.Name.Trim();
            if (m_store.m_pbxs.Values.Any(p => !p.Guid.Equals(a_pbx.Guid) && string.Equals(p.Name, a_pbx.Name, StringComparison.CurrentCultureIgnoreCase)))
            {
                throw new ATTConfigException("A PBX named \"" + a_pbx.Name + "\" already exists.");
            }
            if (FindType(a_pbx.PBXType) == null)
            {
                throw new ATTConfigException("No PBX type is chosen.");
            }
            if (a_pbx.Port < 0 || a_pbx.Port > 65535)
            {
                throw new ATTConfigException("The port " + a_pbx.Port + " is not between 0 and 65535.");
            }
            ATTPBXConfig l_config = PBXTypeToPBXConfig(a_pbx.PBXType);
            if (l_config == ATTPBXConfig.SipGateway && string.IsNullOrWhiteSpace(a_pbx.HostIPAddress))
            {
                throw new ATTConfigException("<SIP URI> must not be empty.");
            }
            if (a_pbx.Enabled && IsConnectionTestSupported(a_pbx.PBXType) && string.IsNullOrWhiteSpace(a_pbx.HostIPAddress))
            {
                throw new ATTConfigException("<Host> must not be empty.");
            }
            if (!a_pbx.DialParamGuid.IsEmptyGuid && !m_store.m_dialParams.ContainsKey(a_pbx.DialParamGuid))
            {
                throw new ATTConfigException("The dial param " + a_pbx.DialParamGuid + " does not exist.");
            }
        }

        /// <summary>
        /// Trims the host and gives new line settings (empty Guid) their own Guid; runs after the
        /// store stamped the PBX.
        /// </summary>
        private static void Prepare(ATTPBXObjectSerial a_pbx)
        {
            a_pbx.HostIPAddress = (a_pbx.HostIPAddress ?? string.Empty).Trim();
            foreach (ATTVarConfigObjectSerial l_setting in a_pbx.PBXLineVarConfig)
            {
                if (l_setting.Guid.IsEmptyGuid)
                {
                    l_setting.Guid = ATGuid.NewGuid();
                }
            }
        }

        /// <summary>
        /// Configuration family of a type; None for Any and unknown types.
        /// </summary>
        public ATTPBXConfig PBXTypeToPBXConfig(ATTPBXType a_type)
        {
            var l_type = FindType(a_type);
            return l_type == null ? ATTPBXConfig.None : l_type.Item3;
        }

        /// <summary>
        /// True for the types reached over TCP at their host and port.
        /// </summary>
        public bool IsConnectionTestSupported(ATTPBXType a_type)
        {
            var l_type = FindType(a_type);
            return l_type != null && l_type.Item4;
        }

        /// <summary>
        /// Every type once with its display name; licensed is false only for add-on types whose
        /// feature the installation lacks.
        /// </summary>
        public List<Tuple<ATTPBXType, string, bool>> PBXTypeInfo()
        {
            return s_types.Select(t => Tuple.Create(t.Item1, t.Item2, t.Item5 == null || ATInstallation.HasFeature(t.Item5.Value))).ToList();
        }

        /// <summary>
        /// The TAPI-based types (TAPI, LSCAPI) with their licensed flag.
        /// </summary>
        public List<Tuple<string, bool>> PBXTypeInfoTAPI()
        {
            return PBXTypeInfo().Where(t => t.Item1 == ATTPBXType.TAPI || t.Item1 == ATTPBXType.LSCAPI).Select(t => Tuple.Create(t.Item2, t.Item3)).ToList();
        }

        /// <summary>
        /// Type to display name; a_types gets the types in catalogue order.
        /// </summary>
        public Hashtable PBXTypeList(out ArrayList a_types)
        {
            Hashtable l_names = new Hashtable();
            a_types = new ArrayList();
            foreach (var l_type in s_types)
            {
                l_names.Add(l_type.Item1, l_type.Item2);
                a_types.Add(l_type.Item1);
            }
            return l_names;
        }

        /// <summary>
        /// PBX Guid to its type (boxed ATTPBXType).
        /// </summary>
        public Hashtable QueryTypes()
        {
            return m_store.MapObjects(m_store.m_pbxs, p => p.PBXType);
        }

        /// <summary>
        /// PBX Guid to name.
        /// </summary>
        public Hashtable QueryNames()
        {
            return m_store.MapObjects(m_store.m_pbxs, p => p.Name);
        }

        /// <summary>
        /// The kinds of system a softswitch gateway connects to.
        /// </summary>
        public Dictionary<ATTSipGwType, string> SipGatewayTypeList()
        {
            return new Dictionary<ATTSipGwType, string>
            {
                { ATTSipGwType.Provider, "SIP provider" },
                { ATTSipGwType.Pbx, "PBX" },
            };
        }

        /// <summary>
        /// Known settings of a PBX, by its configuration family.
        /// </summary>
        public ArrayList GetVarConfigInfo(ATTPBXObjectSerial a_pbx)
        {
            ArrayList l_info = new ArrayList();
            ATTPBXConfig l_config = PBXTypeToPBXConfig(a_pbx.PBXType);
            if (IsConnectionTestSupported(a_pbx.PBXType))
            {
                l_info.Add(new ATTVarConfigInfo("AuthenticationRetryCount", "Login attempts before the PBX account is considered locked", "0", "0 = no limit; n = number of attempts"));
            }
            if (l_config == ATTPBXConfig.FreeSwitch)
            {
                l_info.Add(new ATTVarConfigInfo("FreeSwitchHost", "Host of the softswitch event socket", "localhost", "Host name or IP address; used when the softswitch runs on this server"));
                l_info.Add(new ATTVarConfigInfo("FreeSwitchPort", "Port of the softswitch event socket", "8021", "TCP port"));
                l_info.Add(new ATTVarConfigInfo("XccOs", "Operating system of the call controller", "win", "win or linux"));
                l_info.Add(new ATTVarConfigInfo("XccStartService", "Start the call controller service", "true", "true or false"));
                l_info.Add(new ATTVarConfigInfo("XccEventSocketACLs", "Addresses allowed on the event socket", "127.0.0.1/32", "CIDR entries separated by |"));
            }
            if (l_config == ATTPBXConfig.FreeSwitchGateway)
            {
                l_info.Add(new ATTVarConfigInfo("XccGatewayInPrefix", "Prefix of incoming calls", string.Empty, "Digits put before the called number"));
                l_info.Add(new ATTVarConfigInfo("XccDiversionPattern", "Pattern that takes the number from a diversion header", @"^[^<]*<(?:tel|sip):([+]?\d+)\D+.*$", "Regular expression; group 1 is the number"));
            }
            return l_info;
        }

        /// <summary>
        /// Known line settings of a PBX.
        /// </summary>
        public ArrayList GetPBXLineVarConfigInfo(ATTPBXObjectSerial a_pbx)
        {
            return new ArrayList
            {
                new ATTVarConfigInfo("ConsoleIdentification", "Identification of the line at an operator console", string.Empty, "Free text shown with the line"),
            };
        }

        /// <summary>
        /// Opens a TCP connection to the PBX's host and port (3 s timeout). SUCCESS when it is
        /// accepted, ERROR with the tried endpoint when not, WARNING for types without a test.
        /// </summary>
        public async Task<ATTPBXConnectionTestReport> ExecuteConnectionTestAsync(ATTPBXObjectSerial a_pbx, bool a_force)
        {
            ATTPBXConnectionTestReport l_report = new ATTPBXConnectionTestReport();
            if (!IsConnectionTestSupported(a_pbx.PBXType))
            {
                l_report.result = ATTPBXConnectionTestResult.WARNING;
                l_report.Message = "A connection test is not available for this PBX type.";
                return l_report;
            }
            ATTPBXTestedEndpoint l_endpoint = new ATTPBXTestedEndpoint { Host = (a_pbx.HostIPAddress ?? string.Empty).Trim(), Port = a_pbx.Port, Error = string.Empty };
            if (l_endpoint.Host.Length == 0 || l_endpoint.Port <= 0)
            {
                l_report.result = ATTPBXConnectionTestResult.ERROR;
                l_report.Message = "The PBX has no host and port to test.";
                return l_report;
            }
            l_report.testedEndpoint = l_endpoint;
            try
            {
                using (TcpClient l_client = new TcpClient())
                {
                    Task l_connect = l_client.ConnectAsync(l_endpoint.Host, l_endpoint.Port);
                    if (await Task.WhenAny(l_connect, Task.Delay(s_connectTimeout)).ConfigureAwait(false) != l_connect)
                    {
                        l_endpoint.Error = "no answer within " + s_connectTimeout.TotalSeconds + " s";
                    }
                    else
                    {
                        await l_connect.ConfigureAwait(false);
                        l_endpoint.Reachable = true;
                    }
                }
            }
            catch (Exception l_ex)
            {
                SocketException l_socketEx = (l_ex as SocketException) ?? (l_ex.InnerException as SocketException);
                l_endpoint.Error = l_socketEx != null ? l_socketEx.SocketErrorCode.ToString() : l_ex.Message;
            }
            l_report.result = l_endpoint.Reachable ? ATTPBXConnectionTestResult.SUCCESS : ATTPBXConnectionTestResult.ERROR;
            l_report.Message = l_endpoint.Reachable
                ? "The PBX " + a_pbx.Name + " accepts connections at " + l_endpoint.Host + ":" + l_endpoint.Port + "."
                : "The PBX " + a_pbx.Name + " could not be reached.";
            CALBEREL.Atlas.Stubs.Pbx.PbxSystems.Instance.ReportConnectionTest(a_pbx.Guid, l_endpoint.Reachable, l_report.Message + (l_endpoint.Reachable ? "" : " (" + l_endpoint.Error + ")"));
            return l_report;
        }

        /// <summary>
        /// Log mode to display name; a_order gets the modes from Off to Debug.
        /// </summary>
        public Hashtable PBXLogModeList(ref ArrayList a_order)
        {
            Hashtable l_modes = new Hashtable
            {
                { ATTPBXLogMode.Off, "Off" },
                { ATTPBXLogMode.Error, "Errors only" },
                { ATTPBXLogMode.Standard, "Standard" },
                { ATTPBXLogMode.Extended, "Extended" },
                { ATTPBXLogMode.Debug, "Debug" },
            };
            if (a_order == null)
            {
                a_order = new ArrayList();
            }
            a_order.Clear();
            a_order.AddRange(new object[] { ATTPBXLogMode.Off, ATTPBXLogMode.Error, ATTPBXLogMode.Standard, ATTPBXLogMode.Extended, ATTPBXLogMode.Debug });
            return l_modes;
        }
    }
}
