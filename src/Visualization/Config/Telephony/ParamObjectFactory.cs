/*
 * Builds the parameter objects that the telephony configuration views edit, and turns edited
 * virtual-line parameters back into serial objects. Each public Create method calls a constructor,
 * then registers display info for string-keyed members through SetParameterInfo. CreatePBXParam
 * does the most work: it pulls lists from the telephony config manager, reads per-type settings
 * through short-lived ATTConfigPBX wrappers that are detached after use, and collects call-center
 * queues, languages, capture adapters and satellites into one CFGPBXParam. CTI and line-setting
 * DataSets come from GetCTIParameters and the two GetLineParameters overloads, which link setting
 * rows to their key/value rows through ParentID. Line parameters round-trip through
 * ATVisualParamGeneric using the GenericParamNames keys, and the only shared state is a lazily
 * loaded satellite manager held in a static field.
 */
using CALBEREL.Atlas.Net;
using CALBEREL.Atlas.Satellite;
using CALBEREL.Atlas.TeamDesk;
using CALBEREL.Atlas.Telephony.Config;
using CALBEREL.Atlas.Visualization;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Data;
using System.Linq;
using Base = CALBEREL.Atlas.Config.Base;
using ConfigResX = CALBEREL.Atlas.Config.ResX;
using LogConfig = CALBEREL.Atlas.Config.LogConfig;

namespace CALBEREL.Atlas.Visualization.Config.Telephony
{
    /// <summary>
    /// Creates the genric params for the clients
    /// </summary>
    internal static class ParamObjectFactory
    {
        /// <summary>
        /// Holds the satellite manager once TryGetSatelliteManager has found it. It stays null
        /// while the loader returns nothing or an object that is not an ISatelliteManager, so every
        /// later call repeats the lookup until one succeeds.
        /// </summary>
        private static ISatelliteManager s_satelliteManager;

        #region public functions

        /// <summary>
        /// Creates the generic CTILogParam object
        /// </summary>
        /// <param name="a_name">Object name</param>
        /// <param name="a_modifyTimeStamp">ModifyTimeStamo</param>
        /// <param name="a_logMode">Atlas logging mode</param>
        /// <param name="a_logPath">Log path</param>
        /// <param name="a_logModeTypeList">List of logging modes</param>
        /// <param name="a_pbxLogFolder">The folder, where the pbx logs are located</param>
        /// <returns>The object</returns>
        public static CFGCTILogParam CreateCTILogParam(
                                                string a_name,
                                                DateTime a_modifyTimeStamp,
                                                int a_logMode,
                                                string a_logPath,
                                                Dictionary<int, string> a_logModeTypeList,
                                                string a_pbxLogFolder)
        {
            // All six values go to the constructor as given, with no checks or normalisation here;
            // the only extra work is registering the two labels below.
            CFGCTILogParam ctiLogParam = new CFGCTILogParam(a_name,
                                                            a_modifyTimeStamp,
                                                            a_logMode,
                                                            a_logPath,
                                                            a_logModeTypeList,
                                                            a_pbxLogFolder);

            // The keys "Name" and "LogMode" are plain strings, so the compiler does not tie them
            // to members of CFGCTILogParam; renaming a member means updating the matching string
            // here by hand.
            ctiLogParam.SetParameterInfo(new ATVisualParameterInfo("Name", Base.ResX.Ids_CTILogName, true));
            ctiLogParam.SetParameterInfo(new ATVisualParameterInfo("LogMode", Base.ResX.Ids_CTILogMode, true));

            return ctiLogParam;
        }

        /// <summary>
        /// Creates the generic DialParam object
        /// </summary>
        /// <param name="a_guid">The guid</param>
        /// <param name="a_name">Object name</param>
        /// <param name="a_modifyTimeStamp">ModifyTimeStamo</param>
        /// <param name="a_countryPreDialNumber">Nummber to dial to get out of the country</param>
        /// <param name="a_cityPreDialNumber">Nummber to dial to get out of the city</param>
        /// <param name="a_mainNumber">Nummber to dial to check if client has finaly access to the telephone network</param>
        /// <param name="a_lenInternalCallNumber">Length of internal call number</param>
        /// <param name="a_officePreDialNumber">Nummber to dial to get greeted by the telephone system</param>
        /// <param name="a_officePreDialNumberPrivate">Nummber to dial to make internal calls</param>
        /// <param name="a_incomingEleminateOfficePreDialNumber">Flag if for an incoming call the office pre dial number should be eleminated during transformation</param>
        /// <param name="a_outcomingEleminateOfficePreDialNumber">Flag if for an outgoing call the office pre dial number should be eleminated during transformation</param>
        /// <param name="a_parameters">Additional parameters dataset</param>
        /// <returns>The object</returns>
        public static CFGDialParam CreateDialParam(ATGuid a_guid,
                                                    string a_name,
                                                    DateTime a_modifyTimeStamp,
                                                    string a_countryPreDialNumber,
                                                    string a_cityPreDialNumber,
                                                    string a_mainNumber,
                                                    int a_lenInternalCallNumber,
                                                    string a_officePreDialNumber,
                                                    string a_officePreDialNumberPrivate,
                                                    bool a_incomingEleminateOfficePreDialNumber,
                                                    bool a_outcomingEleminateOfficePreDialNumber,
                                                    DataSet a_parameters)
        {
            // All twelve arguments go straight to the CFGDialParam constructor without validation,
            // so an empty guid, a negative internal number length or a null DataSet reaches the
            // object exactly as passed.
            CFGDialParam dialParam = new CFGDialParam(a_guid,
                                                      a_name,
                                                      a_modifyTimeStamp,
                                                      a_countryPreDialNumber,
                                                      a_cityPreDialNumber,
                                                      a_mainNumber,
                                                      a_lenInternalCallNumber,
                                                      a_officePreDialNumber,
                                                      a_officePreDialNumberPrivate,
                                                      a_incomingEleminateOfficePreDialNumber,
                                                      a_outcomingEleminateOfficePreDialNumber,
                                                      a_parameters);

            // Nine registrations follow, keyed by m_-prefixed member strings. Only m_name passes
            // the third argument (true); the other eight use the two-argument constructor. As with
            // the other factories, the strings are not checked by the compiler.
            dialParam.SetParameterInfo(new ATVisualParameterInfo("m_name", Base.ResX.Ids_DialParamName, true));
            dialParam.SetParameterInfo(new ATVisualParameterInfo("m_cityPreDialNumber", Base.ResX.Ids_DialParamCityPreDialNumber));
            dialParam.SetParameterInfo(new ATVisualParameterInfo("m_countryPreDialNumber", Base.ResX.Ids_DialParamCountryPreDialNumber));
            dialParam.SetParameterInfo(new ATVisualParameterInfo("m_incomingEleminateOfficePreDialNumber", Base.ResX.Ids_DialParamIncomingEleminateOfficeNumber));
            dialParam.SetParameterInfo(new ATVisualParameterInfo("m_lenInternalNumber", Base.ResX.Ids_DialParamLenInternalCallNumber));
            dialParam.SetParameterInfo(new ATVisualParameterInfo("m_mainNumber", Base.ResX.Ids_DialParamMainNumber));
            dialParam.SetParameterInfo(new ATVisualParameterInfo("m_officePreDialNumber", Base.ResX.Ids_DialParamOfficePreDialNumber));
            dialParam.SetParameterInfo(new ATVisualParameterInfo("m_officePreDialNumberPrivate", Base.ResX.Ids_DialParamOfficePreDialNumberPrivate));
            dialParam.SetParameterInfo(new ATVisualParameterInfo("m_outcomingEleminateOfficePreDialNumber", Base.ResX.Ids_DialParamOutcomingEleminateOfficeNumber));

            return dialParam;
        }

        /// <summary>
        /// Creates the Listdictionary for list with guids/timestamps
        /// </summary>
        /// <param name="collection">Collection with the dial params</param>
        /// <param name="createMobilePBX">Flag if also mobile pbx shold be created</param>
        /// <param name="defaultDialParamGuidFixNetPBX">returns the default dial param for fix net</param>
        /// <param name="defaultDialParamGuidMobilePBX">returns the default dial param for mobile</param>
        /// <returns>The list</returns>
        private static ListDictionary CreateDialParamList(ArrayList collection, bool createMobilePBX, out ATGuid defaultDialParamGuidFixNetPBX, out ATGuid defaultDialParamGuidMobilePBX)
        {
            // Both out values start as the empty guid, so the checks inside the loop can tell that
            // nothing has been chosen yet and keep only the first match. With a null or empty
            // collection, both come back empty together with an empty list.
            defaultDialParamGuidFixNetPBX = ATGuid.EmptyGuid();
            defaultDialParamGuidMobilePBX = ATGuid.EmptyGuid();

            ListDictionary dialParamList = new ListDictionary();

            if (collection != null && collection.Count > 0)
            {
                // Cast throws InvalidCastException at the first element that is not an
                // ATTDialParamObjectSerial. OrderBy sorts by Name with the default string
                // comparer, and because the defaults below keep the first match, the
                // alphabetically first entry of each kind becomes that kind's default.
                List<ATTDialParamObjectSerial> dialParamList_ = new List<ATTDialParamObjectSerial>(collection.Cast<ATTDialParamObjectSerial>());
                foreach (ATTDialParamObjectSerial serial in dialParamList_.OrderBy(d => d.Name))
                {
                    // A null, empty or whitespace-only HomeNumber marks an entry for the mobile
                    // side: it is always listed, and the first such entry becomes the mobile
                    // default. Example with names A (HomeNumber "0711"), B ("") and C (" "): with
                    // createMobilePBX false the list holds A, B, C, the fix-net default is A and
                    // the mobile default is B; with true the list holds only B and C, while the
                    // fix-net default is still A.
                    if (string.IsNullOrEmpty(serial.HomeNumber) || serial.HomeNumber.Trim().Equals(string.Empty))
                    {
                        // ListDictionary.Add throws ArgumentException when two serials share a
                        // Guid, so duplicate guids in the query result abort the whole list.
                        dialParamList.Add(serial.Guid, serial.Name);
                        if (defaultDialParamGuidMobilePBX.Equals(ATGuid.EmptyGuid()))
                        {
                            defaultDialParamGuidMobilePBX = serial.Guid;
                        }
                    }
                    else
                    {
                        // Entries that have a HomeNumber are left out of the list when the caller
                        // asks for the mobile list, but they still compete for the fix-net default
                        // below.
                        if (!createMobilePBX)
                        {
                            dialParamList.Add(serial.Guid, serial.Name);
                        }
                        if (defaultDialParamGuidFixNetPBX.Equals(ATGuid.EmptyGuid()))
                        {
                            defaultDialParamGuidFixNetPBX = serial.Guid;
                        }
                    }
                }
            }

            return dialParamList;
        }

        /// <summary>
        /// Caller-id choices keyed by the integer kept in the gateway setting. The four
        /// protocol-named labels are fixed strings; only the label for key 0 comes from resources
        /// and follows the UI language.
        /// </summary>
        private static Dictionary<int, string> CreateFreeSwitchGatewayCallerIdTypeList()
        {
            var callerIdTypeList = new Dictionary<int, string>
            {
                { 1, "Remote Party ID" },
                { 2, "Remote Party ID (Privacy on)" },
                { 3, "P-Asserted-Identity" },
                { 4, "P-Asserted-Identity (Privacy on)" },
                { 0, Base.ResX.Ids_PBX_FreeSwitchGateway_CallerIdType_Off }
            };

            return callerIdTypeList;
        }

        /// <summary>
        /// Keys 0 and 1 map to the UDP and TCP transports. The local variable name is reused from
        /// the caller-id list, but this dictionary holds the SIP protocol choices.
        /// </summary>
        private static Dictionary<int, string> CreateFreeSwitchGatewaySipProtocolList()
        {
            var callerIdTypeList = new Dictionary<int, string>
            {
                { 0, "UDP" },
                { 1, "TCP" }
            };

            return callerIdTypeList;
        }

