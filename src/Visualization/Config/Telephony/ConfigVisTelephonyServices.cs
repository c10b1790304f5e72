/*
 * Builds the objects that the telephony configuration views display, such as line, PBX,
 * dial-parameter, satellite and mobile-control-device resources, filters and action managers, and
 * fills in their live state. All members are static and work through one lazily created telephony
 * config manager, which also sends change events back into this class. Several static tables cache
 * PBX names and types, dial-parameter names and line addresses so that resources can show names
 * instead of GUIDs; the change handler reloads or trims them. The mobile devices built by the
 * container query are stored so that later single-object lookups return the same instance.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

using CALBEREL.Atlas.Config;
using CALBEREL.Atlas.Config.Base;
using CALBEREL.Atlas.Directory;
using CALBEREL.Atlas.Security;
using CALBEREL.Atlas.Telephony;
using CALBEREL.Atlas.Telephony.Config;
using CALBEREL.Atlas.Telephony.Config.ATTConfigPBX;
using CALBEREL.Atlas.Telephony.Config.MXP;
using CALBEREL.Atlas.Telephony.Config.Queue;
using CALBEREL.Atlas.Visualization;
using CALBEREL.Atlas.User;
using CALBEREL.Atlas.Visualization.Config.Log;

namespace CALBEREL.Atlas.Visualization.Config.Telephony
{
    /// <summary>
    /// Static-only service: the private constructor blocks instances, and every cache below lives
    /// for the whole process and is shared by all callers.
    /// </summary>
    public class ConfigVisTelephonyServices
    {
        /// <summary>
        /// Dial-parameter GUID (as ATGuid) to display name; filled on first use by
        /// RefreshDialParamLookUp and rebuilt whole when dial parameters change.
        /// </summary>
        private static System.Collections.Hashtable m_dialParamNameLookup = System.Collections.Hashtable.Synchronized(new System.Collections.Hashtable()); //with guid as key
        /// <summary>
        /// Line GUID, stored as a string, to line address; filled once in full, then extended line
        /// by line on cache misses and by change events.
        /// </summary>
        private static System.Collections.Hashtable m_lineAddressLookUp = System.Collections.Hashtable.Synchronized(new System.Collections.Hashtable());
        /// <summary>
        /// Set by GetLineAddress before its first full load, so that full load runs at most once
        /// per process.
        /// </summary>
        private static bool m_lineAddressLookUpInitialized = false;
        /// <summary>
        /// PBX line manager kept after the first address refresh so later refreshes skip the config
        /// manager lookup.
        /// </summary>
        private static CALBEREL.Atlas.Telephony.Config.IATTPBXLineManager m_pbxLineManager = null;
        /// <summary>
        /// PBX GUID to PBX name, replaced as a whole by RefreshPBXLookUp.
        /// </summary>
        private static System.Collections.Hashtable m_pbxNameLookup = System.Collections.Hashtable.Synchronized(new System.Collections.Hashtable());
        /// <summary>
        /// PBX GUID to ATTPBXType, used by GetPBXType and the IsPbx checks; RefreshPBXLookUp and
        /// those checks both replace it as a whole.
        /// </summary>
        private static System.Collections.Hashtable m_pbxTypeIntLookup = System.Collections.Hashtable.Synchronized(new System.Collections.Hashtable());
        /// <summary>
        /// Mobile control devices from the last container query, keyed by certificate GUID;
        /// GetResource serves single objects from it.
        /// </summary>
        private static System.Collections.Hashtable mobileDevices = System.Collections.Hashtable.Synchronized(new System.Collections.Hashtable());

        //-----------------------------------------------------------------------------
        private static ATTConfigManager m_telConfigManager = null;

        #region Constructor
        //-----------------------------------------------------------------------------
        private ConfigVisTelephonyServices()
        {
        }
        #endregion

        #region Methods
        //-----------------------------------------------------------------------------
        public static void ClearCert(ATGuidCollection a_guidColl, bool a_throwException)
        {
            // With a_throwException false, any failure here, including a missing telephony module
            // or a false result, is swallowed and the caller gets no signal.
            try
            {
                IATTMXPSettingsManager attMXPSettingsManager = ConfigVisTelephonyServices.GetTelephonyConfigManager().MXPSettingsManager;
                bool result = attMXPSettingsManager.ClearCert(a_guidColl);
                // A false result is turned into an exception so that the catch below applies the
                // same throw-or-swallow rule as for real failures.
                if (!result)
                    throw new Exception(ResX.Ids_ExceptionCantClearCertificate);
            }
            catch (Exception)
            {
                if (a_throwException)
                    throw;
            }
        }

        //-----------------------------------------------------------------------------
        public static IATVisualFilter CreateLineContainerFilter()
        {
            // The dictionary keys are the names the view uses to address each element; the first
            // argument of CreateFilterElement is the attribute that is matched.
            Dictionary<string, IATVisualFilterElement> filterElements = new Dictionary<string, IATVisualFilterElement>();

            List<ATVisualFilterService.Operators> opFullTextSearchList = new List<ATVisualFilterService.Operators>();
            opFullTextSearchList.Add(ATVisualFilterService.Operators.FullTextSearch);
            // Full-text search on the XML attribute "name" of a line.
            IATVisualFilterElement filterElementName = ATVisualFilterFactory.CreateFilterElement("name", "Leitungsname", opFullTextSearchList, ATVisualFilterFactory.FilterElementType.XMLAttribute);
            filterElements.Add("Name", filterElementName);

            List<ATVisualFilterService.Operators> opEqualsList = new List<ATVisualFilterService.Operators>();
            opEqualsList.Add(ATVisualFilterService.Operators.Equals);
            // Exact match on the line's PBX GUID, read from the directory (LDAP) attribute, so the
            // view can limit lines to one PBX.
            IATVisualFilterElement filterElementPBXGuid = ATVisualFilterFactory.CreateFilterElement("calberelAtlasPBXLine_PBXGuid", "PBXGuid", opEqualsList, ATVisualFilterFactory.FilterElementType.LdapAttribute);
            filterElements.Add("PBXGuid", filterElementPBXGuid);

            IATVisualFilter filter = ATVisualFilterFactory.CreateFilter("PBX.Container.Line", filterElements);

            return filter;
        }

        //-----------------------------------------------------------------------------
        public static IATVisualFilter CreateMobileControlDeviceContainerFilter()
        {
            // Only one element, a full-text search; its member name is the one
            // CreateMobileControlDeviceContainerResources looks for when it reads the filter back.
            Dictionary<string, IATVisualFilterElement> filterElements = new Dictionary<string, IATVisualFilterElement>();
            //
            List<ATVisualFilterService.Operators> opFullTextSearchList = new List<ATVisualFilterService.Operators>(new ATVisualFilterService.Operators[] { ATVisualFilterService.Operators.FullTextSearch });
            // The member name is also the dictionary key, so the element can be found both ways;
            // the empty label gives it no display caption.
            filterElements.Add("Filter.MobileControlDeviceContainer.Fulltext", ATVisualFilterFactory.CreateFilterElement("Filter.MobileControlDeviceContainer.Fulltext", string.Empty, opFullTextSearchList, ATVisualFilterFactory.FilterElementType.XMLAttribute));
            //
            IATVisualFilter filter = ATVisualFilterFactory.CreateFilter("MobileControlDeviceContainer.ObjectType", filterElements);
            return filter;
        }

        //-----------------------------------------------------------------------------
        public static ATVisualTransportContainer CreateMobileControlDeviceContainerResources(string parentID,
            IATVisualFilter filter)
        {
            // The whole rebuild runs under this lock, so GetResource, which takes the same lock,
            // never sees a half-filled device table.
            lock (ConfigVisTelephonyServices.mobileDevices)
            {
                // The table is emptied first so it holds only the devices of this query; an object
                // from an earlier query is no longer found after a rebuild.
                ConfigVisTelephonyServices.mobileDevices.Clear();

                ATVisualResourceCollection deviceResources = new ATVisualResourceCollection();

                IATTConfigManager attConfigManager = ConfigVisTelephonyServices.GetTelephonyConfigManager();
                IATTMXPSettingsManager attMXPSettingsManager = attConfigManager.MXPSettingsManager;
                IATUserManager userManager = CALBEREL.Atlas.Config.Base.User.UserManager;

                // Stays null when there is no filter or no usable full-text element;
                // ATSearchString is then built from null.
                string strFilterFulltext = null;

                if (filter != null)
                {
                    // Only the element whose member name matches the full-text name is used; if
                    // several match, the last non-empty value wins.
                    IATVisualFilterElement[] filterElements = filter.GetFilterElements();
                    if (filterElements != null && filterElements.Length > 0)
                        foreach (IATVisualFilterElement filterElement in filterElements)
                            if (filterElement.FilterValue != null)
                            {
                                // Asterisks are stripped, so the search is plain substring text: "
                                // *Mei* " becomes "Mei", and a value of only "*" becomes empty and
                                // is ignored.
                                string fv = Convert.ToString(filterElement.FilterValue).Trim().Replace("*", string.Empty);
                                if (!fv.Equals(string.Empty))
                                {
                                    string fme = filterElement.MemberName;
                                    if (fme == "Filter.MobileControlDeviceContainer.Fulltext")
                                        strFilterFulltext = fv;
                                }
                            }
                }

                // Certificate states are brought up to date for all users and PBXs before the
                // query below, so the listed states are current.
                attMXPSettingsManager.UpdateCertStatus(null, null);

                // Nulls for owner, PBX and state fetch every certificate.
                var cfgCertInfoPack = attMXPSettingsManager.QueryCertInfoByOwner(null, null, null);
                var strFilterFulltextAsSearchString = new ATSearchString(strFilterFulltext);

                foreach (var certItem in cfgCertInfoPack)
                {
                    // A plain CFGMobileControlDevice, not a CFGMobileControlDeviceParam, so the
                    // init call skips the per-certificate status update and the log statistics and
                    // fills only the list fields.
                    CFGMobileControlDevice cfgMobileControlDevice = new CFGMobileControlDevice();
                    string line = string.Empty, userFirstName = string.Empty, userLastName = string.Empty, userLastDeviceFirstName = string.Empty, userLastDeviceLastName = string.Empty;

                    // Besides filling the device, the call returns the name parts and the line
                    // text that the full-text filter below is checked against.
                    InitMobileControlDeviceFromTMXPCertItem(attMXPSettingsManager, userManager, cfgMobileControlDevice, certItem,
                        out line, out userFirstName, out userLastName, out userLastDeviceFirstName, out userLastDeviceLastName);

                    // The search text is matched against owner and last-device user names and the
                    // line address; the second argument is passed as null.
                    if (strFilterFulltextAsSearchString.Check(new string[] { userFirstName, userLastDeviceFirstName, userLastName, userLastDeviceLastName, line }, null))
                    {
                        ATVisualResource visobj = new ATVisualResource(
                            cfgMobileControlDevice.Info, /* ATVisualObject.DisplayName */
                            "", /* ATVisualObject.Description */
                            parentID, /* ATVisualObject.VisParentID */
                            certItem.Guid, /* ATVisualObject.VisID */
                            "MobileControlDevice.ObjectType", /* ATVisualObject.VisObjectType */
                            ActionManagerMobileControlDevice.Instance /* IATVisualActionManager */,
                            null /* ATVisualObject.ObjectData */
                        );
                        // The device data is attached after construction rather than through the
                        // constructor argument, which is passed as null.
                        visobj.ObjectData = cfgMobileControlDevice;

                        // The caller gets a clone while the table keeps the original, so changes
                        // made to returned objects do not reach the cached instance GetResource
                        // hands out.
                        deviceResources.Add(visobj.Clone());
                        // Add expects each certificate GUID only once per rebuild; the Clear above
                        // makes this hold across calls.
                        ConfigVisTelephonyServices.mobileDevices.Add(certItem.Guid, visobj);
                    }
                }

                ATVisualTransportContainer resContainer = new ATVisualTransportContainer(deviceResources);

                return resContainer;
            }
        }

        //-----------------------------------------------------------------------------
        public static ATVisualTransportContainer CreateSatellitesContainerResources()
        {
            // Unlike the mobile devices, satellite resources are built fresh on each call and not
            // cached, so GetResource has nothing to return for them.
            ATVisualResourceCollection deviceResources = new ATVisualResourceCollection();

            var oSatelliteManager = CALBEREL.Atlas.Config.Base.Satellite.SatelliteManager;

            // The factory turns each satellite GUID into the parameter object the views edit; it
            // reads through the same satellite manager that supplies the GUIDs.
            var paramFac = new CALBEREL.Atlas.Config.Telephony.Visualisation.ParamObjectFactorySatellite(oSatelliteManager);

            foreach (ATGuid oSatellitGuid in oSatelliteManager.GetSatellites())
            {
                // Display name and description are left empty; the view takes what it shows from
                // ObjectData. The parent ID is a fixed container ID rather than a parameter.
                ATVisualResource visobj = new ATVisualResource(
                    string.Empty,  /* ATVisualObject.DisplayName */
                    string.Empty, /* ATVisualObject.Description */
                    "00000000-0000-0000-0001-000000000257", /* ATVisualObject.VisParentID */
                    oSatellitGuid.ToString(), /* ATVisualObject.VisID */
                    "Satellite.ObjectType", /* ATVisualObject.VisObjectType */
                    ConfigVisTelephonyServices.GetObject("ActionManager.Satellite") as IATVisualActionManager
                );
                // The parameter object is attached after construction because this constructor
                // overload takes no object data.
                visobj.ObjectData = paramFac.CreateParamFromSatellite(oSatellitGuid);

                deviceResources.Add(visobj);
            }

            ATVisualTransportContainer resContainer = new ATVisualTransportContainer(deviceResources);

            return resContainer;
        }

        //-----------------------------------------------------------------------------
        public static ATVisualResource CreateVisualResource(
            string           a_className,
            ATDirectoryObject a_dictObj,
            string           a_DisplayName,
            string           a_Description,
            string           a_ParentGuid, // DictObj.Properties[ATConfigProperty.ObjectGuid]
            string           a_ObjectGuid, // DictObj.Properties[ATConfigProperty.ObjectGuid]
            string           a_objectType  // ATVisualResource.VisObjectType
        )
        {
            // Stays null for any class name not handled below and whenever reading an object is
            // denied, so callers must skip null results.
            ATVisualResource visobj = null;
            switch (a_className)
            {

                // Line objects need the PBX GUID and dial-parameter GUID properties; Values[0] of
                // each is read without a check, so both must be present.
                case "calberelAtlasPBXLine":
                    {
                        try
                        {
                            visobj = new ATVisualResource(
                                a_DisplayName,
                                a_Description,
                                a_ParentGuid,
                                a_ObjectGuid,
                                a_objectType,
                                ActionManagerLine.Instance /* IATVisualActionManager */
                            );

                            // The line's PBX GUID feeds the PBX name and TAPI lookups used for the
                            // line data.
                            ATGuid pbxGuid = new ATGuid(a_dictObj.Properties["calberelAtlasPBXLine_PBXGuid"].Values[0]);

                            // The variable config is a flat list of alternating keys and values; a
                            // missing property or missing values count as an empty list.
                            var values = (a_dictObj.Properties["calberelAtlasPBXLine_VarConfig"] == null || a_dictObj.Properties["calberelAtlasPBXLine_VarConfig"].Values == null) ? new string[] { } : a_dictObj.Properties["calberelAtlasPBXLine_VarConfig"].Values.ValueArray;

                            // Offser muss gesetzt werden weil bei ungerader anzahl von element die 1. Position nicht verwendet wird
                            int valuesOffset = values.Length%2 != 0 ? 1 : 0;

                            // Pairs are built from even positions after the offset, and each value
                            // is read from the original array shifted by the offset; for
                            // ["x","ConsoleIdentification","7"] the offset is 1, the pair at index
                            // 0 is (ConsoleIdentification, values[0+1+1]="7"), and the result is
                            // "7".
                            var consoleIdentification = values // Array der Variablen zu eine Leitung
                                .Skip(valuesOffset) // Offset, je nachdem ob die anzahl der Eintraege ungerade ist
                                .Select((v, i) => i%2 != 0 ?
                                    null :
                                    new { Key = v, Value = values[i + valuesOffset + 1] }) // Key  VALUE
                                .Where(i => i != null)
                                .Where(i => i.Key.Equals("ConsoleIdentification")) //Key ist ConsoleIdentification == welche Leitung
                                .FirstOrDefault(); // wenn es nicht existert wird null zurueckgegeben

                            // The line data shows the cached line address, the PBX name, whether
                            // the PBX is TAPI, the dial-parameter name (an empty GUID shows the
                            // PBX-default text) and the console identification, or empty if none
                            // was found.
                            visobj.ObjectData = new CFGLineData(
                                GetLineAddress(a_ObjectGuid),
                                GetPBXName(pbxGuid),
                                ConfigVisTelephonyServices.IsPbxTapi(pbxGuid),
                                ConfigVisTelephonyServices.GetDialParamName(new ATGuid(a_dictObj.Properties["calberelAtlasPBXLine_DialParamGuid"].Values[0])),
                                consoleIdentification == null ? string.Empty : consoleIdentification.Value
                            );

                        }
                        catch (ATSecurityException)
                        {
                            // A security exception while building this object hides the line
                            // instead of failing the whole listing; other exceptions still reach
                            // the caller.
                            visobj = null;
                        }
                        break;
                    }
                case "calberelAtlasPBX":
                    {
                        // The type name table is fetched before the try, so a failure here is not
                        // turned into a null result by the security catch below.
                        Hashtable pbxTypeLookUp = GetPBXTypeList();
                        try
                        {
                            visobj = new ATVisualResource(
                                a_DisplayName,
                                a_Description,
                                a_ParentGuid,
                                a_ObjectGuid,
                                a_objectType,
                                ActionManagerPBX.Instance /* IATVisualActionManager */
                            );

                            var pbxGuid = new ATGuid(a_ObjectGuid);
                            // The PBX's serialized config comes from the PBX manager by GUID and
                            // supplies the endpoints; its name and type flags come from the static
                            // caches.
                            ATTPBXObjectSerial objectSerial = ConfigVisTelephonyServices.GetPBXSerialObject(pbxGuid);

                            // The dial-parameter GUID is passed both as a name for display and as
                            // a raw GUID so the view can still identify the selected parameter.
                            var dialParamGuid = new ATGuid(a_dictObj.Properties["calberelAtlasPBX_DialParamGuid"].Values[0]);
                            Dictionary<CFGPBXDataEndpointType, CFGPBXDataEndpoint> endpoints = ConfigVisTelephonyServices.GetPBXEndpoints(objectSerial);
                            // The type name comes from the directory object's PBX type number,
                            // while the FreeSwitch, gateway, mobile and TAPI flags come from the
                            // cached type table.
                            CFGPBXType pbxType = GetPBXTypeInfo(a_dictObj, pbxTypeLookUp, pbxGuid);

                            CFGPBXData cfg = new CFGPBXData(ConfigVisTelephonyServices.GetPBXName(pbxGuid), pbxType, endpoints, ConfigVisTelephonyServices.GetDialParamName(dialParamGuid), dialParamGuid);
                            visobj.ObjectData = cfg;
                        }
                        catch (ATSecurityException)
                        {
                            visobj = null;
                        }
                        break;
                    }
                case "calberelAtlasDialParam":
                    {
                        try
                        {
                            // A missing property, a blank value and "0" are all treated alike; any
                            // other value yields no resource and the method returns null.
                            ATDirectoryProperty dpProp = a_dictObj.Properties["calberelAtlasDialParam_ObjectType"];
                            if (dpProp == null || string.IsNullOrWhiteSpace(dpProp.Values[0]) || dpProp.Values[0].Equals("0")) /*ObjectType 0=dynamisch, 1 =system*/
                            {
                                visobj = new ATVisualResource(
                                     a_DisplayName,
                                     a_Description,
                                     a_ParentGuid,
                                     a_ObjectGuid,
                                     a_objectType,
                                     ActionManagerDialParam.Instance /* IATVisualActionManager */
                                 );
                                // Internal number length and the trunk-code flags are not in the
                                // directory object, so the dial parameter's serialized config is
                                // fetched by GUID.
                                ATTDialParamObjectSerial o = GetDialParamObjectSerial(new ATGuid(a_ObjectGuid));
                                // Computer, line address and home number are read from Values[0]
                                // of their directory properties without checks, so these
                                // properties must be present.
                                visobj.ObjectData = new CFGDialParamData(
                                  a_dictObj.Properties["calberelAtlasDialParam_Computer"].Values[0],
                                  a_dictObj.Properties["calberelAtlasDialParam_LineAddress"].Values[0],
                                  a_dictObj.Properties["calberelAtlasDialParam_HomeNumber"].Values[0],
                                  o.InternalCnoLength,
                                  GetStripTrkAccessCodeIncAndOut(o));
                            }
                        }
                        catch (ATSecurityException)
                        {
                            visobj = null;
                        }
                        break;
                    }
            }

            return visobj;
        }

        //-----------------------------------------------------------------------------
        public static IATVisualActionManager GetActionManagerCallCenterGroup()
        {
            // Same singleton that GetObject returns for "ActionManager.CallCenter.Group".
            return ActionManagerCallCenterGroup.Instance;
        }

        //-----------------------------------------------------------------------------
        public static IATVisualActionManager GetActionManagerTelConfig()
        {
            // Same singleton that GetObject returns for "ActionManager.TelConfig".
            return ActionManagerTelConfig.Instance;
        }

        public static ICFGCTILogExplorer GetCTILogExplorer()
        {
            // A new explorer on each call; nothing here keeps or shares it.
            return new CTILogExplorer();
        }

        //-----------------------------------------------------------------------------
        //cache cuz everytime dial param added or deleted is lookup builded from the begining.
        private static string GetDialParamName(ATGuid a_objectGuid)
        {
            // An empty table triggers a full reload; if there are no dial parameters at all, the
            // table stays empty and every call queries again.
            if (ConfigVisTelephonyServices.m_dialParamNameLookup.Count == 0)
            {
                ConfigVisTelephonyServices.RefreshDialParamLookUp();
            }

            // Keys are ATGuid values, so a lookup finds an entry only if ATGuid compares and
            // hashes by value.
            if (ConfigVisTelephonyServices.m_dialParamNameLookup.ContainsKey(a_objectGuid))
            {
                return ConfigVisTelephonyServices.m_dialParamNameLookup[a_objectGuid].ToString();
            }
            else if (a_objectGuid == ATGuid.EmptyGuid())
            {
                // The empty GUID means the line or PBX uses the parameters of its PBX, so a fixed
                // label is shown instead of a name.
                return ResX.Ids_DialParmFromPBXShort;
            }
            else
            {
                // An unknown GUID that is not empty shows as a blank name rather than throwing.
                return "";
            }
        }

        //-----------------------------------------------------------------------------
        //
        private static ATTDialParamObjectSerial GetDialParamObjectSerial(ATGuid a_dialParamGuid)
        {
            // The null-conditional chain yields null when there is no config manager or
            // dial-parameter manager; the query filters by GUID, so at most the first match is
            // used.
            var dialParams = ConfigVisTelephonyServices.GetTelephonyConfigManager()?.DialParamManager?.Query(ATTDialParamQueryParam.Guid, a_dialParamGuid.ToString()).Cast<ATTDialParamObjectSerial>();

            // Returns null when no dial parameter matches; the caller reads InternalCnoLength from
            // it directly.
            return dialParams?.Select(dialParam => dialParam).FirstOrDefault();
        }

        //-----------------------------------------------------------------------------
        //
        private static ATTPBXObjectSerial GetPBXSerialObject(ATGuid a_pbxGuid)
        {
            // Queries the PBX manager for the PBX with this GUID; the results are cast to the
            // serialized PBX type.
            var pbxList = ConfigVisTelephonyServices.GetTelephonyConfigManager()?.PBXManager?.Query(ATTPBXQueryParam.PBXGuid, a_pbxGuid.ToString()).Cast<ATTPBXObjectSerial>();

            // Returns the first matching PBX or null; GetPBXEndpoints then reads its PBX type.
            return pbxList.Select(pbx => pbx).FirstOrDefault();
        }

        //-----------------------------------------------------------------------------
        //
        private static Dictionary<CFGPBXDataEndpointType, CFGPBXDataEndpoint> GetPBXEndpoints(ATTPBXObjectSerial a_pbxObjectSerial)
        {
            // Keys say which endpoint each entry is; plain PBXs use only the FreeSwitchGwLocal key
            // for their host address.
            Dictionary<CFGPBXDataEndpointType, CFGPBXDataEndpoint> endpoints = new Dictionary<CFGPBXDataEndpointType, CFGPBXDataEndpoint>();

            // FreeSwitch gateway and internal PBXs store their addresses in a FreeSwitchGateway
            // wrapper and get four endpoints; every other type gets one.
            if (a_pbxObjectSerial.PBXType == ATTPBXType.FreeSwitchGateway ||
                a_pbxObjectSerial.PBXType == ATTPBXType.FreeSwitchInternal)
            {
                // The wrapper reads local, gateway and back-to-back agent addresses out of the
                // serialized PBX.
                var fsgw = new FreeSwitchGateway(a_pbxObjectSerial);

                // Ports become strings here; each endpoint carries its own enabled flag for the
                // view.
                endpoints[CFGPBXDataEndpointType.FreeSwitchGwLocal] = new CFGPBXDataEndpoint(
                    fsgw.LocalIPAddress,
                    fsgw.LocalPort.ToString(),
                    fsgw.Enabled);
                //
                endpoints[CFGPBXDataEndpointType.FreeSwitchGwRemote] = new CFGPBXDataEndpoint(
                    fsgw.GatewayIPAddress,
                    fsgw.GatewayPort.ToString(),
                    fsgw.Enabled);
                //
                endpoints[CFGPBXDataEndpointType.FreeSwitchB2BuaLocal] = new CFGPBXDataEndpoint(
                    fsgw.B2BuaLocalIp,
                    fsgw.B2BuaLocalPort.ToString(),
                    fsgw.Enabled && fsgw.B2BuaEnabled);
                //
                endpoints[CFGPBXDataEndpointType.FreeSwitchB2BuaRemote] = new CFGPBXDataEndpoint(
                    fsgw.B2BuaRemoteIp,
                    fsgw.B2BuaRemotePort.ToString(),
                    fsgw.Enabled && fsgw.B2BuaEnabled);
            }
            else
            {
                // A non-FreeSwitch PBX shows its host IP and port under the local gateway key,
                // since it has no separate endpoints.
                endpoints[CFGPBXDataEndpointType.FreeSwitchGwLocal] = new CFGPBXDataEndpoint(
                    a_pbxObjectSerial.HostIPAddress,
                    a_pbxObjectSerial.Port.ToString(),
                    a_pbxObjectSerial.Enabled);
            }

            return endpoints;
        }

        //-----------------------------------------------------------------------------
        //
        private static CFGPBXType GetPBXTypeInfo(ATDirectoryObject a_dictObj, Hashtable a_pbxTypeLookUp, ATGuid a_pbxGuid)
        {
            // The type name uses the number stored in the directory object, while the flags use
            // the cached type table by GUID, so the two can differ until the cache reloads.
            return new CFGPBXType
            {
                Name = GetPBXType(
                    a_pbxTypeLookUp,
                    Convert.ToInt16(a_dictObj.Properties["calberelAtlasPBX_PBXType"].Values[0])),
                IsFreeSwitch = IsPbxFreeSwitch(a_pbxGuid),
                IsFreeSwitchGateway = IsPbxFreeSwitchGateway(a_pbxGuid),
                IsMXP = IsPbxMXP(a_pbxGuid),
                IsTapi = IsPbxTapi(a_pbxGuid)
            };
        }

        //-----------------------------------------------------------------------------
        private static string GetStripTrkAccessCodeIncAndOut(ATTDialParamObjectSerial a_dialParamObjectSerial)
        {
            // Builds the label from the two strip flags: both set gives "incoming/outgoing" texts
            // joined by "/", one set gives just that text, none gives an empty string.
            List<string> parts = new List<string>();
            // The explicit "== true" comparison works for both plain and nullable bool flags, with
            // null counting as not set.
            if (a_dialParamObjectSerial.StripTrkAccessCodeInc == true)
            {
                parts.Add(ResX.Ids_DialParamIncomingEleminateOfficeNumber);
            }
            if (a_dialParamObjectSerial.StripTrkAccessCodeOut == true)
            {
                parts.Add(ResX.Ids_DialParamOutcomingEleminateOfficeNumber);
            }
            return string.Join("/", parts);
        }

        //-----------------------------------------------------------------------------
        private static string GetLineAddress(string a_ObjectGuid)
        {
            // The flag is set before the first full load so it runs once; RefreshAdressLineLookUp
            // takes the same lock again, which works because Monitor locks are reentrant for the
            // same thread.
            lock (ConfigVisTelephonyServices.m_lineAddressLookUp.SyncRoot)
            {
                if (ConfigVisTelephonyServices.m_lineAddressLookUpInitialized == false)
                {
                    ConfigVisTelephonyServices.m_lineAddressLookUpInitialized = true;
                    ConfigVisTelephonyServices.RefreshAdressLineLookUp("");
                }
            }

            // Lookup happens outside the lock, which relies on the table being a synchronized
            // Hashtable for single reads.
            if (ConfigVisTelephonyServices.m_lineAddressLookUp.ContainsKey(a_ObjectGuid))
            {
                return (string)ConfigVisTelephonyServices.m_lineAddressLookUp[a_ObjectGuid];
            }
            else
            {
                // On a miss the single line is queried and added, which covers lines created after
                // the full load when no change event has arrived yet.
                ConfigVisTelephonyServices.RefreshAdressLineLookUp(a_ObjectGuid);
                if (ConfigVisTelephonyServices.m_lineAddressLookUp.ContainsKey(a_ObjectGuid))
                {
                    return (string)ConfigVisTelephonyServices.m_lineAddressLookUp[a_ObjectGuid];
                }
                else
                {
                    // A line that still does not exist after the query gives an empty address;
                    // callers such as the mobile device init treat that as a deleted line.
                    return "";
                }
            }
        }

        //-----------------------------------------------------------------------------
        public static void GetLineInfoData(ATGuid a_lineGuid, ref string a_lineAdress, ref string a_lineName)
        {
            // Any failure leaves both ref arguments as they were, so callers should set defaults
            // before calling.
            try
            {
                IATTConfigManager attConfigManager = ConfigVisTelephonyServices.GetTelephonyConfigManager();
                if (attConfigManager != null)
                {
                    // Queries the line by GUID; only the first result is used and an empty result
                    // leaves the outputs unchanged.
                    ArrayList lineSerial = attConfigManager.PBXLineManager.Query(ATTPBXLineQueryParam.Guid, a_lineGuid.ToString());
                    if (lineSerial.Count > 0)
                    {
                        ATTPBXLineObjectSerial objectSerial = (ATTPBXLineObjectSerial)lineSerial[0];
                        a_lineAdress = objectSerial.LineAddress;
                        a_lineName = objectSerial.Name;
                    }
                }
            }
            catch
            {
            }
        }

        //-----------------------------------------------------------------------------
        public static Hashtable GetLineState(ICollection a_lines)
        {
            // Results are keyed by the CFGVirtualLineParm objects themselves, so callers look up
            // state with the same instances they passed in.
            Hashtable result = new Hashtable();
            try
            {
                // Only virtual lines bound to a real line are queried; the rest get Unknown
                // without asking the server.
                ATGuidCollection queryLines = new ATGuidCollection();

                // Each item is cast to CFGVirtualLineParm, so the collection must contain only
                // those.
                foreach (CFGVirtualLineParm cfgLine in a_lines)
                {
                    if (!cfgLine.RealLineGuid.IsEmptyGuid)
                    {
                        queryLines.Add(cfgLine.RealLineGuid);
                    }
                }
                // With no real lines, the admin connection is skipped and every line is marked
                // Unknown in the else branch.
                if (queryLines.Count > 0)
                {
                    using (ATTAdmin adminObj = new ATTAdmin(ATObjectFactory.Instance.ServerObjects))
                    {
                        // Earlier watches on this admin object are cleared before watching the
                        // current lines, then their state is fetched once in one update.
                        adminObj.ClearObjectWatch();
                        adminObj.CreateObjectWatch(queryLines, ATTAdminObject.PBXLine, ATTAdminObjectWatch.State, ATTAdminObjectWatch.None);
                        adminObj.UpdateWatchedObjects(queryLines);

                        foreach (CFGVirtualLineParm cfgLine in a_lines)
                        {
                            CFGTelLineStateInfo stateInfo = null;
                            try
                            {
                                if (!cfgLine.RealLineGuid.IsEmptyGuid)
                                {
                                    var resultState = adminObj.GetObjectState(cfgLine.RealLineGuid);
                                    // The server state maps to the view's line state, and the
                                    // state description is built with level 1 and newline
                                    // separators.
                                    stateInfo = new CFGTelLineStateInfo(GetLineState(resultState.PBXLineState), resultState.GetStateDescription(1, "\n"));
                                }
                                else
                                {
                                    stateInfo = null;
                                }
                            }
                            catch (Exception exc)
                            {
                                // A failing single line is logged at debug level and falls through
                                // to Unknown, so one bad line does not stop the others.
                                LogConfig.Generic.LOG_DEBUGHIGH("ConfigVisTelephonyService.GetLineState", exc);
                            }
                            if(stateInfo == null)
                            {
                                stateInfo = new CFGTelLineStateInfo(CFGTelLineStateInfo.PBXLineState.Unknown, "");
                            }
                            // Add rejects a line object already in the table, so each instance
                            // must appear only once in a_lines.
                            result.Add(cfgLine, stateInfo);
                        }
                    }
                }
                else
                {
                    foreach (CFGVirtualLineParm cfgLine in a_lines)
                    {
                        CFGTelLineStateInfo stateInfo = new CFGTelLineStateInfo(CFGTelLineStateInfo.PBXLineState.Unknown, "");
                        result.Add(cfgLine, stateInfo);
                    }
                }
            }
            catch (Exception exc)
            {
                // An outer failure is logged and the lines added so far are still returned, so the
                // table can be partial.
                LogConfig.Generic.LOG_WARNING("ConfigVisTelephonyService.GetLineState", exc);
            }
            return result;
        }
        //-----------------------------------------------------------------------------
        private static CFGTelLineStateInfo.PBXLineState GetLineState(ATTPBXLineState a_state)
        {
            // Unknown is the default, so any server state not listed below maps to Unknown.
            CFGTelLineStateInfo.PBXLineState lineState = CFGTelLineStateInfo.PBXLineState.Unknown;

            switch (a_state)
            {
                case ATTPBXLineState.Unknown:
                    {
                        lineState = CFGTelLineStateInfo.PBXLineState.Unknown;
                        break;
                    }
                case ATTPBXLineState.Starting:
                    {
                        lineState = CFGTelLineStateInfo.PBXLineState.Starting;
                        break;
                    }
                case ATTPBXLineState.Started:
                    {
                        lineState = CFGTelLineStateInfo.PBXLineState.Started;
                        break;
                    }
                case ATTPBXLineState.Stopping:
                    {
                        lineState = CFGTelLineStateInfo.PBXLineState.Stopping;
                        break;
                    }
                case ATTPBXLineState.Stopped:
                    {
                        lineState = CFGTelLineStateInfo.PBXLineState.Stopped;
                        break;
                    }
                case ATTPBXLineState.Registered:
                    {
                        lineState = CFGTelLineStateInfo.PBXLineState.Registered;
                        break;
                    }
                case ATTPBXLineState.Unregistered:
                    {
                        lineState = CFGTelLineStateInfo.PBXLineState.Unregistered;
                        break;
                    }
                case ATTPBXLineState.Idle:
                    {
                        lineState = CFGTelLineStateInfo.PBXLineState.Idle;
                        break;
                    }
                // Ringing counts as busy in the view; there is no separate ringing state.
                case ATTPBXLineState.Ringing:
                case ATTPBXLineState.Busy:
                    {
                        lineState = CFGTelLineStateInfo.PBXLineState.Busy;
                        break;
                    }
                case ATTPBXLineState.OnHook:
                    {
                        lineState = CFGTelLineStateInfo.PBXLineState.OnHook;
                        break;
                    }
                case ATTPBXLineState.Disconnected:
                    {
                        lineState = CFGTelLineStateInfo.PBXLineState.Disconnected;
                        break;
                    }
            }

            return lineState;
        }
        //-----------------------------------------------------------------------------
        public static Hashtable GetMobilePBXList(bool a_throwException)
        {
            // PBX GUID to PBX name for all PBXs of type Mobile.
            Hashtable result = new Hashtable();
            try
            {
                IATTPBXManager pbxManager;
                pbxManager = ConfigVisTelephonyServices.GetTelephonyConfigManager().PBXManager;
                // The type is passed as its enum name text, as the query interface expects
                // strings.
                ArrayList objectSerial = pbxManager.Query(ATTPBXQueryParam.PBXType,
         ATTPBXType.Mobile.ToString());

                foreach (ATTPBXObjectSerial pbx in objectSerial)
                {
                    // Keys are the PBX Guid values as the serialized objects return them.
                    result.Add(pbx.Guid, pbx.Name);
                }
            }
            catch (Exception)
            {
                // With a_throwException false, failure returns the entries gathered so far,
                // possibly none.
                if (a_throwException)
                    throw;
            }
            return result;
        }
        //-----------------------------------------------------------------------------
        //
        public static object GetObject(string a_objectname)
        {
            // Maps the names the views use for action managers to their singletons; any unknown
            // name returns null, so callers that cast with "as" get null too.
            switch (a_objectname)
            {
                case "ActionManager.CallCenter.Group":
                    {
                        return ActionManagerCallCenterGroup.Instance;
                    }
                case "ActionManager.CallCenter.Group.Container":
                    {
                        return ActionManagerCallCenterGroupContainer.Instance;
                    }
                case "ActionManager.CallCenter.Music":
                    {
                        return ActionManagerCallCenterMusic.Instance;
                    }
                case "ActionManager.CallCenter.Music.Container":
                    {
                        return ActionManagerCallCenterMusicContainer.Instance;
                    }
                case "ActionManager.Conferencing":
                    {
                        return ActionManagerConferencing.Instance;
                    }
                case "ActionManager.Satellite":
                    {
                        return ActionManagerSatellite.Instance;
                    }
                case "ActionManager.Satellite.Container":
                    {
                        return ActionManagerSatelliteContainer.Instance;
                    }
                case "ActionManager.Network":
                    {
                        return ActionManagerNetwork.Instance;
                    }
                case "ActionManager.TelConfig.CTI":
                    {
                        return ActionManagerCTI.Instance;
                    }
                case "ActionManager.TelConfig.CTILog":
                    {
                        return ActionManagerCTILog.Instance;
                    }
                case "ActionManager.TelConfig.CTILogContainer":
                    {
                        return ActionManagerCTILogContainer.Instance;
                    }
                case "ActionManager.FMCConfiguration":
                    {
                        return ActionManagerFMCConfiguration.Instance;
                    }
                case "ActionManager.MobileControlConfiguration":
                    {
                        return ActionManagerMobileControlConfiguration.Instance;
                    }
                case "ActionManager.TelConfig":
                    {
                        return ActionManagerTelConfig.Instance;
                    }
                case "ActionManager.TelConfig.DialParam":
                    {
                        return ActionManagerDialParam.Instance;
                    }
                case "ActionManager.TelConfig.DialParamContainer":
                    {
                        return ActionManagerDialParamContainer.Instance;
                    }
                case "ActionManager.TelConfig.PBX":
                    {
                        return ActionManagerPBX.Instance;
                    }
                case "ActionManager.TelConfig.PBXContainer":
                    {
                        return ActionManagerPBXContainer.Instance;
                    }
                case "ActionManager.TelConfig.PBXContainerFixnet":
                    {
                        return ActionManagerPBXContainerFixnet.Instance;
                    }
                // The FreeSwitch container name resolves to the FreeSwitch gateway container
                // manager.
                case "ActionManager.TelConfig.PBXContainerFreeSwitch":
                    {
                        return ActionManagerPBXContainerFreeSwitchGateway.Instance;
                    }
                case "ActionManager.TelConfig.PBXContainerMobile":
                    {
                        return ActionManagerPBXContainerMobile.Instance;
                    }
                case "ActionManager.TelConfig.PBXLine":
                    {
                        return ActionManagerLine.Instance;
                    }
                case "ActionManager.TelConfig.PBXLineContainer":
                    {
                        return ActionManagerLineContainer.Instance;
                    }
                case "ActionManager.TelConfig.ActionManagerVirtualLine":
                    {
                        return ActionManagerVirtualLine.Instance;
                    }
                case "ActionManager.TSP":
                    {
                        return ActionManagerTSP.Instance;
                    }
                case "MobileControlDevice.ActionManager":
                    {
                        return ActionManagerMobileControlDevice.Instance;
                    }
                case "MobileControlDeviceContainer.ActionManager":
                    {
                        return ActionManagerMobileControlDeviceContainer.Instance;
                    }
                default:
                    {
                        return null;
                    }
            }
        }

        //-----------------------------------------------------------------------------
        public static string GetPBXName(ATGuid a_objectGuid)
        {
            // An empty name table reloads both name and type tables; if there are no PBXs, every
            // call queries again.
            if (ConfigVisTelephonyServices.m_pbxNameLookup.Count == 0)
            {
                ConfigVisTelephonyServices.RefreshPBXLookUp();
            }

            if (ConfigVisTelephonyServices.m_pbxNameLookup.ContainsKey(a_objectGuid))
            {
                return ConfigVisTelephonyServices.m_pbxNameLookup[a_objectGuid].ToString();
            }
            else
            {
                // Unknown GUIDs show as an empty name.
                return "";
            }
        }

        //-----------------------------------------------------------------------------
        private static CFGTelPBXStateInfo.PBXState GetPBXState(ATTPBXState a_state)
        {
            // Unknown is the default, so any server PBX state not listed maps to Unknown.
            CFGTelPBXStateInfo.PBXState pbxState = CFGTelPBXStateInfo.PBXState.Unknown;

            switch (a_state)
            {
                case ATTPBXState.Unknown:
                    {
                        pbxState = CFGTelPBXStateInfo.PBXState.Unknown;
                        break;
                    }
                case ATTPBXState.Starting:
                    {
                        pbxState = CFGTelPBXStateInfo.PBXState.Starting;
                        break;
                    }
                case ATTPBXState.Started:
                    {
                        pbxState = CFGTelPBXStateInfo.PBXState.Started;
                        break;
                    }
                case ATTPBXState.Stopping:
                    {
                        pbxState = CFGTelPBXStateInfo.PBXState.Stopping;
                        break;
                    }

                case ATTPBXState.Stopped:
                    {
                        pbxState = CFGTelPBXStateInfo.PBXState.Stopped;
                        break;
                    }
                case ATTPBXState.Busy:
                    {
                        pbxState = CFGTelPBXStateInfo.PBXState.Busy;
                        break;
                    }
                case ATTPBXState.Idle:
                    {
                        pbxState = CFGTelPBXStateInfo.PBXState.Idle;
                        break;
                    }
            }

            return pbxState;
        }

        //-----------------------------------------------------------------------------
        public static ATTPBXType GetPBXType(ATGuid a_objectGuid)
        {
            // Shares the reload with GetPBXName: an empty type table reloads both tables.
            if (ConfigVisTelephonyServices.m_pbxTypeIntLookup.Count == 0)
            {
                ConfigVisTelephonyServices.RefreshPBXLookUp();
            }

            if (ConfigVisTelephonyServices.m_pbxTypeIntLookup.ContainsKey(a_objectGuid))
            {
                // The stored value is cast back to ATTPBXType; unknown GUIDs give
                // ATTPBXType.Unknown.
                return (ATTPBXType)ConfigVisTelephonyServices.m_pbxTypeIntLookup[a_objectGuid];
            }
            else
            {
                return ATTPBXType.Unknown;
            }
        }
        //-----------------------------------------------------------------------------
        private static string GetPBXType(Hashtable a_lookUp, int a_pbxType)
        {
            // Reassigning the parameter only affects this call; the caller's table stays empty and
            // is not filled.
            if (a_lookUp.Count == 0)
            {
                a_lookUp = GetPBXTypeList();
            }
            try
            {
                // The int is cast to ATTPBXType because the table is keyed by the enum, and a
                // boxed int would not match a boxed enum key.
                if (a_lookUp.ContainsKey((ATTPBXType)a_pbxType))
                {
                    return a_lookUp[(ATTPBXType)a_pbxType].ToString();
                }
            }
            catch
            {
            }

            // Fixed fallback text used when the type is not in the table or the lookup fails.
            return "ungültig";
        }

        public static List<Tuple<string,bool>> GetPBXTypeInfoTAPI()
        {
            // GetTelephonyConfigManager throws when the module is missing, so the null check
            // guards only a missing PBX manager.
            var pbxManager = ConfigVisTelephonyServices.GetTelephonyConfigManager().PBXManager;

            if (pbxManager != null)
            {
                return pbxManager.PBXTypeInfoTAPI();
            }

            // An empty list means no PBX manager is available.
            return new List<Tuple<string, bool>>();
        }

        //-----------------------------------------------------------------------------
        //
        private static Hashtable GetPBXTypeList()
        {
            var pbxManager = ConfigVisTelephonyServices.GetTelephonyConfigManager().PBXManager;

            if (pbxManager != null)
            {
                ArrayList objectSerial = new ArrayList();
                // The serialized objects returned through the out parameter are not used; only the
                // type-to-name table is returned.
                return pbxManager.PBXTypeList(out objectSerial);
            }

            return new Hashtable();
        }

        public static List<DictionaryEntry> GetPBXTypeList(bool createFreeSwitchPBX, bool createFreeSwitchGatewayPBX, bool createFreeSwitchInteranlPBX, bool createMobilePBX)
        {
            // A list rather than a dictionary, because several header and separator entries share
            // the Unknown key.
            List<DictionaryEntry> dictionaryEntryList = new List<DictionaryEntry>();

            var pbxManager = ConfigVisTelephonyServices.GetTelephonyConfigManager().PBXManager;

            if (pbxManager != null)
            {
                // Each tuple holds the type, its display name and whether the licence allows it.
                List<Tuple<ATTPBXType, string, bool>> pbxInfo = pbxManager.PBXTypeInfo();

                if (pbxInfo != null)
                {
                    // Liste aller von der Lizenz zugelassene TelefonSysteme
                    dictionaryEntryList.Add(new DictionaryEntry((int)ATTPBXType.Unknown, ResX.Ids_NoPBXTypeChoosed));
                    // The first entry is the "no type chosen" header and this blank entry
                    // separates it from the licensed types.
                    dictionaryEntryList.Add(new DictionaryEntry((int)ATTPBXType.Unknown, string.Empty));

                    // Licensed types are always listed except FreeSwitch, FreeSwitch internal,
                    // FreeSwitch gateway and Mobile, each of which appears only when its own flag
                    // is set.
                    foreach (var pbx in pbxInfo.Where(p => p.Item3))
                    {
                        // Wenn die Flag gesetzt wird, neues FreeSwitch anlegen zulaassen
                        if (createFreeSwitchPBX || pbx.Item1 != ATTPBXType.FreeSwitch)
                        {
                            if (createFreeSwitchInteranlPBX || pbx.Item1 != ATTPBXType.FreeSwitchInternal)
                            {
                                // Wenn die Flag gesetzt wird, neues FreeSwitch-Gateway anlegen zulaassen
                                if (createFreeSwitchGatewayPBX || pbx.Item1 != ATTPBXType.FreeSwitchGateway)
                                {
                                    // Wenn die Flag gesetzt wird, neues mobile Telefonsystem anlegen zulaassen
                                    if (createMobilePBX || pbx.Item1 != ATTPBXType.Mobile) // MobilePBX
                                    {
                                        // Keys are stored as int so the view can bind to them
                                        // without the enum type.
                                        dictionaryEntryList.Add(new DictionaryEntry((int)pbx.Item1, pbx.Item2));
                                    }
                                }
                            }
                        }
                    }

                    // Liste aller nicht von der Lizenz zugelassene TelefonSysteme
                    dictionaryEntryList.Add(new DictionaryEntry((int)ATTPBXType.Unknown, string.Empty));
                    // Header for types the licence does not allow, framed by blank entries.
                    dictionaryEntryList.Add(new DictionaryEntry((int)ATTPBXType.Unknown, ResX.Ids_NoPBXTypeChoosedUnsupported));
                    dictionaryEntryList.Add(new DictionaryEntry((int)ATTPBXType.Unknown, string.Empty));

                    // Unlicensed FreeSwitch, gateway and Mobile types appear only with their flag;
                    // with all four flags false, every other unlicensed type is listed. FreeSwitch
                    // internal is not listed here under any flags, and any flag set hides the
                    // other unlicensed types: createMobilePBX alone lists an unlicensed Mobile
                    // type but no unlicensed TAPI type.
                    foreach (var pbx in pbxInfo.Where(p => !p.Item3))
                    {
                        // Wenn die Flag gesetzt wird, neues FreeSwitch anlegen zulaassen
                        if (
                            // Wenn die Flag gesetzt ist und eine FreeSwitch PBX anlegen gewollt ist
                            (createFreeSwitchPBX && pbx.Item1 == ATTPBXType.FreeSwitch)
                            // Wenn die Flag gesetzt ist und eine FreeSwitch Gateway PBX anlegen gewollt ist
                            || (createFreeSwitchGatewayPBX && pbx.Item1 == ATTPBXType.FreeSwitchGateway)
                            // Wenn die Flag gesetzt ist und eine mobil PBX anlegen gewollt ist
                            || (createMobilePBX && pbx.Item1 == ATTPBXType.Mobile)
                            // Wenn die Flags nicht gesetzt sind wird alles andere hinzugefuegt
                            || (!createFreeSwitchPBX && !createFreeSwitchGatewayPBX && !createFreeSwitchInteranlPBX && !createMobilePBX &&
                                pbx.Item1 != ATTPBXType.Mobile && pbx.Item1 != ATTPBXType.FreeSwitch && pbx.Item1 != ATTPBXType.FreeSwitchGateway && pbx.Item1 != ATTPBXType.FreeSwitchInternal))
                        {
                            dictionaryEntryList.Add(new DictionaryEntry((int)pbx.Item1, pbx.Item2));
                        }
                    }
                }
            }

            return dictionaryEntryList;
        }


        //-----------------------------------------------------------------------------
        //
        public static Hashtable GetPBXTypeMappingList()
        {
            // Maps each PBX type number to its config number, seeded with Unknown to Unknown.
            Hashtable _objLookUp = new Hashtable();
            _objLookUp.Add((int)ATTPBXType.Unknown, (int)ATTPBXConfig.Unknown);

            var pbxManager = ConfigVisTelephonyServices.GetTelephonyConfigManager().PBXManager;

            if (pbxManager != null)
            {
                // Add rejects a key already present, so PBXTypeInfo must not return the Unknown
                // type or a type twice.
                foreach (var pbx in pbxManager.PBXTypeInfo())
                {
                    var pbxConfig = pbxManager.PBXTypeToPBXConfig(pbx.Item1);
                    _objLookUp.Add((int)pbx.Item1, (int)pbxConfig);
                }
            }

            return _objLookUp;
        }

        //-----------------------------------------------------------------------------
        //
        public static IATVisualObject GetResource(string a_objectID, string a_objectType)
        {
            // Only mobile control devices are served, and only those cached by the last
            // CreateMobileControlDeviceContainerResources call; any other type or a miss returns
            // null.
            if (a_objectType == "MobileControlDevice.ObjectType")
            {
                lock (ConfigVisTelephonyServices.mobileDevices)
                {
                    if (ConfigVisTelephonyServices.mobileDevices.ContainsKey(a_objectID))
                    {
                        // Returns the cached original, not the clone handed out by the container
                        // call.
                        return (IATVisualObject)ConfigVisTelephonyServices.mobileDevices[a_objectID];
                    }
                }
            }

            return null;
        }

        //-----------------------------------------------------------------------------
        //
        public static IATTConfigManager GetTelephonyConfigManager()
        {
            // The manager is created once and then reused; event handlers are attached only on
            // that first successful call.
            if (m_telConfigManager == null)
            {
                m_telConfigManager = CALBEREL.Atlas.Config.Base.Telephony.ATTConfigManager as ATTConfigManager;
                // The field is reset to null before throwing so the next call tries again instead
                // of keeping an unusable manager.
                if (m_telConfigManager == null ||
                    m_telConfigManager.ConfigManager == null)
                {
                    m_telConfigManager = null;
                    throw new ATModuleNotFoundException(ResX.Ids_Ex_noTelephonyConfigManagerObj("Telephony"));
                }
                // Change events keep the static caches current; only dial parameter, PBX and line
                // changes are registered, matching the cases the handler handles.
                m_telConfigManager.OnConfigChange += new ATTOnConfigChangeEventHandler(TelConfigManager_OnConfigChange);
                m_telConfigManager.RegisterEvent(ATTConfigObject.DialParam, false);
                m_telConfigManager.RegisterEvent(ATTConfigObject.PBX, false);
                m_telConfigManager.RegisterEvent(ATTConfigObject.PBXLine, false);
            }

            return m_telConfigManager;
        }

        //-----------------------------------------------------------------------------
        //
        public static void InitMobileControlDeviceFromTMXPCertItem(
            IATTMXPSettingsManager attMXPSettingsManager,
            IATUserManager userManager,
            CFGMobileControlDevice cfgMobileControlDevice,
            TMXPCertItem certItem,
            //
            out string line,
            out string userFirstName,
            out string userLastName,
            out string userLastDeviceFirstName,
            out string userLastDeviceLastName)
        {
            // All outputs start empty, so on any failure below the caller still gets empty strings
            // rather than unset values.
            line = userFirstName = userLastName = userLastDeviceFirstName = userLastDeviceLastName = string.Empty;

            try
            {
                string userConfigGroupPath = string.Empty, userFullName = string.Empty, userParentObjectGuid = string.Empty;
                string userLastDeviceConfigGroupPath = string.Empty, userLastDeviceFullName = string.Empty, userLastDeviceParentObjectGuid = string.Empty;

                // The line is resolved only for a certificate whose last device exists; otherwise
                // it stays empty and no deleted-line text is shown.
                if (certItem.LastDevice != null)
                {
                    if (!certItem.LastDevice.ATLine.Equals(ATGuid.EmptyGuid()))
                    {
                        line = certItem.LastDevice.ATLine.ToString();
                    }
                    if (!line.Equals(string.Empty))
                    {
                        // The line GUID text is replaced by its address from the cache, which
                        // queries the line again on a miss.
                        line = GetLineAddress(line);
                    }
                    if (line.Equals(string.Empty))
                    {
                        // A line GUID that no longer resolves, or an empty one, is shown with the
                        // deleted-line text.
                        line = ResX.Ids_MobileControlDeviceLineDeleted;
                    }
                }

                // The owner of the certificate and the user of the last device are looked up
                // separately, as they can be different people.
                if (userManager.UserExists(certItem.ATUser, ATUserIncludeFlag.UserGuid))
                {
                    var user = userManager.UserGet(certItem.ATUser, ATUserIncludeFlag.UserGuid);

                    userConfigGroupPath = CALBEREL.Atlas.Config.Base.User.UserManager.UserGetConfigGroupPath(user.ObjectGuid);
                    userFirstName = user.FirstName ?? string.Empty;
                    userLastName = user.LastName ?? string.Empty;
                    // Trim removes the joining space when one part is missing, e.g. "" and "Meier"
                    // give "Meier".
                    userFullName = (userFirstName + " " + userLastName).Trim();
                    userParentObjectGuid = user.ParentObjectGuid.ToString();
                }
                if (certItem.LastDevice != null && userManager.UserExists(certItem.LastDevice.ATUser, ATUserIncludeFlag.UserGuid))
                {
                    var user = userManager.UserGet(certItem.LastDevice.ATUser, ATUserIncludeFlag.UserGuid);

                    userLastDeviceConfigGroupPath = CALBEREL.Atlas.Config.Base.User.UserManager.UserGetConfigGroupPath(user.ObjectGuid);
                    userLastDeviceFirstName = user.FirstName ?? string.Empty;
                    userLastDeviceLastName = user.LastName ?? string.Empty;
                    userLastDeviceFullName = (userLastDeviceFirstName + " " + userLastDeviceLastName).Trim();
                    userLastDeviceParentObjectGuid = user.ParentObjectGuid.ToString();
                }

                // Only the detailed parameter object refreshes this one certificate's status
                // before its state is read; list entries rely on the bulk refresh done by the
                // container call.
                if (cfgMobileControlDevice is CFGMobileControlDeviceParam)
                {
                    attMXPSettingsManager.UpdateCertStatus(new List<TMXPCertItem>(new TMXPCertItem[] { certItem }));
                }

                string configGroupPath = string.Empty, fullName = string.Empty, atUser = string.Empty, parentObjectGuid = string.Empty;

                if (certItem.LastDevice != null)
                {
                    cfgMobileControlDevice.LastDeviceModelType = certItem.LastDevice.ModelType;
                    cfgMobileControlDevice.LastDeviceOSVer = certItem.LastDevice.OSVer;
                }

                // A locked certificate counts as locked by its last device only when neither the
                // interactive nor the cached filter flag is set on the settings manager; otherwise
                // its state comes from ATState below.
                if ((certItem.ATFlags & ATTMXPCertInfoFlags.Locked) != 0 &&
                    (attMXPSettingsManager.FilterFlags & ATTMXPCertInfoFilterFlags.IncludedInteractive) == 0 &&
                    (attMXPSettingsManager.FilterFlags & ATTMXPCertInfoFilterFlags.IncludedCached) == 0)
                {
                    cfgMobileControlDevice.State = CFGMobileControlDevice.States.LockedByLastDevice;
                    cfgMobileControlDevice.StateVerbose = ResX.Ids_MobileControlDeviceStateLocked;
                    if (certItem.LastDevice != null)
                    {
                        // Trim drops a leading or trailing ", " when a part is empty: user "" and
                        // line "2041" give "2041", both empty give "".
                        cfgMobileControlDevice.Info = (userLastDeviceFullName + ", " + line).Trim(new char[] { ' ', ',' });
                        configGroupPath = userLastDeviceConfigGroupPath;
                        fullName = userLastDeviceFullName;
                        atUser = certItem.LastDevice.User;
                        parentObjectGuid = userLastDeviceParentObjectGuid;
                    }
                    else
                    {
                        cfgMobileControlDevice.Info = userFullName;
                        configGroupPath = userConfigGroupPath;
                        fullName = userFullName;
                        atUser = certItem.User;
                        parentObjectGuid = userParentObjectGuid;
                    }
                }
                else
                {
                    // In each state branch below, the owner's data is shown, except for Created
                    // with a last device, which shows the last device's user and line.
                    if (certItem.ATState == ATTMXPCertState.Initializing)
                    {
                        cfgMobileControlDevice.State = CFGMobileControlDevice.States.UnknownByLastDevice;
                        // The resource text is used as a date format, so the activation deadline
                        // appears inside the state text in local time.
                        cfgMobileControlDevice.StateVerbose = certItem.ATTANExpired.ToLocalTime().ToString(ResX.Ids_MobileControlDeviceStateWaitForActivation);
                        cfgMobileControlDevice.Info = userFullName;
                        configGroupPath = userConfigGroupPath;
                        fullName = userFullName;
                        atUser = certItem.User;
                        parentObjectGuid = userParentObjectGuid;
                    }
                    else if (certItem.ATState == ATTMXPCertState.Expired)
                    {
                        cfgMobileControlDevice.State = CFGMobileControlDevice.States.Expired;
                        cfgMobileControlDevice.StateVerbose = certItem.ATTANExpired.ToLocalTime().ToString(ResX.Ids_MobileControlDeviceStateExpired);
                        cfgMobileControlDevice.Info = userFullName;
                        configGroupPath = userConfigGroupPath;
                        fullName = userFullName;
                        atUser = certItem.User;
                        parentObjectGuid = userParentObjectGuid;
                    }
                    else if (certItem.ATState == ATTMXPCertState.Created && certItem.LastDevice == null)
                    {
                        cfgMobileControlDevice.State = CFGMobileControlDevice.States.Inactive;
                        cfgMobileControlDevice.StateVerbose = certItem.ATCreated.ToLocalTime().ToString(ResX.Ids_MobileControlDeviceStateInactive);
                        cfgMobileControlDevice.Info = userFullName;
                        configGroupPath = userConfigGroupPath;
                        fullName = userFullName;
                        atUser = certItem.User;
                        parentObjectGuid = userParentObjectGuid;
                    }
                    else if (certItem.ATState == ATTMXPCertState.Created && certItem.LastDevice != null)
                    {
                        cfgMobileControlDevice.State = CFGMobileControlDevice.States.Active;
                        cfgMobileControlDevice.StateVerbose = ResX.Ids_MobileControlDeviceStateActive;
                        cfgMobileControlDevice.Info = (userLastDeviceFullName + ", " + line).Trim(new char[] { ' ', ',' });
                        configGroupPath = userLastDeviceConfigGroupPath;
                        fullName = userLastDeviceFullName;
                        atUser = certItem.LastDevice.User;
                        parentObjectGuid = userLastDeviceParentObjectGuid;
                    }
                    else
                    {
                        // Other states leave State at the value the object was created with and
                        // show only the generic unknown text.
                        cfgMobileControlDevice.StateVerbose = ResX.Ids_MobileControlDeviceStateUnknown;
                        cfgMobileControlDevice.Info = userFullName;
                        configGroupPath = userConfigGroupPath;
                        fullName = userFullName;
                        atUser = certItem.User;
                        parentObjectGuid = userParentObjectGuid;
                    }
                }

                // The TAN is copied in every state.
                cfgMobileControlDevice.TAN = certItem.TAN;

                if (cfgMobileControlDevice is CFGMobileControlDeviceParam)
                {
                    CFGMobileControlDeviceParam param = (CFGMobileControlDeviceParam)cfgMobileControlDevice;

                    List<TMXPLogItem> queryLogDataByCertPack = null;

                    if (certItem.LastDevice != null)
                    {
                        // The span is 29 days plus the current UTC time of day, so counted back
                        // from now it ends at UTC midnight 29 days earlier; the log is read only
                        // when a last device exists.
                        queryLogDataByCertPack = attMXPSettingsManager.QueryLogDataByCert(certItem.ATGuid, new TimeSpan(29, DateTime.UtcNow.Hour, DateTime.UtcNow.Minute, DateTime.UtcNow.Second));
                    }

                    param.CertExpired = certItem.ATCertExpired.ToLocalTime();
                    param.TANExpired = certItem.ATTANExpired.ToLocalTime();
                    param.UserConfigGroup = configGroupPath;
                    param.UserFullName = fullName;
                    param.UserGuid = atUser;
                    param.UserParentObjectGuid = parentObjectGuid;

                    if (certItem.LastDevice != null)
                    {
                        // A MinValue end time marks a session still running, which is shown as
                        // active with the current local time as end.
                        if (certItem.LastDevice.ATEnd.Equals(DateTime.MinValue))
                        {
                            param.LastDeviceActive = true;
                            param.LastDeviceEnd = DateTime.Now;
                        }
                        else
                        {
                            param.LastDeviceActive = false;
                            param.LastDeviceEnd = certItem.LastDevice.ATEnd.ToLocalTime();
                        }
                        if (certItem.LastDevice.IsValidEndReason)
                        {
                            int endReasonType = 0;
                            string endReasonInfo = string.Empty;
                            if (certItem.LastDevice.EndReason != null)
                            {
                                // The end reason text is "code;info": "3;timeout;retry" gives code
                                // 3 and info "timeout;retry", so the reason 3 text followed by "
                                // (timeout;retry)".
                                string[] endReasonTable = certItem.LastDevice.EndReason.Split(new char[] { ';' });
                                // A non-numeric code is treated as 0, which selects the default
                                // reason text; a null EndReason also gives 0 with no info.
                                if (!int.TryParse(endReasonTable[0], out endReasonType))
                                {
                                    endReasonType = 0;
                                }
                                if (endReasonTable.Length > 1)
                                {
                                    endReasonInfo = string.Join(";", endReasonTable, 1, (endReasonTable.Length - 1));
                                }
                            }
                            switch (endReasonType)
                            {
                                case 1: param.LastDeviceEndReason = ResX.Ids_MobileControlDeviceEndReason1; break;
                                case 2: param.LastDeviceEndReason = ResX.Ids_MobileControlDeviceEndReason2; break;
                                case 3: param.LastDeviceEndReason = ResX.Ids_MobileControlDeviceEndReason3; break;
                                case 4: param.LastDeviceEndReason = ResX.Ids_MobileControlDeviceEndReason4; break;
                                case 5: param.LastDeviceEndReason = ResX.Ids_MobileControlDeviceEndReason5; break;
                                case 6: param.LastDeviceEndReason = ResX.Ids_MobileControlDeviceEndReason6; break;
                                case 7: param.LastDeviceEndReason = ResX.Ids_MobileControlDeviceEndReason7; break;
                                default: param.LastDeviceEndReason = ResX.Ids_MobileControlDeviceEndReason0; break;
                            }
                            if (!endReasonInfo.Equals(string.Empty))
                            {
                                param.LastDeviceEndReason = param.LastDeviceEndReason + " (" + endReasonInfo + ")";
                            }
                        }
                        param.LastDeviceIMEI = certItem.LastDevice.IMEI;
                        param.LastDeviceLine = line;
                        param.LastDeviceModelType = certItem.LastDevice.ModelType;
                        param.LastDeviceMXPVer = certItem.LastDevice.MXPVer;
                        // Network, traffic and SIM fields are set only when the device marks them
                        // valid, so otherwise the object keeps its earlier values.
                        if (certItem.LastDevice.IsValidNetwork)
                        {
                            param.LastDeviceNetwork = certItem.LastDevice.Network;
                        }
                        if (certItem.LastDevice.IsValidReceived)
                        {
                            param.LastDeviceReceived = certItem.LastDevice.Received;
                        }
                        if (certItem.LastDevice.IsValidSent)
                        {
                            param.LastDeviceSent = certItem.LastDevice.Sent;
                        }
                        if (certItem.LastDevice.IsValidSIM)
                        {
                            param.LastDeviceSIM = certItem.LastDevice.SIM;
                        }
                        param.LastDeviceStart = certItem.LastDevice.ATStart.ToLocalTime();
                    }

                    // Calculate values from log list
                    if (queryLogDataByCertPack != null && queryLogDataByCertPack.Count > 0)
                    {
                        //calculate send and retrieved size of all sessions
                        param.StatReceived = queryLogDataByCertPack.Sum((TMXPLogItem l) => (l.IsValidReceived ? l.Received : 0));
                        // Only sessions with a valid sent value are counted; the received sum
                        // above works the same way.
                        param.StatSent = queryLogDataByCertPack.Sum((TMXPLogItem l) => (l.IsValidSent ? l.Sent : 0));
                        //count all sessions which not have been interrupted
                        param.StatSessionCount = queryLogDataByCertPack.Count((TMXPLogItem l) => (l.ATEnd.Equals(DateTime.MinValue) || !l.ATSessionTime.Equals(TimeSpan.Zero)));
                        //
                        int indexG1 = 0, indexG2 = 0;

                        // Counted sessions are grouped by start day, each group ending at the
                        // latest end day of its sessions, with running sessions ending today in
                        // UTC. Index numbers the groups 1, 2, ... in the order GroupBy yields
                        // them.
                        var logg1 = queryLogDataByCertPack.Where(l => (l.ATEnd.Equals(DateTime.MinValue) || !l.ATSessionTime.Equals(TimeSpan.Zero)))
                            .GroupBy(l => l.ATStart.Date, l => (l.ATEnd.Equals(DateTime.MinValue) ? DateTime.UtcNow.Date : l.ATEnd.Date), (startDate, endDates) => new { Index = ++indexG1, StartDate = startDate, EndDate = endDates.Max() });
                        // The same grouping is built a second time with its own counter so it can
                        // be joined to the first; each counter starts at 1 because Sum enumerates
                        // each query once.
                        var logg2 = queryLogDataByCertPack.Where(l => (l.ATEnd.Equals(DateTime.MinValue) || !l.ATSessionTime.Equals(TimeSpan.Zero)))
                            .GroupBy(l => l.ATStart.Date, l => (l.ATEnd.Equals(DateTime.MinValue) ? DateTime.UtcNow.Date : l.ATEnd.Date), (startDate, endDates) => new { Index = ++indexG2, StartDate = startDate, EndDate = endDates.Max() });
                        // Each group is paired with the group before it in that order; a group is
                        // dropped when its start day equals the previous group's end day, and the
                        // first group has no predecessor and is always kept.
                        var logj_sel = logg1.GroupJoin(logg2, log1 => log1.Index - 1, log2 => log2.Index, (log1, logj) => new { log1, logj })
                            .SelectMany(a => a.logj.DefaultIfEmpty(), (a, log2d) => new { a, log2d }).Where(a => (a.a.log1.StartDate != (a.log2d == null ? DateTime.MinValue : a.log2d.EndDate))).Select(a => new { LogItem = a.a.log1 });
                        // Each kept group adds its end day minus start day plus one: groups for
                        // day 1 to 2 and day 2 to 3 keep only the first, giving 2 days.
                        param.StatSessionDays = (int)logj_sel.Sum(l => (l.LogItem.EndDate.Subtract(l.LogItem.StartDate).TotalDays + 1));
                        // Total session time in whole seconds; fractions are dropped by the int
                        // cast.
                        param.StatSessionTime = new TimeSpan(0, 0, (int)queryLogDataByCertPack.Sum(l => l.ATSessionTime.TotalSeconds));
                        // Distinct users in the log minus one: users A, A, B give 2 groups and 1
                        // change.
                        param.StatUserChanges = queryLogDataByCertPack.GroupBy(l => l.ATUser).Count() - 1;
                    }
                }
            }
            catch (Exception exc)
            {
                // Errors are logged and swallowed, so the device keeps whatever fields were set
                // before the failure.
                LogConfig.Generic.LOG_ERROR("ConfigVisTelephonyService.InitMobileControlDeviceFromTMXPCertItem", exc);
            }
        }

        //-----------------------------------------------------------------------------
        //
        public static bool IsPbxFreeSwitch(ATGuid a_guid)
        {
            // Only the type table is loaded here, not the name table; an empty result means the
            // load repeats on the next check.
            if (ConfigVisTelephonyServices.m_pbxTypeIntLookup.Count == 0)
            {
                var pbxManager = ConfigVisTelephonyServices.GetTelephonyConfigManager().PBXManager;

                if (pbxManager != null)
                {
                    ConfigVisTelephonyServices.m_pbxTypeIntLookup = pbxManager.QueryTypes();
                }
            }

            try
            {
                if (ConfigVisTelephonyServices.m_pbxTypeIntLookup.ContainsKey(a_guid))
                {
                    // True only for the plain FreeSwitch type; gateway and internal are checked by
                    // IsPbxFreeSwitchGateway.
                    return ((ATTPBXType)ConfigVisTelephonyServices.m_pbxTypeIntLookup[a_guid] == ATTPBXType.FreeSwitch) ? true : false;
                }
            }
            catch
            {
            }

            return false;
        }

        //-----------------------------------------------------------------------------
        //
        public static bool IsPbxFreeSwitchGateway(ATGuid a_guid)
        {
            if (ConfigVisTelephonyServices.m_pbxTypeIntLookup.Count == 0)
            {
                var pbxManager = ConfigVisTelephonyServices.GetTelephonyConfigManager().PBXManager;

                if (pbxManager != null)
                {
                    ConfigVisTelephonyServices.m_pbxTypeIntLookup = pbxManager.QueryTypes();
                }
            }

            try
            {
                if (ConfigVisTelephonyServices.m_pbxTypeIntLookup.ContainsKey(a_guid))
                {
                    // Both the FreeSwitch gateway and FreeSwitch internal types count as gateways,
                    // matching GetPBXEndpoints.
                    return ((ATTPBXType)ConfigVisTelephonyServices.m_pbxTypeIntLookup[a_guid] == ATTPBXType.FreeSwitchGateway ||
                        (ATTPBXType)ConfigVisTelephonyServices.m_pbxTypeIntLookup[a_guid] == ATTPBXType.FreeSwitchInternal) ? true : false;
                }
            }
            catch
            {
            }

            return false;
        }

        //-----------------------------------------------------------------------------
        //
        public static bool IsPbxMXP(ATGuid a_guid)
        {
            if (ConfigVisTelephonyServices.m_pbxTypeIntLookup.Count == 0)
            {
                var pbxManager = ConfigVisTelephonyServices.GetTelephonyConfigManager().PBXManager;

                if (pbxManager != null)
                {
                    ConfigVisTelephonyServices.m_pbxTypeIntLookup = pbxManager.QueryTypes();
                }
            }

            try
            {
                if (ConfigVisTelephonyServices.m_pbxTypeIntLookup.ContainsKey(a_guid))
                {
                    // A PBX counts as MXP when its type is Mobile.
                    return ((ATTPBXType)ConfigVisTelephonyServices.m_pbxTypeIntLookup[a_guid] ==
                        ATTPBXType.Mobile) ? true : false;
                }
            }
            catch
            {
            }

            return false;
        }
        //-----------------------------------------------------------------------------
        //
        public static bool IsPbxTapi(ATGuid a_guid)
        {
            if (ConfigVisTelephonyServices.m_pbxTypeIntLookup.Count == 0)
            {
                var pbxManager = ConfigVisTelephonyServices.GetTelephonyConfigManager().PBXManager;

                if (pbxManager != null)
                {
                    ConfigVisTelephonyServices.m_pbxTypeIntLookup = pbxManager.QueryTypes();
                }
            }

            try
            {
                if (ConfigVisTelephonyServices.m_pbxTypeIntLookup.ContainsKey(a_guid))
                {
                    // Used for line resources and PBX type info; any failure in the lookup gives
                    // false.
                    return ((ATTPBXType)ConfigVisTelephonyServices.m_pbxTypeIntLookup[a_guid] == ATTPBXType.TAPI) ? true : false;
                }
            }
            catch
            {
            }

            return false;
        }
        //-----------------------------------------------------------------------------
        //
        public static List<TMXPCertItem> QueryCertInfo(ATGuid? a_pbx, ATTMXPCertState? a_state, bool a_throwException)
        {
            List<TMXPCertItem> result;
            try
            {
                IATTMXPSettingsManager attMXPSettingsManager = ConfigVisTelephonyServices.GetTelephonyConfigManager().MXPSettingsManager;
                // Null owner means all owners; null PBX or state leaves that criterion open.
                result = attMXPSettingsManager.QueryCertInfoByOwner(null, a_pbx, a_state);
            }
            catch (Exception)
            {
                // With a_throwException false, failure gives an empty list instead of null.
                if (a_throwException)
                    throw;
                else
                    result = new List<TMXPCertItem>();
            }
            return result;
        }
        //-----------------------------------------------------------------------------
        //
        private static void RefreshAdressLineLookUp(string a_guid)
        {
            if (ConfigVisTelephonyServices.m_pbxLineManager == null)
            {
                ConfigVisTelephonyServices.m_pbxLineManager = ConfigVisTelephonyServices.GetTelephonyConfigManager().PBXLineManager;
            }

            // An empty GUID queries all lines; otherwise only the given one.
            ArrayList objectSerial = ConfigVisTelephonyServices.m_pbxLineManager.Query((a_guid.Length > 0) ? ATTPBXLineQueryParam.Guid : ATTPBXLineQueryParam.All, a_guid);

            lock (ConfigVisTelephonyServices.m_lineAddressLookUp.SyncRoot)
            {
                // Entries are only added or overwritten, never removed here; removed lines are
                // taken out by the change handler.
                foreach (ATTPBXLineObjectSerial lineSerial in objectSerial)
                {
                    if (ConfigVisTelephonyServices.m_lineAddressLookUp.ContainsKey(lineSerial.Guid.ToString()))
                    {
                        ConfigVisTelephonyServices.m_lineAddressLookUp[lineSerial.Guid.ToString()] = lineSerial.LineAddress;
                    }
                    else
                    {
                        ConfigVisTelephonyServices.m_lineAddressLookUp.Add(lineSerial.Guid.ToString(), lineSerial.LineAddress);
                    }
                }
            }
        }

        //-----------------------------------------------------------------------------
        /// <summary>
        /// create lookup for dialparam names to show handy names instead of guids.
        /// </summary>
        private static void RefreshDialParamLookUp()
        {
            var telConfigManager = ConfigVisTelephonyServices.GetTelephonyConfigManager();

            if (telConfigManager != null && telConfigManager.DialParamManager != null)
            {
                // Queries every dial parameter; the new table below then gets each GUID once.
                ArrayList objectSerial = telConfigManager.DialParamManager.Query(ATTDialParamQueryParam.All, "");

                // A new table is filled and then swapped in instead of being cleared, so readers
                // never see a half-filled table. It is an unsynchronized Hashtable, unlike the
                // initial one.
                Hashtable dialParamNameLookup = new Hashtable();

                foreach (ATTDialParamObjectSerial dialParam in objectSerial)
                {
                    // Keys are the dial parameters' ATGuid values, which GetDialParamName looks up
                    // with ATGuid keys.
                    dialParamNameLookup.Add(dialParam.Guid, dialParam.Name);
                }
                ConfigVisTelephonyServices.m_dialParamNameLookup = dialParamNameLookup;
            }
        }

        //-----------------------------------------------------------------------------
        /// <summary>
        /// create lookup for PBXnames to show handy names instead of guids.
        /// </summary>
        private static void RefreshPBXLookUp()
        {
            var telConfigManager = ConfigVisTelephonyServices.GetTelephonyConfigManager();

            if (telConfigManager != null && telConfigManager.PBXManager != null)
            {
                // Both tables are replaced by new objects from the PBX manager rather than cleared
                // and filled.
                ConfigVisTelephonyServices.m_pbxNameLookup = telConfigManager.PBXManager.QueryNames();
                ConfigVisTelephonyServices.m_pbxTypeIntLookup = telConfigManager.PBXManager.QueryTypes();
            }
        }

        //-----------------------------------------------------------------------------
        public static void UpdateCertStatus(ATGuid? a_userGuid, ATGuid? a_pbxGuid, bool a_throwException)
        {
            try
            {
                IATTMXPSettingsManager attMXPSettingsManager = ConfigVisTelephonyServices.GetTelephonyConfigManager().MXPSettingsManager;
                // Passing nulls refreshes all users or all PBXs, as the container call does.
                attMXPSettingsManager.UpdateCertStatus(a_userGuid, a_pbxGuid);
            }
            catch (Exception)
            {
                if (a_throwException)
                    throw;
            }
        }

        //--------------------------------------------------------------
        //
        public static void UpdateLineState(ref ATVisualTransportContainer a_container)
        {
            // Any failure, such as a missing admin service, leaves the container unchanged.
            try
            {
                ATGuidCollection tApiDeviceList = new ATGuidCollection();

                // Only objects of type "Line.Object" are watched and updated; their IDs must be
                // GUID text.
                foreach (IATVisualObject obj in a_container)
                {
                    if (obj.ObjectType == "Line.Object")
                    {
                        tApiDeviceList.Add(new ATGuid(obj.ID));
                    }
                }
                using ATTAdmin objAdmin = new ATTAdmin(ATObjectFactory.Instance.ServerObjects);
                // Earlier watches are cleared so only the lines of this container are updated.
                objAdmin.ClearObjectWatch();
                objAdmin.CreateObjectWatch(tApiDeviceList, ATTAdminObject.PBXLine, ATTAdminObjectWatch.State, ATTAdminObjectWatch.None);
                objAdmin.UpdateWatchedObjects(tApiDeviceList);

                foreach (IATVisualObject obj in a_container)
                {
                    if (obj.ObjectType == "Line.Object")
                    {
                        // The object data of each line object must be CFGLineData, as the cast
                        // would throw otherwise.
                        CFGLineData stateData = (CFGLineData)obj.ObjectData;
                        try
                        {
                            var resState = objAdmin.GetObjectState(new ATGuid(obj.ID));
                            stateData.StateInfo = new CFGTelLineStateInfo(GetLineState(resState.PBXLineState), resState.GetStateDescription(1, "\n"));
                        }
                        catch
                        {
                            // A line whose state cannot be read is shown as Unknown with no
                            // description.
                            stateData.StateInfo = new CFGTelLineStateInfo(GetLineState(ATTPBXLineState.Unknown), "");
                        }
                    }
                }
            }
            catch
            {
            }
        }

        //--------------------------------------------------------------
        //
        public static void UpdatePBXState(ref ATVisualTransportContainer a_container)
        {
            try
            {
                ATGuidCollection tApiDeviceList = new ATGuidCollection();

                foreach (IATVisualObject obj in a_container)
                {
                    // Only objects of type "PBX.Object" are watched and updated.
                    if (obj.ObjectType == "PBX.Object")
                    {
                        tApiDeviceList.Add(new ATGuid(obj.ID));
                    }
                }
                using ATTAdmin objAdmin = new ATTAdmin(ATObjectFactory.Instance.ServerObjects);
                objAdmin.ClearObjectWatch();
                objAdmin.CreateObjectWatch(tApiDeviceList, ATTAdminObject.PBX, ATTAdminObjectWatch.State, ATTAdminObjectWatch.None);
                objAdmin.UpdateWatchedObjects(tApiDeviceList);

                foreach (IATVisualObject obj in a_container)
                {
                    if (obj.ObjectType == "PBX.Object")
                    {

                        // The object data must be CFGPBXData; its state is replaced in place, so
                        // the container needs no reassignment.
                        CFGPBXData stateData = (CFGPBXData)obj.ObjectData;
                        try
                        {
                            var resState = objAdmin.GetObjectState(new ATGuid(obj.ID));
                            stateData.StateInfo = new CFGTelPBXStateInfo(GetPBXState(resState.PBXState), resState.GetStateDescription(1, "\n"));
                        }
                        catch
                        {
                            // A PBX whose state cannot be read is shown as Unknown with no
                            // description.
                            stateData.StateInfo = new CFGTelPBXStateInfo(GetPBXState(ATTPBXState.Unknown), "");
                        }
                    }
                }
            }
            catch
            {
            }
        }
        //-----------------------------------------------------------------------------
        //
        public static void TelConfigManager_OnConfigChange(ATTConfigObject a_objectType,
            ATGuid a_guid,
            ATTConfigChangeReason a_reason,
            ATTConfigObjectChange a_change,
            ATTConfigObjectSerial a_deletedObject)
        {
            // Only the three object types registered in GetTelephonyConfigManager arrive here;
            // other types fall through the switch and change nothing.
            switch (a_objectType)
            {
                case ATTConfigObject.DialParam:
                    {
                        // Names are rebuilt whole and line addresses reloaded in full, so the next
                        // display shows the changed parameters.
                        ConfigVisTelephonyServices.RefreshDialParamLookUp();
                        ConfigVisTelephonyServices.RefreshAdressLineLookUp("");
                        break;
                    }
                case ATTConfigObject.PBX:
                    {
                        // Lines without a dial param of their own take the PBX's, so their addresses are reloaded too.
                        ConfigVisTelephonyServices.RefreshPBXLookUp();
                        ConfigVisTelephonyServices.RefreshAdressLineLookUp("");
                        break;
                    }
                case ATTConfigObject.PBXLine:
                    {
                        // New or changed lines are re-queried one by one. Removed lines are taken
                        // out of the cache.
                        if (a_reason != ATTConfigChangeReason.Remove)
                            ConfigVisTelephonyServices.RefreshAdressLineLookUp(a_guid.ToString());
                        // Removal takes the line out of the address cache under its lock, so a
                        // later GetLineAddress queries the server again.
                        if (a_reason == ATTConfigChangeReason.Remove)
                        {
                            lock (ConfigVisTelephonyServices.m_lineAddressLookUp.SyncRoot)
                            {
                                if (ConfigVisTelephonyServices.m_lineAddressLookUp.ContainsKey(a_guid.ToString()))
                                {
                                    ConfigVisTelephonyServices.m_lineAddressLookUp.Remove(a_guid.ToString());
                                }
                            }
                        }
                        break;
                    }
            }
        }
        #endregion
    }
}