        /// <summary>
        /// Creates the generic CFGLineParam object
        /// </summary>
        /// <param name="a_parm">Line params</param>
        /// <returns>The object</returns>
        internal static ATVisualParamGeneric CreateGenericParm(string a_containerID, CFGLineParam a_parm)
        {
            // Packs the line into name/type/value triples keyed by GenericParamNames, so
            // GetCFGLineParm can read them back with the same keys. The type strings come from
            // typeof(...).ToString(), for example "System.String" and the full name of ATGuid;
            // ExtendedSettings carries the literal "System.DataSet". Dictionary.Add would throw on
            // a repeated key, and the nine constants are all distinct.
            Dictionary<string, ATVisualGenericParameter> properties = new Dictionary<string, ATVisualGenericParameter>();
            properties.Add(GenericParamNames.Name, new ATVisualGenericParameter(GenericParamNames.Name, typeof(System.String).ToString(), a_parm.Name));
            properties.Add(GenericParamNames.AddressDID, new ATVisualGenericParameter(GenericParamNames.AddressDID, typeof(System.String).ToString(), a_parm.AddressDID));
            properties.Add(GenericParamNames.Computer, new ATVisualGenericParameter(GenericParamNames.Computer, typeof(System.String).ToString(), a_parm.Computer));
            properties.Add(GenericParamNames.DialParamGuid, new ATVisualGenericParameter(GenericParamNames.DialParamGuid, typeof(ATGuid).ToString(), a_parm.DialParamGuid));
            properties.Add(GenericParamNames.PBXGuid, new ATVisualGenericParameter(GenericParamNames.PBXGuid, typeof(ATGuid).ToString(), a_parm.PbxGuid));
            properties.Add(GenericParamNames.ModifyTimeStamp, new ATVisualGenericParameter(GenericParamNames.ModifyTimeStamp, typeof(System.DateTime).ToString(), a_parm.ModifyTimeStamp));
            properties.Add(GenericParamNames.Active, new ATVisualGenericParameter(GenericParamNames.Active, typeof(System.Boolean).ToString(), a_parm.Active));
            properties.Add(GenericParamNames.ExtendedSettings, new ATVisualGenericParameter(GenericParamNames.ExtendedSettings, "System.DataSet", a_parm.ExtendedSettings));
            properties.Add(GenericParamNames.LineSettingGuid, new ATVisualGenericParameter(GenericParamNames.LineSettingGuid, typeof(ATGuid).ToString(), a_parm.LineSettingGuid));

            // ValuesChanged is cleared after construction, so the newly packed object starts out
            // marked as unmodified.
            ATVisualParamGeneric genericParam = new ATVisualParamGeneric(properties);
            genericParam.ValuesChanged = false;

            return genericParam;
        }

        /// <summary>
        /// Creates the generic CFGLineParam object
        /// </summary>
        /// <param name="a_guid">project container guid</param>
        /// <param name="a_name">container name</param>
        /// <param name="a_modifyTimeStamp">madifu time stamp</param>
        /// <param name="a_callNumber">call number/param>
        /// <param name="a_pbxGuid">pbx guid</param>
        /// <param name="a_dialparamGuid">dial param guid</param>
        /// <param name="a_lineSettingGuid">line setting guid</param>
        /// <param name="a_computer">computer</param>
        /// <param name="a_aktive">aktive flag</param>
        /// <param name="a_parameters">parameters</param>
        /// <param name="a_dialParamList">list with dial params</param>
        /// <param name="a_pbxList">pbxlist</param>
        /// <param name="a_lineSettingList">line seetings list</param>
        /// <returns>The object</returns>
        public static CFGLineParam CreateLineParam(ATGuid a_guid,
                                                   string a_name,
                                                   DateTime a_modifyTimeStamp,
                                                   string a_callNumber,
                                                   ATGuid a_pbxGuid,
                                                   ATGuid a_dialParamGuid,
                                                   ATGuid a_lineSettingGuid,
                                                   string a_computer,
                                                   bool a_aktive,
                                                   DataSet a_parameters,
                                                   ListDictionary a_dialParamList,
                                                   ArrayList a_pbxList,
                                                   ListDictionary a_lineSettingList)
        {
            // Passes the three choice lists (dial params, PBXs, line settings) to the constructor
            // together with the stored values. GetCFGLineParm builds the same type with empty
            // lists instead, so a line rebuilt that way has no choices attached.
            CFGLineParam lineParam = new CFGLineParam(a_guid, a_name, a_modifyTimeStamp, a_callNumber, a_pbxGuid, a_dialParamGuid, a_lineSettingGuid, a_computer, a_aktive, a_parameters, a_dialParamList, a_pbxList, a_lineSettingList);

            // Seven labels follow; only m_computer passes false as the third argument. The
            // m_active member is labelled with the Ids_Deactivated resource.
            lineParam.SetParameterInfo(new ATVisualParameterInfo("m_name", Base.ResX.Ids_LineName, true));
            lineParam.SetParameterInfo(new ATVisualParameterInfo("m_addressDID", Base.ResX.Ids_LineCallNumber, true));
            lineParam.SetParameterInfo(new ATVisualParameterInfo("m_computer", Base.ResX.Ids_LineComputer, false));
            lineParam.SetParameterInfo(new ATVisualParameterInfo("m_dialParamGuid", Base.ResX.Ids_LineDialParam, true));
            lineParam.SetParameterInfo(new ATVisualParameterInfo("m_pbxGuid", Base.ResX.Ids_LinePBX, true));
            lineParam.SetParameterInfo(new ATVisualParameterInfo("m_active", Base.ResX.Ids_Deactivated, true));
            lineParam.SetParameterInfo(new ATVisualParameterInfo("m_lineSettingGuid", Base.ResX.Ids_LineSetting, true));
            return lineParam;
        }

        /// <summary>
        /// Returns satellite guid to name pairs, or an empty dictionary when no satellite manager
        /// can be obtained. CreatePBXParam passes the result straight into the CFGPBXParam
        /// constructor.
        /// </summary>
        private static Dictionary<ATGuid, string> GetSatellites()
        {
            if (TryGetSatelliteManager(out var manager))
                return CollectSatelliteInfos(manager);

            return new Dictionary<ATGuid, string>();
        }

        private static bool TryGetSatelliteManager(out ISatelliteManager a_manager)
        {
            if (s_satelliteManager == null)
            {
                // Looks up the manager by module and class name through the loader service. The
                // 'as' cast turns an object of another type into null, which leaves the cache
                // empty and makes this method return false.
                s_satelliteManager = Loader.ATLoaderServices.GetObject("SatelliteManagement", "SatelliteManagementManager") as ISatelliteManager;
            }

            a_manager = s_satelliteManager;
            return a_manager != null;
        }

        private static Dictionary<ATGuid, string> CollectSatelliteInfos(ISatelliteManager a_manager)
        {
            var infos = new Dictionary<ATGuid, string>();

            // Each satellite guid reported by the manager is resolved on its own, so a failing
            // lookup drops only that satellite. Dictionary.Add throws ArgumentException if the
            // manager reports the same guid twice.
            a_manager.GetSatellites().ForEach(guid =>
            {
                if (TryGetOneSatelliteInfo(a_manager, guid, out var info))
                {
                    infos.Add(info.Item1, info.Item2);
                }
            });

            return infos;
        }

        private static bool TryGetOneSatelliteInfo(ISatelliteManager a_manager, ATGuid a_satelliteGuid, out Tuple<ATGuid, string> a_info)
        {
            a_info = null;
            // Any exception from GetSatelliteInfo is swallowed, including a NullReferenceException
            // from a null step in the SatelliteInfo chain. In that case a_info stays null and the
            // method returns false, so the caller skips that satellite.
            try
            {
                var satelliteInfo = a_manager.GetSatelliteInfo(a_satelliteGuid);
                a_info = new Tuple<ATGuid, string>(a_satelliteGuid, satelliteInfo.SatelliteInfo.SatelliteName);
            }
            catch (Exception)
            {
            }

            return a_info != null;
        }

        private static ATGuid GetSatelliteGuid(ATTPBXObjectSerial a_pbxSerial)
        {
            // The empty guid is the result for every PBX that GetFreeSwitchProperty does not
            // handle, because the callback only runs for the single PBX type that helper checks.
            ATGuid satelliteGuid = ATGuid.Empty;
            GetFreeSwitchProperty(a_pbxSerial, x => satelliteGuid = x.SatelliteID);
            return satelliteGuid;
        }

        private static int GetRtpStartPort(ATTPBXObjectSerial a_pbxSerial)
        {
            // 30000 here and 33000 in the next method are the values returned when the callback
            // does not run. For the handled PBX type, the stored port replaces them.
            int rtpStartPort = 30000;
            GetFreeSwitchProperty(a_pbxSerial, x => rtpStartPort = x.RtpStartPort);
            return rtpStartPort;
        }

        private static int GetRtpEndPort(ATTPBXObjectSerial a_pbxSerial)
        {
            int rtpEndPort = 33000;
            GetFreeSwitchProperty(a_pbxSerial, x => rtpEndPort = x.RtpEndPort);
            return rtpEndPort;
        }

        private static bool GetEnableHolePunching(ATTPBXObjectSerial a_pbxSerial)
        {
            // Stays false unless the PBX is of the handled type and its stored setting is true.
            bool enableHolePunching = false;
            GetFreeSwitchProperty(a_pbxSerial, x => enableHolePunching = x.EnableHolePunching);
            return enableHolePunching;
        }

        private static List<ATTConfigPBX.FreeSwitch.XccAclEntry> GetLocalAclList(ATTPBXObjectSerial a_pbxSerial)
        {
            var acls = new List<ATTConfigPBX.FreeSwitch.XccAclEntry>();
            // A null stored list is replaced by a new empty list. Callers therefore always receive
            // a non-null list, whether or not the callback runs.
            GetFreeSwitchProperty(a_pbxSerial, x => acls = x.XccLocalAclEntries ?? new List<ATTConfigPBX.FreeSwitch.XccAclEntry>());
            return acls;
        }

        private static List<ATTConfigPBX.FreeSwitch.XccAclEntry> GetWanAclList(ATTPBXObjectSerial a_pbxSerial)
        {
            var acls = new List<ATTConfigPBX.FreeSwitch.XccAclEntry>();
            // Same rule as the local ACL list: a non-null list in every case.
            GetFreeSwitchProperty(a_pbxSerial, x => acls = x.XccWanAclEntries ?? new List<ATTConfigPBX.FreeSwitch.XccAclEntry>());
            return acls;
        }

        private static List<ushort> GetXccNetworkTraceAdapter(ATTPBXObjectSerial a_pbxSerial)
        {
            var adapters = new List<ushort>();
            // Adapter indexes are kept as ushort values. As with the ACL getters, a null stored
            // list becomes an empty one.
            GetFreeSwitchProperty(a_pbxSerial, x => adapters = x.NetworkTraceAdapter ?? new List<ushort>());
            return adapters;
        }

        /// <summary>
        /// Shared helper behind the seven getters above. For the one PBX type it checks, it wraps
        /// the serial, hands the wrapper to the callback and then calls Detach; for any other type
        /// it returns at once and the caller's initial value stands. Each getter builds its own
        /// wrapper, so CreatePBXParam constructs and detaches seven of them for a matching PBX. If
        /// the callback throws, Detach is not reached, because there is no try/finally.
        /// </summary>
        private static void GetFreeSwitchProperty(ATTPBXObjectSerial a_pbxSerial, Action<ATTConfigPBX.FreeSwitch> process)
        {
            if (a_pbxSerial.PBXType != ATTPBXType.FreeSwitch)
                return;

            var varConfig = new ATTConfigPBX.FreeSwitch(a_pbxSerial);
            process(varConfig);
            varConfig.Detach();
        }

        /// <summary>
        /// Creates the generic CFGPBXParam object
        /// </summary>
        /// <param name="pbxSerial">Pbx parameter</param>
        /// <returns>The object</returns>
        public static CFGPBXParam CreatePBXParam(ATTPBXObjectSerial pbxSerial)
        {
            // some lists
            IATTConfigManager configManager = ConfigVisTelephonyServices.GetTelephonyConfigManager();
            // The dial param and PBX managers both come from the same telephony config manager
            // returned by ConfigVisTelephonyServices.
            IATTDialParamManager dialParamManager = configManager.DialParamManager;
            IATTPBXManager pbxManager = configManager.PBXManager;
            List<Tuple<ATTPBXType, string, bool>> pbxTypeInfos = pbxManager.PBXTypeInfo();
            // The mapping table, the TAPI info and the type list are not changed here; they are
            // only forwarded to the CFGPBXParam constructor.
            Hashtable pbxTypeHashtable = ConfigVisTelephonyServices.GetPBXTypeMappingList();
            List<Tuple<string, bool>> pbxTypeInfoTAPI = ConfigVisTelephonyServices.GetPBXTypeInfoTAPI();
            // GetPBXTypeList receives four flags, and at most one of them is true, because they
            // compare the single PBXType value with four distinct types.
            List<DictionaryEntry> pbxTypeList = ConfigVisTelephonyServices.GetPBXTypeList(
                                                                                pbxSerial.PBXType == ATTPBXType.FreeSwitch,
                                                                                pbxSerial.PBXType == ATTPBXType.FreeSwitchGateway,
                                                                                pbxSerial.PBXType == ATTPBXType.FreeSwitchXcc,
                                                                                pbxSerial.PBXType == ATTPBXType.MXP);

            // The two integer-keyed lists are built by this class. The gateway type list comes
            // from the PBX manager and is keyed by ATTSipGwType.
            Dictionary<int, string> fsCallerIdTypeList = CreateFreeSwitchGatewayCallerIdTypeList();
            Dictionary<ATTSipGwType, string> fsSipGwTypeList = pbxManager.SipGatewayTypeList();
            Dictionary<int, string> fsSipProtocolList = CreateFreeSwitchGatewaySipProtocolList();

            var dialParamGuidFixNetPBX = ATGuid.EmptyGuid();
            var dialParamGuidMobilePBX = ATGuid.EmptyGuid();

            // Query is called with GetAll and an empty filter string. Passing the mobile-type
            // check as createMobilePBX means that a PBX of that type only lists dial params
            // without a HomeNumber. Later, the constructor receives the mobile default for that
            // type and the fix-net default for every other type.
            ListDictionary dialParamList = CreateDialParamList(dialParamManager.Query(ATTDialParamQueryParam.GetAll, ""), pbxSerial.PBXType == ATTPBXType.MXP, out dialParamGuidFixNetPBX, out dialParamGuidMobilePBX);

            var pbxConfig = ATTPBXConfig.None;
            DataSet ctiParm = null;
            DataSet lineParm = null;
            // Taken from the PBX type itself, not from the config value resolved in the switch
            // below.
            var hasConnectionTest = pbxManager.IsConnectionTestSupported(pbxSerial.PBXType);

            // get pbxconfig and cticonfiguration
            switch (pbxConfig = pbxManager.PBXTypeToPBXConfig(pbxSerial.PBXType))
            {
                // The cases that follow differ only in the wrapper type. VarConfig always feeds
                // GetCTIParameters and PBXLineVarConfig feeds GetLineParameters.
                case ATTPBXConfig.Alcatel:
                    {
                        var alcatelVarConfig = new ATTConfigPBX.AlcateOXE(pbxSerial);
                        ctiParm = GetCTIParameters(alcatelVarConfig.VarConfig);
                        lineParm = GetLineParameters(alcatelVarConfig.PBXLineVarConfig);
                        alcatelVarConfig.Detach();
                    }
                    break;

                case ATTPBXConfig.Avaya:
                    {
                        var avayaVarConfig = new ATTConfigPBX.AvayaDMCC(pbxSerial);
                        ctiParm = GetCTIParameters(avayaVarConfig.VarConfig);
                        lineParm = GetLineParameters(avayaVarConfig.PBXLineVarConfig);
                        avayaVarConfig.Detach();
                    }
                    break;

                case ATTPBXConfig.BroadWorks:
                    {
                        var broadsoftDlanVarConfig = new ATTConfigPBX.BroadsoftDLAN(pbxSerial);
                        ctiParm = GetCTIParameters(broadsoftDlanVarConfig.VarConfig);
                        lineParm = GetLineParameters(broadsoftDlanVarConfig.PBXLineVarConfig);
                        broadsoftDlanVarConfig.Detach();
                    }
                    break;

                case ATTPBXConfig.Innovaphone:
                    {
                        var innovaphoneVarConfig = new ATTConfigPBX.Innovaphone(pbxSerial);
                        ctiParm = GetCTIParameters(innovaphoneVarConfig.VarConfig);
                        lineParm = GetLineParameters(innovaphoneVarConfig.PBXLineVarConfig);
                        innovaphoneVarConfig.Detach();
                    }
                    break;

                case ATTPBXConfig.Cisco:
                    {
                        var ciscoVarConfig = new ATTConfigPBX.Cisco(pbxSerial);
                        ctiParm = GetCTIParameters(ciscoVarConfig.VarConfig);
                        lineParm = GetLineParameters(ciscoVarConfig.PBXLineVarConfig);
                        ciscoVarConfig.Detach();
                    }
                    break;

                case ATTPBXConfig.FreeSwitchGateway:
                    {
                        var fsgwVarConfig = new ATTConfigPBX.FreeSwitchGateway(pbxSerial);
                        ctiParm = GetCTIParameters(fsgwVarConfig.VarConfig);
                        // This case, the next two and the final fallback check for an empty Guid
                        // and then use the single placeholder line setting instead of
                        // PBXLineVarConfig. The remaining cases read PBXLineVarConfig whatever the
                        // Guid is.
                        if (pbxSerial.Guid.Equals(ATGuid.EmptyGuid()))
                        {
                            lineParm = GetLineParameters();
                        }
                        else
                        {
                            lineParm = GetLineParameters(fsgwVarConfig.PBXLineVarConfig);
                        }
                        fsgwVarConfig.Detach();
                    }
                    break;

                case ATTPBXConfig.FreeSwitch:
                    {
                        var fsVarConfig = new ATTConfigPBX.FreeSwitch(pbxSerial);
                        ctiParm = GetCTIParameters(fsVarConfig.VarConfig);
                        if (pbxSerial.Guid.Equals(ATGuid.EmptyGuid()))
                        {
                            lineParm = GetLineParameters();
                        }
                        else
                        {
                            lineParm = GetLineParameters(fsVarConfig.PBXLineVarConfig);
                        }
                        fsVarConfig.Detach();
                    }
                    break;

                case ATTPBXConfig.MXP:
                    {
                        var mxpVarConfig = new ATTConfigPBX.MXP(pbxSerial);
                        ctiParm = GetCTIParameters(mxpVarConfig.VarConfig);
                        if (pbxSerial.Guid.Equals(ATGuid.EmptyGuid()))
                        {
                            lineParm = GetLineParameters();
                        }
                        else
                        {
                            lineParm = GetLineParameters(mxpVarConfig.PBXLineVarConfig);
                        }
                        mxpVarConfig.Detach();
                    }
                    break;

                case ATTPBXConfig.DefaultUserPwd:
                    {
                        var defaultuserpwdVarConfig = new ATTConfigPBX.DefaultUserPwd(pbxSerial);
                        ctiParm = GetCTIParameters(defaultuserpwdVarConfig.VarConfig);
                        lineParm = GetLineParameters(defaultuserpwdVarConfig.PBXLineVarConfig);
                        defaultuserpwdVarConfig.Detach();
                    }
                    break;

                case ATTPBXConfig.TelesC5:
                    {
                        var telesc5VarConfig = new ATTConfigPBX.TelesC5(pbxSerial);
                        ctiParm = GetCTIParameters(telesc5VarConfig.VarConfig);
                        lineParm = GetLineParameters(telesc5VarConfig.PBXLineVarConfig);
                        telesc5VarConfig.Detach();
                    }
                    break;

                case ATTPBXConfig.DefaultTR87:
                    {
                        var defaultTR87VarConfig = new ATTConfigPBX.DefaultTR87(pbxSerial);
                        ctiParm = GetCTIParameters(defaultTR87VarConfig.VarConfig);
                        lineParm = GetLineParameters(defaultTR87VarConfig.PBXLineVarConfig);
                        defaultTR87VarConfig.Detach();
                    }
                    break;

                default:
                    {
                        // Config values without a dedicated case fall back to the PBX type. Three
                        // types get their own wrappers; every other type is read directly from the
                        // serial's VarConfig and PBXLineVarConfig without a wrapper.
                        switch (pbxSerial.PBXType)
                        {
                            case ATTPBXType.OpenStage:
                                {
                                    var hipath3000 = new ATTConfigPBX.Hipath3000(pbxSerial);
                                    ctiParm = GetCTIParameters(hipath3000.VarConfig);
                                    lineParm = GetLineParameters(hipath3000.PBXLineVarConfig);
                                    hipath3000.Detach();
                                    break;
                                }

                            case ATTPBXType.OpenScape:
                                {
                                    var openScape = new ATTConfigPBX.OpenScape(pbxSerial);
                                    ctiParm = GetCTIParameters(openScape.VarConfig);
                                    lineParm = GetLineParameters(openScape.PBXLineVarConfig);
                                    openScape.Detach();
                                    break;
                                }

                            case ATTPBXType.OpenScapeOffice:
                                {
                                    var openScapeOffice = new ATTConfigPBX.OpenScapeOffice(pbxSerial);
                                    ctiParm = GetCTIParameters(openScapeOffice.VarConfig);
                                    lineParm = GetLineParameters(openScapeOffice.PBXLineVarConfig);
                                    openScapeOffice.Detach();
                                    break;
                                }

                            default:
                                {
                                    // No wrapper is created on this path, so there is nothing to
                                    // detach.
                                    ctiParm = GetCTIParameters(pbxSerial.VarConfig);
                                    if (pbxSerial.Guid.Equals(ATGuid.EmptyGuid()))
                                    {
                                        lineParm = GetLineParameters();
                                    }
                                    else
                                    {
                                        lineParm = GetLineParameters(pbxSerial.PBXLineVarConfig);
                                    }
                                    break;
                                }
                        }

                        break;
                    }
            }

            // Queue choices are keyed as "containerId|queueId". When containers exist, the first
            // entry pairs two empty guids with the 'no queue selected' label. When GetContainers2
            // returns null or an empty list, the dictionary stays empty and has no such entry.
            var callerIdFlags = new Dictionary<string, string>();
            var containers = Base.CallCenter.CCConfigurationManager.GetContainers2();

            if (containers != null && containers.Count > 0)
            {
                callerIdFlags.Add(Guid.Empty.ToString() + "|" + Guid.Empty.ToString(), Base.ResX.Ids_PBX_FreeSwitchGateway_NoQueueSelected);
                // Only active call-center containers contribute. Dictionary.Add throws
                // ArgumentException if the same container/queue pair appears twice.
                foreach (CCConfigurationContainer container in containers.Where(c => c.IsActiveCallCenter))
                {
                    foreach (CCConfigurationQueue queue in container.Queues)
                        callerIdFlags.Add(container.ID + "|" + queue.ID, queue.Name);
                }
            }

            // Starts with a 'select language' entry under the empty key and a "[sep]" entry with
            // an empty label, ahead of the sorted language list.
            var languagesList = new Dictionary<string, string>
                {
                    { string.Empty, Base.ResX.Ids_PBX_SelectLanguage },
                    { "[sep]", string.Empty }
                };

            // Union compares whole key/value pairs, so an identical pair is dropped. A language
            // that reuses the empty or "[sep]" key with a different label makes ToDictionary throw
            // ArgumentException. The two leading entries stay in front because Union yields the
            // first sequence before the second.
            languagesList = languagesList
                .Union(Base.Language.GetAvailableLanguagesSorted())
                .ToDictionary(k => k.Key, v => v.Value);
            
            // get available adapters for win windump
            var adapters = new ATWinDumpAdapterInfos(LogConfig.Generic);
            // If reloading fails, both adapter dictionaries stay empty and both default indexes
            // stay 0. Each failure is logged, not thrown.
            var adapterMsg = "";
            var wdLoopbackAdapters = new Dictionary<int, string>();
            var wdAdapters = new Dictionary<int, string>();
            int defaultLoopBackAdapterIndex = 0;
            int defaulteStandardAdapterIndex = 0;

            // TryReload reports problems through adapterMsg. The same variable is then passed to
            // both default lookups, so each error log shows whatever the failing call left in it.
            if (adapters.TryReload(ref adapterMsg, null, "windump.exe"))
            {
                // The standard list drops loopback adapters and adapters whose description
                // mentions NdisWan; the loopback list keeps only loopback adapters.
                wdAdapters = FilterAdaptersForSIPLogging(adapters.AdapterList);
                wdLoopbackAdapters = FilterAdaptersForLoopBackLogging(adapters.AdapterList);

                ATWinDumpAdapter defLoopBackAdapter = null;
                ATWinDumpAdapter defStandardAdapter = null;

                // The two default lookups are independent, so a failed loopback lookup does not
                // stop the standard default from being found.
                if (adapters.TryGetDefaultLoopbackAdapter(ref defLoopBackAdapter, ref adapterMsg))
                {
                    // A lookup that succeeds but still yields a null adapter falls back to index
                    // 0.
                    defaultLoopBackAdapterIndex = defLoopBackAdapter?.Index ?? 0;
                }
                else
                {
                    LogConfig.Generic.LOG_ERROR("ATWinDumpAdapterInfos.TryGetDefaultLoopbackAdapter", new ATFormatString($"errorMsg:{adapterMsg}"));
                }
                if (adapters.TryGetDefaultStandardAdapter(ref defStandardAdapter, ref adapterMsg))
                {
                    defaulteStandardAdapterIndex = defStandardAdapter?.Index ?? 0;
                }
                else
                {
                    LogConfig.Generic.LOG_ERROR("ATWinDumpAdapterInfos.TryGetDefaultStandardAdapter", new ATFormatString($"errorMsg:{adapterMsg}"));
                }
            }
            else
            {
                LogConfig.Generic.LOG_ERROR("ATWinDumpAdapterInfos.TryReload", new ATFormatString($"errorMsg:{adapterMsg};"));
            }
            
            // create finally the pbx config
            CFGPBXParam pbxParm = new CFGPBXParam(  pbxSerial.Guid,
                                                    pbxSerial.Name,
                                                    pbxSerial.ModifyTimeStamp,
                                                    pbxSerial.Description,
                                                    pbxConfig,
                                                    (int)pbxSerial.PBXType,
                                                    pbxSerial.HostIPAddress,
                                                    pbxSerial.Port,
                                                    pbxSerial.DialParamGuid,
                                                    (int)pbxSerial.LogMode,
                                                    pbxSerial.LogPath,
                                                    !pbxSerial.Enabled,
                                                    pbxTypeInfoTAPI,
                                                    pbxTypeList,
                                                    pbxTypeHashtable,
                                                    dialParamList,
                                                    ctiParm,
                                                    lineParm,
                                                    fsCallerIdTypeList,
                                                    fsSipGwTypeList,
                                                    fsSipProtocolList,
                                                    pbxSerial.PBXType == ATTPBXType.MXP ? dialParamGuidMobilePBX : dialParamGuidFixNetPBX,
                                                    ATIPServices.FirstLocalIP_v4.ToString(),
                                                    callerIdFlags,
                                                    languagesList,
                                                    Base.Web.UCWebSmartphoneSSLPort,
                                                    Base.Web.UCWebSmartphoneURLExample,
                                                    hasConnectionTest,
                                                    wdAdapters, 
                                                    wdLoopbackAdapters,
                                                    defaulteStandardAdapterIndex,
                                                    defaultLoopBackAdapterIndex,
                                                    GetSatellites(),
                                                    GetSatelliteGuid(pbxSerial),
                                                    GetRtpStartPort(pbxSerial),
                                                    GetRtpEndPort(pbxSerial),
                                                    GetEnableHolePunching(pbxSerial),
                                                    GetLocalAclList(pbxSerial),
                                                    GetWanAclList(pbxSerial),
                                                    GetXccNetworkTraceAdapter(pbxSerial));

            // The retry count is only set when the key exists. Convert.ToInt32 throws
            // FormatException for non-numeric text and gives 0 for a null value.
            if (pbxSerial.VarConfig.ContainsKey("AuthenticationRetryCount"))
            {
                pbxParm.AuthenticationRetryCount = Convert.ToInt32(pbxSerial.VarConfig["AuthenticationRetryCount"]);
            }

            // The redirecting-id label is a resource formatted with the softphone name, so it is
            // built once here and passed on as a finished string.
            string freeSwitchGatewayUseRedirectingId = Base.ResX.Ids_PBX_FreeSwitchGateway_UseRedirectingId(ConfigResX.Ids_Config_AnyDeviceSoftphone);

            // These eight registrations pass only the key, with no label. The registrations after
            // them pair each key with a resource label or an explicit null.
            pbxParm.SetParameterInfo(new ATVisualParameterInfo("SatelliteGuid"));
            pbxParm.SetParameterInfo(new ATVisualParameterInfo("FreeSwitchHostLocalOrLinux"));
            pbxParm.SetParameterInfo(new ATVisualParameterInfo("FreeSwitchRtpStartPort"));
            pbxParm.SetParameterInfo(new ATVisualParameterInfo("FreeSwitchRtpEndPort"));
            pbxParm.SetParameterInfo(new ATVisualParameterInfo("FreeSwitchEnableHolePunching"));
            pbxParm.SetParameterInfo(new ATVisualParameterInfo("FreeSwitchLocalAcls"));
            pbxParm.SetParameterInfo(new ATVisualParameterInfo("FreeSwitchWanAcls"));
            pbxParm.SetParameterInfo(new ATVisualParameterInfo("FreeSwitchNetworkTraceAdapters"));
            pbxParm.SetParameterInfo(new ATVisualParameterInfo("Inactive", Base.ResX.Ids_Deactivated, true));
            pbxParm.SetParameterInfo(new ATVisualParameterInfo("AlcatelBindingHost", Base.ResX.Ids_PBX_Alcatel_Host, false));
            pbxParm.SetParameterInfo(new ATVisualParameterInfo("AlcatelBindingTerminalHost", Base.ResX.Ids_PBX_Alcatel_TerminalHost, false));
            pbxParm.SetParameterInfo(new ATVisualParameterInfo("AlcatelTerminalPwd", Base.ResX.Ids_PBX_Alcatel_TerminalPwd, false));
            pbxParm.SetParameterInfo(new ATVisualParameterInfo("AlcatelTerminalUser", Base.ResX.Ids_PBX_Alcatel_TerminalUser, false));
            pbxParm.SetParameterInfo(new ATVisualParameterInfo("AvayaBindingHost", Base.ResX.Ids_PBX_Avaya_Host, false));
            pbxParm.SetParameterInfo(new ATVisualParameterInfo("AvayaPwd", Base.ResX.Ids_PBX_Avaya_Pwd, false));
            pbxParm.SetParameterInfo(new ATVisualParameterInfo("AvayaSwitchName", Base.ResX.Ids_PBX_Avaya_SwitchName, false));
            pbxParm.SetParameterInfo(new ATVisualParameterInfo("AvayaUser", Base.ResX.Ids_PBX_Avaya_User, false));
            pbxParm.SetParameterInfo(new ATVisualParameterInfo("Binding", Base.ResX.Ids_PBXHostIP, false));
            pbxParm.SetParameterInfo(new ATVisualParameterInfo("CiscoAXLHost", Base.ResX.Ids_PBX_Cisco_AXLHost, false));
            pbxParm.SetParameterInfo(new ATVisualParameterInfo("CiscoAXLPwd", Base.ResX.Ids_PBX_Cisco_AXLPwd, false));
            pbxParm.SetParameterInfo(new ATVisualParameterInfo("CiscoAXLSSL", Base.ResX.Ids_PBX_Cisco_AXLSSL, false));
            pbxParm.SetParameterInfo(new ATVisualParameterInfo("CiscoAXLUser", Base.ResX.Ids_PBX_Cisco_AXLUser, false));
            pbxParm.SetParameterInfo(new ATVisualParameterInfo("CiscoBindingSIPLocal", Base.ResX.Ids_PBX_Cisco_BindingSIPLocal, false));
            pbxParm.SetParameterInfo(new ATVisualParameterInfo("CiscoBindingSIPProxy", Base.ResX.Ids_PBX_Cisco_BindingSIPProxy, false));
            pbxParm.SetParameterInfo(new ATVisualParameterInfo("CiscoSIPLocalCustom", Base.ResX.Ids_PBX_Cisco_SIPLocalCustom, false));
            pbxParm.SetParameterInfo(new ATVisualParameterInfo("CiscoSIPProxyCustom", Base.ResX.Ids_PBX_Cisco_SIPProxyCustom, false));
            // These five B2BUA entries, and only these in the block, get VisualInfo set to None
            // through an object initializer.
            pbxParm.SetParameterInfo(new ATVisualParameterInfo("FreeSwitchGatewayB2BuaEnabled", Base.ResX.Ids_PBX_FreeSwitchGateway_B2BuaEnabled, true) { VisualInfo = ATVisualServices.EnVisualInfo.None});
            pbxParm.SetParameterInfo(new ATVisualParameterInfo("FreeSwitchGatewayB2BuaLocalBinding", Base.ResX.Ids_PBX_FreeSwitchGateway_B2BuaLocalBinding, false) { VisualInfo = ATVisualServices.EnVisualInfo.None });
            pbxParm.SetParameterInfo(new ATVisualParameterInfo("FreeSwitchGatewayB2BuaRemoteBinding", Base.ResX.Ids_PBX_FreeSwitchGateway_B2BuaRemoteBinding, false) { VisualInfo = ATVisualServices.EnVisualInfo.None });
            pbxParm.SetParameterInfo(new ATVisualParameterInfo("FreeSwitchGatewayB2BuaStunServerEnabled", Base.ResX.Ids_PBX_FreeSwitchGateway_B2BuaStunServerEnabled, true) { VisualInfo = ATVisualServices.EnVisualInfo.None });
            pbxParm.SetParameterInfo(new ATVisualParameterInfo("FreeSwitchGatewayB2BuaSipProtocol", Base.ResX.Ids_PBX_FreeSwitchGateway_B2BuaSipProtocol, false) { VisualInfo = ATVisualServices.EnVisualInfo.None });
            pbxParm.SetParameterInfo(new ATVisualParameterInfo("FreeSwitchGatewayBypassMedia", Base.ResX.Ids_PBX_FreeSwitchGateway_BypassMedia, true));
            pbxParm.SetParameterInfo(new ATVisualParameterInfo("FreeSwitchGatewayCallCenterDialInEntries", Base.ResX.Ids_PBX_FreeSwitchGateway_CallCenterDialInEntries, false));
            pbxParm.SetParameterInfo(new ATVisualParameterInfo("FreeSwitchGatewayCallerIdType", Base.ResX.Ids_PBX_FreeSwitchGateway_CallerIdType, true));
            pbxParm.SetParameterInfo(new ATVisualParameterInfo("FreeSwitchGatewayConferenceDialInEntries", Base.ResX.Ids_PBX_FreeSwitchGateway_ConferenceDialInEntries, false));
            pbxParm.SetParameterInfo(new ATVisualParameterInfo("FreeSwitchGatewayConferenceUseInBandDtmf", Base.ResX.Ids_PBX_FreeSwitchGateway_ConferenceUseInBandDtmf, true));
            pbxParm.SetParameterInfo(new ATVisualParameterInfo("FreeSwitchGatewayDialInPrefix", Base.ResX.Ids_PBX_FreeSwitchGateway_DialInPrefix, false));
            pbxParm.SetParameterInfo(new ATVisualParameterInfo("FreeSwitchGatewayDiversionPattern", Base.ResX.Ids_PBX_FreeSwitchGateway_DiversionPattern, false));
            pbxParm.SetParameterInfo(new ATVisualParameterInfo("FreeSwitchGatewayGatewayBinding", Base.ResX.Ids_PBX_FreeSwitchGateway_GatewayBinding, false));
            pbxParm.SetParameterInfo(new ATVisualParameterInfo("FreeSwitchGatewayGlobalFmcExt", Base.ResX.Ids_PBX_FreeSwitchGateway_GlobalFmcExt, false));
            pbxParm.SetParameterInfo(new ATVisualParameterInfo("FreeSwitchGatewayIsConferencePermitted", Base.ResX.Ids_PBX_FreeSwitchGateway_IsConferencePermitted, true));
            pbxParm.SetParameterInfo(new ATVisualParameterInfo("FreeSwitchGatewayLocalBinding", Base.ResX.Ids_PBX_FreeSwitchGateway_LocalBinding, false));
            pbxParm.SetParameterInfo(new ATVisualParameterInfo("FreeSwitchGatewaySipProtocol", Base.ResX.Ids_PBX_FreeSwitchGateway_SipProtocol, true));
            pbxParm.SetParameterInfo(new ATVisualParameterInfo("FreeSwitchGatewayType", Base.ResX.Ids_PBX_FreeSwitchGateway_GatewayType, true));
            pbxParm.SetParameterInfo(new ATVisualParameterInfo("FreeSwitchGatewayUseRedirectingId", freeSwitchGatewayUseRedirectingId, true));
            pbxParm.SetParameterInfo(new ATVisualParameterInfo("HostSIPURI", Base.ResX.Ids_PBXSIPURI, false));
            pbxParm.SetParameterInfo(new ATVisualParameterInfo("TCPUserPwdBindingHost", Base.ResX.Ids_PBX_TCPUserPwd_Host, false));
            pbxParm.SetParameterInfo(new ATVisualParameterInfo("TCPUserPwdPwd", Base.ResX.Ids_PBX_TCPUserPwd_Pwd, false));
            pbxParm.SetParameterInfo(new ATVisualParameterInfo("TCPUserPwdUser", Base.ResX.Ids_PBX_TCPUserPwd_User, false));
            pbxParm.SetParameterInfo(new ATVisualParameterInfo("TelesC5BindingSIPLocal", Base.ResX.Ids_PBX_TelesC5_BindingSIPLocal, false));
            pbxParm.SetParameterInfo(new ATVisualParameterInfo("TelesC5BindingSIPProxy", Base.ResX.Ids_PBX_TelesC5_BindingSIPProxy, false));
            pbxParm.SetParameterInfo(new ATVisualParameterInfo("TelesC5SIPAuthenticatePwd", Base.ResX.Ids_PBX_TelesC5_SIPAuthenticatePwd, false));
            pbxParm.SetParameterInfo(new ATVisualParameterInfo("TelesC5SIPAuthenticateUser", Base.ResX.Ids_PBX_TelesC5_SIPAuthenticateUser, false));
            pbxParm.SetParameterInfo(new ATVisualParameterInfo("TelesC5SIPLocalCustom", Base.ResX.Ids_PBX_TelesC5_SIPLocalCustom, false));
            pbxParm.SetParameterInfo(new ATVisualParameterInfo("TelesC5SIPProxyCustom", Base.ResX.Ids_PBX_TelesC5_SIPProxyCustom, false));
            pbxParm.SetParameterInfo(new ATVisualParameterInfo("TelesC5SIPProxySecure", Base.ResX.Ids_PBX_TelesC5_SIPProxySecure, false));
            // The connection test key and the jitter-buffer, connection type and web proxy keys
            // further down pass a null label.
            pbxParm.SetParameterInfo(new ATVisualParameterInfo("IsConnectionTest", null, false));
            pbxParm.SetParameterInfo(new ATVisualParameterInfo("FreeSwitchGatewayTraceWinDumpInterface", Base.ResX.Ids_PBX_FreeSwitchGateway_WinDumpStandardAdapters, false));
            pbxParm.SetParameterInfo(new ATVisualParameterInfo("FreeSwitchGatewayDumpLoopbackInterface", Base.ResX.Ids_PBX_FreeSwitchGateway_WinDumpLoopBackAdapters, false));
            pbxParm.SetParameterInfo(new ATVisualParameterInfo("FreeSwitchGatewayEnableJitterBuffer", null, true));
            pbxParm.SetParameterInfo(new ATVisualParameterInfo("FreeSwitchGatewayEnableConferenceJitterBuffer", null, true));
            pbxParm.SetParameterInfo(new ATVisualParameterInfo("FreeSwitchGatewayJitterBufferInitialSize", null, false));
            pbxParm.SetParameterInfo(new ATVisualParameterInfo("FreeSwitchGatewayJitterBufferMaxSize", null, false));
            pbxParm.SetParameterInfo(new ATVisualParameterInfo("ConnectionType", null, true));
            pbxParm.SetParameterInfo(new ATVisualParameterInfo("WebProxyOverrideEnabled", null, true));

            // don't display DialParam for trunk lines
            ATVisualParameterInfo ParmInfo_DialParam = new ATVisualParameterInfo("DialParam", Base.ResX.Ids_PBXDialParam, true);
            // The DialParam, Name and PbxType infos are built as objects first because their
            // VisualInfo depends on the PBX. They are registered only after the two checks below.
            ATVisualParameterInfo ParmInfo_Name = new ATVisualParameterInfo("Name", Base.ResX.Ids_PBXName, true);
            ATVisualParameterInfo ParmInfo_Type = new ATVisualParameterInfo("PbxType", Base.ResX.Ids_PBXType);

            // Only for the type checked here do DialParam and Name get WriteBack.
            if (pbxSerial.PBXType == ATTPBXType.FreeSwitch)
            {
                ParmInfo_DialParam.VisualInfo = ATVisualServices.EnVisualInfo.WriteBack;
                ParmInfo_Name.VisualInfo = ATVisualServices.EnVisualInfo.WriteBack;
            }

            // PbxType gets WriteBack for any PBX that already has a Guid, and for the four listed
            // types even when the Guid is empty. Example: a PBX of another type with an empty Guid
            // keeps the default VisualInfo, while the same PBX with a non-empty Guid gets
            // WriteBack.
            if (!pbxSerial.Guid.Equals(ATGuid.EmptyGuid()) ||
                pbxSerial.PBXType == ATTPBXType.MXP ||
                pbxSerial.PBXType == ATTPBXType.FreeSwitch ||
                pbxSerial.PBXType == ATTPBXType.FreeSwitchGateway ||
                pbxSerial.PBXType == ATTPBXType.FreeSwitchXcc)
            {
                ParmInfo_Type.VisualInfo = ATVisualServices.EnVisualInfo.WriteBack;
            }

            pbxParm.SetParameterInfo(ParmInfo_DialParam);
            pbxParm.SetParameterInfo(ParmInfo_Name);
            pbxParm.SetParameterInfo(ParmInfo_Type);

            // set additional parms depending on pbxType
            switch (pbxManager.PBXTypeToPBXConfig(pbxSerial.PBXType))
            {
                case ATTPBXConfig.Alcatel:
                    {
                        var alcatelVarConfig = new ATTConfigPBX.AlcateOXE(pbxSerial);
                        pbxParm.AlcatelHost = alcatelVarConfig.HostIPAddress;
                        pbxParm.AlcatelPort = alcatelVarConfig.Port;
                        pbxParm.AlcatelTerminalHost = alcatelVarConfig.TerminalHost;
                        pbxParm.AlcatelTerminalPort = alcatelVarConfig.TerminalPort;
                        pbxParm.AlcatelTerminalPwd = alcatelVarConfig.TerminalPwd;
                        pbxParm.AlcatelTerminalUser = alcatelVarConfig.TerminalUser;
                        alcatelVarConfig.Detach();
                    }
                    break;

                case ATTPBXConfig.Avaya:
                    {
                        var avayaVarConfig = new ATTConfigPBX.AvayaDMCC(pbxSerial);
                        pbxParm.AvayaHost = avayaVarConfig.HostIPAddress;
                        pbxParm.AvayaPort = avayaVarConfig.Port;
                        pbxParm.AvayaPwd = avayaVarConfig.AvayaPwd;
                        pbxParm.AvayaUser = avayaVarConfig.AvayaUser;
                        pbxParm.AvayaSwitchName = avayaVarConfig.AvayaSwitchName;
                        avayaVarConfig.Detach();
                    }
                    break;

                case ATTPBXConfig.BroadWorks:
                    {
                        var broadsoftDlanVarConfig = new ATTConfigPBX.BroadsoftDLAN(pbxSerial);
                        // The user and password go into the shared TCPUserPwd properties, which
                        // the next case and the DefaultUserPwd case also fill.
                        pbxParm.TCPUserPwdUser = broadsoftDlanVarConfig.User;
                        pbxParm.TCPUserPwdPwd = broadsoftDlanVarConfig.Pwd;
                        pbxParm.WebProxyOverrideEnabled = broadsoftDlanVarConfig.IsWebProxyOverrideEnabled;
                        broadsoftDlanVarConfig.Detach();
                    }
                    break;

                case ATTPBXConfig.Innovaphone:
                    {
                        var innovaphoneVarConfig = new ATTConfigPBX.Innovaphone(pbxSerial);
                        pbxParm.TCPUserPwdUser = innovaphoneVarConfig.User;
                        pbxParm.TCPUserPwdPwd = innovaphoneVarConfig.Pwd;
                        // Only this case sets ConnectionType. This case and the one above are the
                        // only ones that set WebProxyOverrideEnabled.
                        pbxParm.ConnectionType = innovaphoneVarConfig.ConnectionType;
                        pbxParm.WebProxyOverrideEnabled = innovaphoneVarConfig.IsWebProxyOverrideEnabled;
                        innovaphoneVarConfig.Detach();
                    }
                    break;

                case ATTPBXConfig.Cisco:
                    {
                        var ciscoVarConfig = new ATTConfigPBX.Cisco(pbxSerial);
                        pbxParm.CiscoAXLHost = ciscoVarConfig.AXLHost;
                        pbxParm.CiscoAXLPwd = ciscoVarConfig.AXLPwd;
                        pbxParm.CiscoAXLSSL = ciscoVarConfig.AXLSSL;
                        pbxParm.CiscoAXLUser = ciscoVarConfig.AXLUser;
                        pbxParm.CiscoIsSIPLocalCustom = ciscoVarConfig.IsSIPLocalCustom;
                        pbxParm.CiscoIsSIPProxyCustom = ciscoVarConfig.IsSIPProxyCustom;
                        pbxParm.CiscoSIPLocalCustom = ciscoVarConfig.SIPLocalCustom;
                        pbxParm.CiscoSIPLocalHost = ciscoVarConfig.SIPLocalHost;
                        // A null or blank port string becomes 0; otherwise Convert.ToInt32 parses
                        // it and throws FormatException for non-numeric text. Example: " " gives 0
                        // and "5060" gives 5060. The proxy port below uses the same rule.
                        pbxParm.CiscoSIPLocalPort = ciscoVarConfig.SIPLocalPort == null || ciscoVarConfig.SIPLocalPort.Trim().Equals(string.Empty) ? 0 : Convert.ToInt32(ciscoVarConfig.SIPLocalPort);
                        pbxParm.CiscoSIPProxyCustom = ciscoVarConfig.SIPProxyCustom;
                        pbxParm.CiscoSIPProxyHost = ciscoVarConfig.SIPProxyHost;
                        pbxParm.CiscoSIPProxyPort = ciscoVarConfig.SIPProxyPort == null || ciscoVarConfig.SIPProxyPort.Trim().Equals(string.Empty) ? 0 : Convert.ToInt32(ciscoVarConfig.SIPProxyPort);
                        ciscoVarConfig.Detach();
                    }
                    break;

                case ATTPBXConfig.FreeSwitchGateway:
                    {
                        var fsgwVarConfig = new ATTConfigPBX.FreeSwitchGateway(pbxSerial);

                        // Copies the gateway settings one to one, except the two trace interfaces,
                        // which can fall back to the default adapters found earlier.
                        pbxParm.FreeSwitchGatewayB2BuaEnabled = fsgwVarConfig.B2BuaEnabled;
                        pbxParm.FreeSwitchGatewayB2BuaLocalIp = fsgwVarConfig.B2BuaLocalIp;
                        pbxParm.FreeSwitchGatewayB2BuaLocalPort = fsgwVarConfig.B2BuaLocalPort;
                        pbxParm.FreeSwitchGatewayB2BuaRemoteIp = fsgwVarConfig.B2BuaRemoteIp;
                        pbxParm.FreeSwitchGatewayB2BuaRemotePort = fsgwVarConfig.B2BuaRemotePort;
                        pbxParm.FreeSwitchGatewayB2BuaStunServerEnabled = fsgwVarConfig.B2BuaStunEnabled;
                        pbxParm.FreeSwitchGatewayB2BuaSipProtocol = fsgwVarConfig.B2BuaSipProtocol;
                        pbxParm.FreeSwitchGatewayBypassMedia = fsgwVarConfig.BypassMedia;
                        pbxParm.FreeSwitchGatewayCallCenterDialInEntriesList = fsgwVarConfig.CallCenterDialInEntries;
                        pbxParm.FreeSwitchGatewayCallerIdType = fsgwVarConfig.CallerIdType;
                        pbxParm.FreeSwitchGatewayConferenceDialInEntriesList = fsgwVarConfig.ConferenceDialInEntries;
                        pbxParm.FreeSwitchGatewayConferenceUseInBandDtmf = fsgwVarConfig.ConferenceUseInBandDtmf;
                        pbxParm.FreeSwitchGatewayDialInPrefix = fsgwVarConfig.DialInPrefix;
                        pbxParm.FreeSwitchGatewayDiversionPattern = fsgwVarConfig.DiversionPattern;
                        pbxParm.FreeSwitchGatewayGatewayHost = fsgwVarConfig.GatewayIPAddress;
                        pbxParm.FreeSwitchGatewayGatewayPort = fsgwVarConfig.GatewayPort;
                        pbxParm.FreeSwitchGatewayGlobalFmcExt = fsgwVarConfig.GlobalFmcExt;
                        pbxParm.FreeSwitchGatewayIsConferencePermitted = fsgwVarConfig.IsConferencePermitted;
                        pbxParm.FreeSwitchGatewayLocalHost = fsgwVarConfig.LocalIPAddress;
                        pbxParm.FreeSwitchGatewayLocalPort = fsgwVarConfig.LocalPort;
                        pbxParm.FreeSwitchGatewaySipProtocol = fsgwVarConfig.SipProtocol;
                        // The stored integer is cast to ATTSipGwType, the same key type as the
                        // gateway type list passed to the constructor.
                        pbxParm.FreeSwitchGatewayType = (ATTSipGwType)fsgwVarConfig.GatewayType;
                        pbxParm.FreeSwitchGatewayUseRedirectingId = fsgwVarConfig.UseRedirectingId;
                        pbxParm.FreeSwitchGatewayVoipCodecList = fsgwVarConfig.SortedVoipCodecs;
                        // A stored interface of 0 is replaced by the default adapter index found
                        // earlier. Example: a stored 0 with default standard adapter 4 gives 4,
                        // and a stored 2 stays 2. If the adapter reload failed, the default is
                        // also 0, so 0 stays.
                        pbxParm.FreeSwitchGatewayTraceWinDumpInterface = (fsgwVarConfig.GwTraceWinDumpInterface == 0) ? defaulteStandardAdapterIndex : fsgwVarConfig.GwTraceWinDumpInterface;
                        pbxParm.FreeSwitchGatewayDumpLoopbackInterface = (fsgwVarConfig.GwTraceWinDumpLoopbackInterface == 0 ) ? defaultLoopBackAdapterIndex : fsgwVarConfig.GwTraceWinDumpLoopbackInterface;
                        pbxParm.FreeSwitchGatewayEnableJitterBuffer = fsgwVarConfig.EnableJitterBuffer;
                        pbxParm.FreeSwitchGatewayEnableConferenceJitterBuffer = fsgwVarConfig.EnableConferenceJitterBuffer;
                        pbxParm.FreeSwitchGatewayJitterBufferInitialSize = fsgwVarConfig.JitterBufferInitialSize;
                        pbxParm.FreeSwitchGatewayJitterBufferMaxSize = fsgwVarConfig.JitterBufferMaxSize;
                        fsgwVarConfig.Detach();
                    }
                    break;

                case ATTPBXConfig.MXP:
                    {
                        var mxpVarConfig = new ATTConfigPBX.MXP(pbxSerial);
                        // In this case, the HostIPAddress and Port that the constructor took from
                        // the serial are overwritten with the wrapper's local address and port.
                        pbxParm.HostIPAddress = mxpVarConfig.LocalIPAddress;
                        pbxParm.Port = mxpVarConfig.LocalPort;
                        pbxParm.MXPCertClientDownload = mxpVarConfig.CertClientDownload;
                        // The download type is derived, not stored: a null or whitespace URL gives
                        // NoDownload, and anything else gives DownloadFromURL.
                        if (mxpVarConfig.CertClientDownload == null || mxpVarConfig.CertClientDownload.Trim().Equals(string.Empty))
                        {
                            pbxParm.MXPCertClientDownloadType = CFGPBXParam.MXPCertClientDownloadTypes.NoDownload;
                        }
                        else
                        {
                            pbxParm.MXPCertClientDownloadType = CFGPBXParam.MXPCertClientDownloadTypes.DownloadFromURL;
                        }
                        pbxParm.MXPCertCryptoVersion = mxpVarConfig.CertCryptoVersion;
                        pbxParm.MXPCertExpirationDays = mxpVarConfig.CertExpirationDays;
                        pbxParm.MXPCertProviderInfo = mxpVarConfig.CertProviderInfo;
                        pbxParm.MXPCertUMTSConnect = mxpVarConfig.CertUMTSConnect;
                        pbxParm.MXPCertUMTSPort = mxpVarConfig.CertUMTSPort;
                        pbxParm.MXPCertWLANConnect = mxpVarConfig.CertWLANConnect;
                        pbxParm.MXPCertWLANPort = mxpVarConfig.CertWLANPort;
                        // The proxy and server flags are true when the matching address string is
                        // non-empty, which requires both address strings to be non-null.
                        pbxParm.MXPConnectionOverProxy = mxpVarConfig.ProxyIPAddress.Length > 0;
                        pbxParm.MXPConnectionOverServer = mxpVarConfig.LocalIPAddress.Length > 0;
                        pbxParm.MXPHostIPAddressPBXToProxy = mxpVarConfig.PublicIPAddress;
                        pbxParm.MXPHostIPAddressProxy = mxpVarConfig.ProxyIPAddress;
                        pbxParm.MXPMinCryptoVersion = mxpVarConfig.MinCryptoVersion;
                        pbxParm.MXPPortPBXToProxy = mxpVarConfig.PublicPort;
                        pbxParm.MXPPortProxy = mxpVarConfig.ProxyPort;
                        pbxParm.MXPUCWebSmartphoneURL = mxpVarConfig.MXPWebLauncherURL;
                        mxpVarConfig.Detach();
                        // add some further params
                        pbxParm.SetParameterInfo(new ATVisualParameterInfo("MXPBindingProxy", Base.ResX.Ids_PBXHostIP + "<br />" + Base.ResX.Ids_PBXHostIPProxy));
                        // These extra keys are registered only in this case. The two binding
                        // labels join two resources with an HTML line break.
                        pbxParm.SetParameterInfo(new ATVisualParameterInfo("MXPBindingPBXToProxy", Base.ResX.Ids_PBXHostIP + "<br />" + Base.ResX.Ids_PBXHostIPPBXToProxy));
                        pbxParm.SetParameterInfo(new ATVisualParameterInfo("MXPCertClientDownload", Base.ResX.Ids_PBXMXPCertClientDownload, false));
                        pbxParm.SetParameterInfo(new ATVisualParameterInfo("MXPCertClientDownloadType", string.Empty, true));
                        pbxParm.SetParameterInfo(new ATVisualParameterInfo("MXPCertCryptoVersion", Base.ResX.Ids_PBXMXPCertCryptoVersion, true));
                        pbxParm.SetParameterInfo(new ATVisualParameterInfo("MXPCertExpirationDays", Base.ResX.Ids_PBXMXPCertExpirationDays, true));
                        pbxParm.SetParameterInfo(new ATVisualParameterInfo("MXPCertProviderInfo", Base.ResX.Ids_PBXMXPCertProviderInfo, true));
                        pbxParm.SetParameterInfo(new ATVisualParameterInfo("MXPCertUMTSBinding", Base.ResX.Ids_PBXHostIP, false));
                        pbxParm.SetParameterInfo(new ATVisualParameterInfo("MXPCertWLANBinding", Base.ResX.Ids_PBXHostIP, false));
                        pbxParm.SetParameterInfo(new ATVisualParameterInfo("MXPConnectionOverServer", Base.ResX.Ids_ParmMXPConnectionOverServer, true));
                        pbxParm.SetParameterInfo(new ATVisualParameterInfo("MXPConnectionOverProxy", Base.ResX.Ids_ParmMXPConnectionOverProxy, true));
                        pbxParm.SetParameterInfo(new ATVisualParameterInfo("MXPMinCryptoVersion", Base.ResX.Ids_PBXMXPMinCryptoVersion, true));
                        pbxParm.SetParameterInfo(new ATVisualParameterInfo("MXPUCWebSmartphoneURL", Base.ResX.Ids_UCWebSmartphoneURL, false));
                    }
                    break;

                case ATTPBXConfig.DefaultUserPwd:
                    {
                        var defaultuserpwdVarConfig = new ATTConfigPBX.DefaultUserPwd(pbxSerial);
                        // Unlike the two user/password cases above, this one also copies host and
                        // port into TCPUserPwdHost and TCPUserPwdPort.
                        pbxParm.TCPUserPwdHost = defaultuserpwdVarConfig.HostIPAddress;
                        pbxParm.TCPUserPwdPort = defaultuserpwdVarConfig.Port;
                        pbxParm.TCPUserPwdPwd = defaultuserpwdVarConfig.Pwd;
                        pbxParm.TCPUserPwdUser = defaultuserpwdVarConfig.User;
                        defaultuserpwdVarConfig.Detach();
                    }
                    break;

                case ATTPBXConfig.TelesC5:
                    {
                        var telesc5VarConfig = new ATTConfigPBX.TelesC5(pbxSerial);
                        pbxParm.TelesC5IsSIPLocalCustom = telesc5VarConfig.IsSIPLocalCustom;
                        pbxParm.TelesC5IsSIPProxyCustom = telesc5VarConfig.IsSIPProxyCustom;
                        pbxParm.TelesC5SIPAuthenticatePwd = telesc5VarConfig.SIPAuthenticatePwd;
                        pbxParm.TelesC5SIPAuthenticateUser = telesc5VarConfig.SIPAuthenticateUser;
                        pbxParm.TelesC5SIPLocalCustom = telesc5VarConfig.SIPLocalCustom;
                        pbxParm.TelesC5SIPLocalHost = telesc5VarConfig.SIPLocalHost;
                        // Same null-or-blank-to-0 rule as the earlier SIP port conversions,
                        // applied to the local port here and to the proxy port below.
                        pbxParm.TelesC5SIPLocalPort = telesc5VarConfig.SIPLocalPort == null || telesc5VarConfig.SIPLocalPort.Trim().Equals(string.Empty) ? 0 : Convert.ToInt32(telesc5VarConfig.SIPLocalPort);
                        pbxParm.TelesC5SIPProxyCustom = telesc5VarConfig.SIPProxyCustom;
                        pbxParm.TelesC5SIPProxyHost = telesc5VarConfig.SIPProxyHost;
                        pbxParm.TelesC5SIPProxyPort = telesc5VarConfig.SIPProxyPort == null || telesc5VarConfig.SIPProxyPort.Trim().Equals(string.Empty) ? 0 : Convert.ToInt32(telesc5VarConfig.SIPProxyPort);
                        pbxParm.TelesC5SIPProxySecure = telesc5VarConfig.SIPProxySecure;
                        telesc5VarConfig.Detach();
                    }
                    break;
            }

            return pbxParm;
        }

        /// <summary>
        /// Builds the standard capture adapter choices from adapters that are not loopback and
        /// whose Description does not contain "NdisWan" in any letter case. They are keyed by Index
        /// and labelled "Name - Description". Example: Index 3, Name "Ethernet", Description "LAN"
        /// gives 3 → "Ethernet - LAN". A null list gives an empty dictionary, and two adapters with
        /// the same Index make ToDictionary throw ArgumentException.
        /// </summary>
        private static Dictionary<int, string> FilterAdaptersForSIPLogging(IReadOnlyList<ATWinDumpAdapter> a_list)
        {
            if (a_list == null)
            {
                return new Dictionary<int, string>();
            }

            var filteredAdapters = a_list.Where(a_adapter => !a_adapter.IsLoopback &&
                                                a_adapter.Description.IndexOf("NdisWan", StringComparison.InvariantCultureIgnoreCase) < 0).ToList();

            if (!filteredAdapters.Any())
            {
                return new Dictionary<int, string>();
            }

            return filteredAdapters.ToDictionary(a_adapter => a_adapter.Index, a_adapter => a_adapter.Name + " - " + a_adapter.Description);
        }

        /// <summary>
        /// Loopback counterpart of the method above. It keeps only adapters with IsLoopback set,
        /// and uses the same key, label format and empty result for a null list.
        /// </summary>
        private static Dictionary<int, string> FilterAdaptersForLoopBackLogging(IReadOnlyList<ATWinDumpAdapter> a_list)
        {
            if (a_list == null)
            {
                return new Dictionary<int, string>();
            }

            var filteredAdapters = a_list.Where(a_adapter => a_adapter.IsLoopback).ToList();

            if (!filteredAdapters.Any())
            {
                return new Dictionary<int, string>();
            }

            return filteredAdapters.ToDictionary(a_adapter => a_adapter.Index, a_adapter => a_adapter.Name + " - " + a_adapter.Description);
        }

        /// <summary>
        /// Creates the generic CFGThreadParam object
        /// </summary>
        /// <param name="a_virtualLine">Virtual line serial</param>
        /// <returns>The object</returns>
        public static CFGVirtualLineParm CreateVirtualLineParm(ATTVirtualLineObjectSerial a_virtualLine)
        {
            // parmType encodes the line kind with offsets. An AnyDevice line that lacks the
            // AnyDeviceLine flag or has a ChildIndex above 0 gets 1000000 plus ChildIndex, a
            // conference line gets 2000000 plus ChildIndex, any other line gets just ChildIndex,
            // and a null line gives 0. Example: AnyDevice with the flag and ChildIndex 2 gives
            // 1000002; with the flag and ChildIndex 0 it falls through to the conference check and
            // gives 0 unless it is a conference line.
            int parmType = 0;

            if (a_virtualLine != null)
            {
                if (a_virtualLine.VirtualLineType == enumVirtualLineType.AnyDevice && (!a_virtualLine.HasFlags(ATTVirtualLineFlags.AnyDeviceLine) || a_virtualLine.ChildIndex > 0))
                {
                    parmType = 1000000 + a_virtualLine.ChildIndex;
                }
                else if (a_virtualLine.HasFlags(ATTVirtualLineFlags.ConferenceLine))
                {
                    parmType = 2000000 + a_virtualLine.ChildIndex;
                }
                else
                {
                    parmType = a_virtualLine.ChildIndex;
                }
            }

            CFGVirtualLineParm lineParm = new CFGVirtualLineParm(parmType);
            // Labels are registered before any value is filled in. The owner open mode choice list
            // holds only the Fix entry.
            lineParm.SetParameterInfo(new ATVisualParameterInfo("m_name", Base.ResX.Ids_VLineDisplayName, true));
            lineParm.SetParameterInfo(new ATVisualParameterInfo("m_assignedUserAfterLogout", Base.ResX.Ids_VLineAssingedUserAfterLogout, false));
            lineParm.SetParameterInfo(new ATVisualParameterInfo("m_displayInTeamAssistent", Base.ResX.Ids_VLineDisplayInTeamAssistent, false));
            lineParm.SetParameterInfo(new ATVisualParameterInfo("m_lineInfo", Base.ResX.Ids_VLineLineInfo, false));
            lineParm.SetParameterInfo(new ATVisualParameterInfo("m_virtualLineOwnerOpenMode", Base.ResX.Ids_VLineOwnerOpenModeList, true));
            lineParm.SetParameterInfo(new ATVisualParameterInfo("m_realLineName", Base.ResX.Ids_VLineRealLineName, false));
            lineParm.VirtualLineOwnerOpenModeList = GetVirtualLineOwnerOpenModeList();

            if (a_virtualLine != null)
            {
                lineParm.Guid = a_virtualLine.Guid;
                lineParm.Name = a_virtualLine.Name;

                // Maps the stored type and open mode onto a CallNumberModes value. Private with
                // Fix gives Fix, Private with LoggedOnUser gives FixAndLoggedOnUser, and Shared
                // with LoggedOnUser or Dynamic gives the mode of the same name. Any other
                // combination, including every AnyDevice line, sets neither
                // VirtualLineOwnerOpenMode nor IsDynamicLine here.
                if (a_virtualLine.VirtualLineType == enumVirtualLineType.Private)
                {
                    lineParm.IsDynamicLine = false;

                    if (a_virtualLine.OwnerOpenMode == ATTVirtualLineOwnerOpenMode.Fix)
                    {
                        lineParm.VirtualLineOwnerOpenMode = (int)CFGVirtualLineParm.CallNumberModes.Fix;
                    }
                    else if (a_virtualLine.OwnerOpenMode == ATTVirtualLineOwnerOpenMode.LoggedOnUser)
                    {
                        lineParm.VirtualLineOwnerOpenMode = (int)CFGVirtualLineParm.CallNumberModes.FixAndLoggedOnUser;
                    }
                }
                else if (a_virtualLine.VirtualLineType == enumVirtualLineType.Shared)
                {
                    lineParm.IsDynamicLine = true;

                    if (a_virtualLine.OwnerOpenMode == ATTVirtualLineOwnerOpenMode.LoggedOnUser)
                    {
                        lineParm.VirtualLineOwnerOpenMode = (int)CFGVirtualLineParm.CallNumberModes.LoggedOnUser;
                    }
                    else if (a_virtualLine.OwnerOpenMode == ATTVirtualLineOwnerOpenMode.Dynamic)
                    {
                        lineParm.VirtualLineOwnerOpenMode = (int)CFGVirtualLineParm.CallNumberModes.Dynamic;
                    }
                }

                lineParm.ModifyTimeStamp = a_virtualLine.ModifyTimeStamp;
                // These two start empty and are only filled when the primary line is found below.
                lineParm.LineInfo = "";
                lineParm.RealLineName = "";
                lineParm.RealLineGuid = a_virtualLine.PrimaryLine;
                lineParm.LineOwnerGuid = a_virtualLine.ParentGuid;
                lineParm.DisplayInTeamAssistent = a_virtualLine.PublicLine;
                // Reflects the Reset flag, which CreateVirtualLineSerial adds back only for the
                // two shared modes.
                lineParm.AssignedUserAfterLogout = a_virtualLine.HasFlags(ATTVirtualLineFlags.Reset);

                // The two flags are set from type and flag independently, so both can be true for
                // the same line.
                lineParm.IsAnyDeviceLine = a_virtualLine.VirtualLineType == enumVirtualLineType.AnyDevice;
                lineParm.IsConferenceLine = a_virtualLine.HasFlags(ATTVirtualLineFlags.ConferenceLine);

                // A non-empty PrimaryLine is looked up by its guid string. When nothing is found,
                // LineInfo and RealLineName stay empty and PbxTypeFromLine is not set. An empty
                // PrimaryLine sets the type to LSCAPI instead.
                if (!a_virtualLine.PrimaryLine.Equals(ATGuid.EmptyGuid()))
                {
                    IATTPBXLineManager pbxLineManager = GetPBXLineManager();

                    ArrayList virtualLines = pbxLineManager.Query(ATTPBXLineQueryParam.Guid, a_virtualLine.PrimaryLine.ToString());

                    if (virtualLines.Count > 0)
                    {
                        // The query returns an untyped ArrayList. Only the first element is used:
                        // it is cast to ATTPBXLineObjectSerial, and its guid is used to ask the
                        // line manager for the PBX type.
                        ATTPBXLineObjectSerial serial = (ATTPBXLineObjectSerial)virtualLines[0];
                        lineParm.LineInfo = serial.LineAddress;
                        lineParm.RealLineName = serial.Name;
                        lineParm.PbxTypeFromLine = pbxLineManager.GetPBXType(serial.Guid);
                    }
                }
                else
                {
                    lineParm.PbxTypeFromLine = ATTPBXType.LSCAPI;
                }
            }
            else
            {
                // A null input yields a blank parameter: empty guids and strings, mode 0, both
                // flags false and LSCAPI as the line type.
                lineParm.Guid = ATGuid.EmptyGuid();
                lineParm.RealLineGuid = ATGuid.EmptyGuid();
                lineParm.Name = "";
                lineParm.LineInfo = "";
                lineParm.RealLineName = "";
                lineParm.VirtualLineOwnerOpenMode = 0;
                lineParm.LineOwnerGuid = ATGuid.EmptyGuid();
                lineParm.DisplayInTeamAssistent = false;
                lineParm.AssignedUserAfterLogout = false;
                lineParm.PbxTypeFromLine = ATTPBXType.LSCAPI;
            }

            return lineParm;
        }

        /// <summary>
        /// Creates the virtual line serial
        /// </summary>
        /// <param name="a_virtualLine">Virtual line param</param>
        /// <param name="a_syncUserNumber">User Number synchonization</param>
        /// <returns>thread serial</returns>
        public static ATTVirtualLineObjectSerial CreateVirtualLineSerial(CFGVirtualLineParm a_virtualLine, bool a_syncUserNumber)
        {
            // Builds a new serial from the edited parameters. Flags are reset to None first, so
            // any flag not added again below is dropped.
            ATTVirtualLineObjectSerial serial = new ATTVirtualLineObjectSerial(a_virtualLine.Guid, a_virtualLine.ModifyTimeStamp);

            serial.ChildIndex = a_virtualLine.ChildIndex;
            serial.Name = a_virtualLine.Name;
            serial.PrimaryLine = a_virtualLine.RealLineGuid;
            serial.VirtualLineFlags = ATTVirtualLineFlags.None;

            // Reverses the mapping in CreateVirtualLineParm. Fix becomes Private/Fix; Dynamic and
            // LoggedOnUser become Shared with the same open mode, plus Reset when
            // AssignedUserAfterLogout is set; FixAndLoggedOnUser becomes Private/LoggedOnUser with
            // AutoAddUser. A mode value outside these four sets no open mode or type here.
            switch ((CFGVirtualLineParm.CallNumberModes)a_virtualLine.VirtualLineOwnerOpenMode)
            {
                // private types
                case CFGVirtualLineParm.CallNumberModes.Fix:
                    serial.OwnerOpenMode = ATTVirtualLineOwnerOpenMode.Fix;
                    serial.VirtualLineType = enumVirtualLineType.Private;
                    // Assigning instead of adding replaces the whole flag set, as the AutoAddUser
                    // assignment below also does. This is why SyncUserNumber is added after the
                    // switch and not before.
                    serial.VirtualLineFlags = ATTVirtualLineFlags.None;
                    break;

                // shared types...
                case CFGVirtualLineParm.CallNumberModes.Dynamic:
                    serial.OwnerOpenMode = ATTVirtualLineOwnerOpenMode.Dynamic;
                    serial.VirtualLineType = enumVirtualLineType.Shared;

                    if (a_virtualLine.AssignedUserAfterLogout)
                    {
                        serial.AddFlags(ATTVirtualLineFlags.Reset);
                    }
                    break;

                case CFGVirtualLineParm.CallNumberModes.LoggedOnUser:
                    serial.OwnerOpenMode = ATTVirtualLineOwnerOpenMode.LoggedOnUser;
                    serial.VirtualLineType = enumVirtualLineType.Shared;

                    if (a_virtualLine.AssignedUserAfterLogout)
                    {
                        serial.AddFlags(ATTVirtualLineFlags.Reset);
                    }
                    break;

                case CFGVirtualLineParm.CallNumberModes.FixAndLoggedOnUser:
                    serial.OwnerOpenMode = ATTVirtualLineOwnerOpenMode.LoggedOnUser;
                    serial.VirtualLineType = enumVirtualLineType.Private;
                    serial.VirtualLineFlags = ATTVirtualLineFlags.AutoAddUser;
                    break;
            }

            // Added after the switch, so the flag assignments in the Fix and FixAndLoggedOnUser
            // cases cannot clear it.
            if (a_syncUserNumber)
            {
                serial.AddFlags(ATTVirtualLineFlags.SyncUserNumber);
            }
            serial.ParentGuid = a_virtualLine.LineOwnerGuid;
            serial.PublicLine = a_virtualLine.DisplayInTeamAssistent;

            return serial;
        }

        /// <summary>
        /// Keys shared by CreateGenericParm and GetCFGLineParm. Both sides must use the same
        /// constant for a value to survive the round trip.
        /// </summary>
        internal static class GenericParamNames
        {
            internal const string Name = "Name";
            internal const string AddressDID = "AddressDID";
            internal const string PBXGuid = "PBXGuid";
            internal const string DialParamGuid = "DialParamGuid";
            internal const string Computer = "Computer";
            internal const string ModifyTimeStamp = "ModifyTimeStamp";
            internal const string Active = "Active";
            internal const string ExtendedSettings = "ExtendedSettings";
            internal const string LineSettingGuid = "LineSettingGuid";
        }

        /// <summary>
        /// Creates the CFGLineParam from a given generic client param 
        /// </summary>
        /// <param name="a_genericParm">The generic param</param>
        /// <returns></returns>
        internal static CFGLineParam GetCFGLineParm(ATVisualParamGeneric a_genericParm)
        {
            // Reads the values back by the GenericParamNames keys, with the guid reset to empty
            // and the three choice lists left empty. The three guids are rebuilt from their string
            // form. The casts to DateTime, bool and DataSet throw InvalidCastException if a stored
            // value has another type, and a null string value fails at ToString.
            CFGLineParam lineParam = new CFGLineParam(
               ATGuid.EmptyGuid(),
               a_genericParm.GetParamValue(GenericParamNames.Name).ToString(),
               (DateTime)a_genericParm.GetParamValue(GenericParamNames.ModifyTimeStamp),
               a_genericParm.GetParamValue(GenericParamNames.AddressDID).ToString(),
               new ATGuid(a_genericParm.GetParamValue(GenericParamNames.PBXGuid).ToString()),
               new ATGuid(a_genericParm.GetParamValue(GenericParamNames.DialParamGuid).ToString()),
               new ATGuid(a_genericParm.GetParamValue(GenericParamNames.LineSettingGuid).ToString()),
               a_genericParm.GetParamValue(GenericParamNames.Computer).ToString(),
               (bool)a_genericParm.GetParamValue(GenericParamNames.Active),
               (DataSet)a_genericParm.GetParamValue(GenericParamNames.ExtendedSettings),
               new ListDictionary(),
               new ArrayList(),
               new ListDictionary());

            return lineParam;
        }

        /// <summary>
        /// Gets an additional dateset to show for this cti
        /// </summary>
        /// <param name="a_varConfig">The parameters of this cti</param>
        /// <param name="excludedKeys">Keys to exclude</param>
        /// <returns>The dataset</returns>
        internal static DataSet GetCTIParameters(ATStringDictionary a_varConfig, string[] excludedKeys = null)
        {
            // Starts from the default extended-settings DataSet and adds one row per VarConfig key
            // to its ExtendedSettings table, skipping keys listed in excludedKeys. A null
            // a_varConfig returns the default set with no added rows.
            DataSet ext = ATExtendedSettingsFactory.CreateDefaultExtendedSettings(null);

            if (a_varConfig != null)
            {
                foreach (string key in a_varConfig.Keys)
                {
                    if (excludedKeys == null || !excludedKeys.Contains(key))
                    {
                        DataRow row = ext.Tables["ExtendedSettings"].NewRow();
                        row["Selected"] = false;
                        // Each row gets a new ObjectID and the empty guid as ParentID, so it
                        // belongs to no line setting; GetLineParameters(ATArrayList) uses the
                        // owning setting's guid instead. Key and value go into columns 4 and 5 by
                        // position, so this depends on the column order of the ExtendedSettings
                        // table.
                        row["ObjectID"] = ATGuid.NewGuid().ToString();
                        row["ParentID"] = ATGuid.EmptyGuid().ToString();
                        row["ObjectType"] = "CTIParameter";
                        row[4] = key;
                        row[5] = a_varConfig[key];
                        ext.Tables["ExtendedSettings"].Rows.Add(row);
                    }
                }
            }

            // AcceptChanges commits the added rows, so the DataSet reports no pending changes
            // until it is edited.
            ext.AcceptChanges();

            return ext;
        }

        /// <summary>
        /// Gets an empty lineparameters set
        /// </summary>
        /// <returns>the parameter set</returns>
        private static DataSet GetLineParameters()
        {
            // Placeholder used for a PBX with an empty Guid. It holds a LineSettings table with
            // one unselected standard row (empty guids, no description, the current time) and adds
            // no key/value rows to ExtendedSettings.
            DataSet ext = ATExtendedSettingsFactory.CreateDefaultExtendedSettings(null);
            DataTable dt = new DataTable("LineSettings");

            dt.Columns.Add(new DataColumn("Selected", Type.GetType("System.Boolean")));
            dt.Columns.Add(new DataColumn("ObjectID", Type.GetType("System.String")));
            dt.Columns.Add(new DataColumn("ParentID", Type.GetType("System.String")));
            dt.Columns.Add(new DataColumn("ObjectType", Type.GetType("System.String")));
            // The name and description column headers are resource strings that vary with the
            // language, so rows are filled by column index, not by name.
            dt.Columns.Add(new DataColumn(Base.ResX.Ids_Name, Type.GetType("System.String")));
            dt.Columns.Add(new DataColumn(Base.ResX.Ids_Description, Type.GetType("System.String")));
            // This overload adds a ModifyTime column that the overload for stored settings lacks,
            // so the two LineSettings tables differ in shape.
            dt.Columns.Add(new DataColumn("ModifyTime", Type.GetType("System.DateTime")));

            DataRow row = dt.NewRow();
            row[0] = false;
            row[1] = ATGuid.EmptyGuid();
            row[2] = ATGuid.EmptyGuid();
            row[3] = "LineParameter";
            row[4] = Base.ResX.Ids_LineSettingsStandard;
            row[5] = "";
            row[6] = System.DateTime.Now;
            dt.Rows.Add(row);

            ext.Tables.Add(dt);

            ext.AcceptChanges();

            return ext;
        }

        /// <summary>
        /// Gets an additional dataset with parameters for the made item
        /// </summary>
        /// <param name="a_parmList">Col with the parameter serials for this cti</param>
        /// <returns>The dataset</returns>
        private static DataSet GetLineParameters(ATArrayList a_parmList)
        {
            // Builds one LineSettings row per stored line setting and one ExtendedSettings row per
            // key of its VarConfig, linking each key row to its setting by using the setting's
            // guid as ParentID. Example: a setting with two keys gives one LineSettings row and
            // two ExtendedSettings rows that share its guid as ParentID.
            DataSet ext = ATExtendedSettingsFactory.CreateDefaultExtendedSettings(null);
            DataTable dt = new DataTable("LineSettings");

            dt.Columns.Add(new DataColumn("Selected", Type.GetType("System.Boolean")));
            dt.Columns.Add(new DataColumn("ObjectID", Type.GetType("System.String")));
            dt.Columns.Add(new DataColumn("ParentID", Type.GetType("System.String")));
            dt.Columns.Add(new DataColumn("ObjectType", Type.GetType("System.String")));
            dt.Columns.Add(new DataColumn(Base.ResX.Ids_Name, Type.GetType("System.String")));
            dt.Columns.Add(new DataColumn(Base.ResX.Ids_Description, Type.GetType("System.String")));
            ext.Tables.Add(dt);

            // The ATArrayList is cast to ArrayList, and foreach casts each element to
            // ATTVarConfigObjectSerial. An element of another type throws InvalidCastException,
            // and a null list throws when the loop starts.
            foreach (ATTVarConfigObjectSerial parm in (ArrayList)a_parmList)
            {
                DataRow row = ext.Tables["LineSettings"].NewRow();
                row[0] = false;
                row[1] = parm.Guid.ToString();
                row[2] = ATGuid.EmptyGuid().ToString();
                row[3] = "LineParameter";
                row[4] = parm.Name;
                row[5] = parm.Description;
                ext.Tables["LineSettings"].Rows.Add(row);

                // lineparameters
                foreach (string key in parm.VarConfig.Keys)
                {
                    DataRow row2 = ext.Tables["ExtendedSettings"].NewRow();
                    row2["Selected"] = false;
                    row2["ObjectID"] = ATGuid.NewGuid().ToString();
                    row2["ParentID"] = parm.Guid.ToString();
                    row2["ObjectType"] = "CTIParameter";
                    row2[4] = key;
                    row2[5] = parm.VarConfig[key];
                    ext.Tables["ExtendedSettings"].Rows.Add(row2);
                }
            }

            ext.AcceptChanges();

            return ext;
        }

        /// <summary>
        /// Gets the pbx line manager
        /// </summary>
        /// <returns>The manager class</returns>
        private static IATTPBXLineManager GetPBXLineManager()
        {
            // Returns the PBX line manager, or null when no telephony config manager is available.
            IATTConfigManager configManager = ConfigVisTelephonyServices.GetTelephonyConfigManager();

            if (configManager != null)
            {
                return configManager.PBXLineManager;
            }

            return null;
        }

        /// <summary>
        /// Gets the virtual line mode index pairs
        /// </summary>
        /// <returns>hastable with the pairs</returns>
        private static Hashtable GetVirtualLineOwnerOpenModeList()
        {
            // The owner open mode choice offered to the view has only the Fix entry, keyed by its
            // integer value.
            Hashtable vlineModeList = new Hashtable();

            vlineModeList.Add((int)CFGVirtualLineParm.CallNumberModes.Fix, Base.ResX.Ids_LineOwnerOpenModeFix);

            return vlineModeList;
        }

        /// <summary>
        /// Updates the virtual line serial
        /// </summary>
        /// <param name="a_virtualLineSerial">Virtual line serial</param>
        /// <param name="a_virtualLine">Virtual line param</param>
        /// <param name="a_syncUserNumber">User Number synchonization</param>
        /// <param name="a_dynamicLine">Is a dynamic line or not</param>
        /// <returns>The serial</returns>
        public static ATTVirtualLineObjectSerial UpdateVirtualLineSerial(ATTVirtualLineObjectSerial a_virtualLineSerial, CFGVirtualLineParm a_virtualLine, bool a_syncUserNumber, bool a_dynamicLine)
        {
            // A dynamic line never keeps the user number sync flag, whatever the caller passes.
            if (a_dynamicLine)
            {
                a_syncUserNumber = false;
            }

            // Changes the given serial in place and returns the same instance.
            a_virtualLineSerial.ChildIndex = a_virtualLine.ChildIndex;
            a_virtualLineSerial.Name = a_virtualLine.Name;
            a_virtualLineSerial.PrimaryLine = a_virtualLine.RealLineGuid;

            if (a_dynamicLine)
            {
                // Only a Private or Unused line is converted; a line that is already Shared keeps
                // its open mode and conflict settings. Conversion sets Dynamic mode and
                // query-no/monitor-yes for used lines, and ORs IgnoreReservation into all four
                // open-conflict settings while keeping their other bits.
                if (a_virtualLineSerial.VirtualLineType == enumVirtualLineType.Private || a_virtualLineSerial.VirtualLineType == enumVirtualLineType.Unused)
                {
                    a_virtualLineSerial.VirtualLineType = enumVirtualLineType.Shared;
                    a_virtualLineSerial.OwnerOpenMode = ATTVirtualLineOwnerOpenMode.Dynamic;
                    a_virtualLineSerial.ConflictUsedLines = ATTConflictUsedLines.QueryNo | ATTConflictUsedLines.MonitorYes;
                    a_virtualLineSerial.ConflictOpenLocalSameUser |= ATTConflictVirtualLineOpen.IgnoreReservation;
                    a_virtualLineSerial.ConflictOpenSameUser |= ATTConflictVirtualLineOpen.IgnoreReservation;
                    a_virtualLineSerial.ConflictOpenLocalOtherUser |= ATTConflictVirtualLineOpen.IgnoreReservation;
                    a_virtualLineSerial.ConflictOpenOtherUser |= ATTConflictVirtualLineOpen.IgnoreReservation;
                }
            }
            else
            {
                // Reverse conversion for Shared or Unused lines: Fix mode, no used-line conflict
                // handling, and IgnoreReservation cleared in the four open-conflict settings while
                // their other bits stay. A line that is already Private is left as it is.
                if (a_virtualLineSerial.VirtualLineType == enumVirtualLineType.Shared || a_virtualLineSerial.VirtualLineType == enumVirtualLineType.Unused)
                {
                    a_virtualLineSerial.VirtualLineType = enumVirtualLineType.Private;
                    a_virtualLineSerial.OwnerOpenMode = ATTVirtualLineOwnerOpenMode.Fix;
                    a_virtualLineSerial.ConflictUsedLines = ATTConflictUsedLines.None;
                    a_virtualLineSerial.ConflictOpenLocalSameUser &= ~ATTConflictVirtualLineOpen.IgnoreReservation;
                    a_virtualLineSerial.ConflictOpenSameUser &= ~ATTConflictVirtualLineOpen.IgnoreReservation;
                    a_virtualLineSerial.ConflictOpenLocalOtherUser &= ~ATTConflictVirtualLineOpen.IgnoreReservation;
                    a_virtualLineSerial.ConflictOpenOtherUser &= ~ATTConflictVirtualLineOpen.IgnoreReservation;
                }
            }

            // Unlike CreateVirtualLineSerial, which only ever adds the flag, this removes it when
            // sync is not requested, so an existing sync flag is cleared on update.
            if (a_syncUserNumber)
            {
                a_virtualLineSerial.AddFlags(ATTVirtualLineFlags.SyncUserNumber);
            }
            else
            {
                a_virtualLineSerial.RemoveFlags(ATTVirtualLineFlags.SyncUserNumber);
            }

            a_virtualLineSerial.ParentGuid = a_virtualLine.LineOwnerGuid;
            a_virtualLineSerial.PublicLine = a_virtualLine.DisplayInTeamAssistent;

            return a_virtualLineSerial;
        }
    }

    #endregion public functions
}
