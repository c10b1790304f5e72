/*
 * Answers a query for descriptions of the extended settings that apply to a PBX, a dial parameter
 * or a line. Execute picks one of three private overloads by the runtime type of the parameter;
 * each overload takes either the stored record found by GUID or a fresh object filled from the
 * form values, and asks its manager for the var config info list. A shared helper turns that list
 * into a DataSet, which is wrapped in a CFGResourceListResultParm. Any other parameter type,
 * including null, yields an error result.
 */
using System;
using System.Data;
using CALBEREL.Atlas;
using CALBEREL.Atlas.Visualization;
using CALBEREL.Atlas.Visualization.Config;
using CALBEREL.Atlas.Config.Base;
using CALBEREL.Atlas.Telephony.Config;
using CALBEREL.Atlas.Security;

namespace CALBEREL.Atlas.Visualization.Config.Telephony
{
    [ATVisualActionTypeAttribute(ActionType = ATVisualActionTypes.VarConfigQuery, ActionAuthorizationLevel = ATVisualActionAuthorizationLevels.Regular)]
    internal class ActionGetExtendedSettingsInfo : ATVisualAction
    {
        internal ActionGetExtendedSettingsInfo() { }

        public override IATVisualParamObject GetParameter(string a_containerID, string a_objectID)
        {
            return null;
        }

        public override ATVisualActionInfo GetActionInfo(string a_objectID, string a_objectType, object a_objectInfo)
        {
            ATVisualActionInfo aInfo = new ATVisualActionInfo(ActionID, DisplayName);
            // Only the Hidden property is added, as a boolean true, and no display style is set.
            aInfo.AddProperty((string)ATVisualActionInfoExtensions.PropIDs.Hidden, true);
            return aInfo;
        }

        public override IATVisualActionResult Execute(string a_containerID, string a_objectID, IATVisualParamObject a_param)
        {
            try
            {
                CFGResourceListResultParm retParam = null;

                //PBX
                if (a_param is CFGPBXParam)
                {
                    // The three type checks are separate ifs, not else-ifs, so if an object passed
                    // more than one check the last matching branch would decide the result.
                    retParam = new CFGResourceListResultParm(this.GetExtendedSettingsInfo((CFGPBXParam)a_param));
                }

                //DialParm
                if (a_param is CFGDialParam)
                {
                    retParam = new CFGResourceListResultParm(this.GetExtendedSettingsInfo((CFGDialParam)a_param));
                }

                //LineParam
                if (a_param is CFGLineParam)
                {
                    retParam = new CFGResourceListResultParm(this.GetExtendedSettingsInfo((CFGLineParam)a_param));
                }


                // Still null when a_param is null or of none of the three types, since an is test
                // is false for null.
                if (retParam == null)
                {
                    // The message is fixed text naming the allowed parameter types, returned as it
                    // stands rather than from resources.
                    return new ATVisualActionResultError(new ATVisualParamObjectError("Programmierfehler: Für die Aktion ActionGetVarConfig sind nur Parameter vorm Type CFGPBXParm,CFGDialParm und CFGLineParm zulässig!"));
                }

                return new ATVisualActionResultOk(retParam);
            }
            catch (ATSecurityException ex)
            {
                // Security exceptions are returned without logging; all others are logged first.
                return new ATVisualActionResultError(new ATVisualParamObjectError(ex.GetExceptionMessage()));
            }
            catch (Exception ex)
            {
                CALBEREL.Atlas.Config.LogConfig.Generic.LOG_ERROR("ActionGetVarConfigInfo.Execute", ex);
                return new ATVisualActionResultError(new ATVisualParamObjectError(ex.Message));
            }
        }


        #region Privates
        private DataSet GetExtendedSettingsInfo(CFGDialParam a_parm)
        {
            IATTConfigManager telephonyConfigManager = ConfigVisTelephonyServices.GetTelephonyConfigManager();
            IATTDialParamManager dialParammanager = telephonyConfigManager.DialParamManager;
            // The GetNew object is the fallback: it is used when the GUID lookup finds nothing,
            // and it is the object filled from the form when the GUID is empty.
            ATTDialParamObjectSerial dialParam = (ATTDialParamObjectSerial)dialParammanager.GetNew();


            // A non-empty GUID means the stored values are used and the form values in a_parm are
            // ignored; if the query finds no row, the untouched GetNew object is used, not the
            // form values.
            if (!a_parm.Guid.IsEmptyGuid)
            {
                System.Collections.ArrayList lst = dialParammanager.Query(ATTDialParamQueryParam.QueryByGuid, a_parm.Guid.ToString());
                if (lst.Count > 0)
                {
                    // Only the first element of the query result is used.
                    dialParam = (ATTDialParamObjectSerial)lst[0];
                }
            }
            else
            {
                // For an empty GUID the form values are copied with the same field mapping as
                // ActionDialParamNew.Execute.
                dialParam.Name = a_parm.Name;
                dialParam.ModifyTimeStamp = a_parm.ModifyTimeStamp;
                dialParam.CountryCode = a_parm.CountryPreDialNumber;
                dialParam.AreaCode = a_parm.CityPreDialNumber;
                dialParam.HomeNumber = a_parm.MainNumber;
                dialParam.InternalCnoLength = a_parm.LenInternalNumber;
                dialParam.TrkAccessCode = a_parm.OfficePreDialNumber;
                dialParam.TrkAccessCodePrivate = a_parm.OfficePreDialNumberPrivate;
                dialParam.StripTrkAccessCodeInc = a_parm.IncomingEleminateOfficePreDialNumber;
                dialParam.StripTrkAccessCodeOut = a_parm.OutcomingEleminateOfficePreDialNumber;

            }

            System.Collections.ArrayList configInfo = dialParammanager.GetVarConfigInfo(dialParam);

            return this.GetGetExtendedSettingsInfoDataSet(configInfo);
        }

        private DataSet GetExtendedSettingsInfo(CFGLineParam a_parm)
        {
            IATTConfigManager telephonyConfigManager = ConfigVisTelephonyServices.GetTelephonyConfigManager();
            IATTPBXLineManager linemanger = telephonyConfigManager.PBXLineManager;
            ATTPBXLineObjectSerial line = (ATTPBXLineObjectSerial)linemanger.GetNew();

            // Same lookup pattern as the dial parameter overload: the stored line when the GUID is
            // non-empty and found, otherwise the GetNew object, filled from the form only when the
            // GUID is empty.
            if (!a_parm.Guid.IsEmptyGuid)
            {

                System.Collections.ArrayList lst = linemanger.Query(ATTPBXLineQueryParam.QueryByGuid, a_parm.Guid.ToString());
                if (lst.Count > 0)
                {
                    line = (ATTPBXLineObjectSerial)lst[0];
                }
            }
            else
            {
                line.Name = a_parm.Name;
                line.ModifyTimeStamp = a_parm.ModifyTimeStamp;
                line.LineAddressDID = a_parm.AddressDID;
                line.PBXGuid = a_parm.PbxGuid;
                line.DialParamGuid = a_parm.DialParamGuid;
                line.Computer = a_parm.Computer;
                line.Enabled = !a_parm.Active;
            }
            System.Collections.ArrayList configInfo = linemanger.GetVarConfigInfo(line);

            return GetGetExtendedSettingsInfoDataSet(configInfo);
        }

        private DataSet GetExtendedSettingsInfo(CFGPBXParam a_parm)
        {
            IATTConfigManager telephonyConfigManager = ConfigVisTelephonyServices.GetTelephonyConfigManager();
            IATTPBXManager pbxManager = telephonyConfigManager.PBXManager;
            ATTPBXObjectSerial pbx;

            // pbx is assigned from GetNew before the GUID check so it has a value on every path,
            // including a GUID query that returns no rows.
            pbx = (ATTPBXObjectSerial)pbxManager.GetNew();

            if (!a_parm.Guid.IsEmptyGuid)
            {
                System.Collections.ArrayList lst = pbxManager.Query(ATTPBXQueryParam.QueryByGuid, a_parm.Guid.ToString());
                if (lst.Count > 0)
                {
                    pbx = (ATTPBXObjectSerial)lst[0];
                }
            }
            else
            {
                pbx.Name = a_parm.Name;
                pbx.Enabled = !a_parm.Inactive;
                pbx.ModifyTimeStamp = a_parm.ModifyTimeStamp;
                // PbxType and LogMode are cast to the telephony enums ATTPBXType and
                // ATTPBXLogMode.
                pbx.PBXType = (ATTPBXType)a_parm.PbxType;
                pbx.HostIPAddress = a_parm.HostIPAddress;
                pbx.Port = a_parm.Port;
                pbx.DialParamGuid = a_parm.DialParam;
                pbx.LogMode = (ATTPBXLogMode)a_parm.LogMode;
                pbx.LogPath = a_parm.LogPath;
            }

            System.Collections.ArrayList plhConfigInfo;
            // QueryLineVarConfig selects the list: true asks GetPBXLineVarConfigInfo for the PBX's
            // line-level info, false asks GetVarConfigInfo for the PBX's own.
            if (a_parm.QueryLineVarConfig)
            {
                plhConfigInfo = pbxManager.GetPBXLineVarConfigInfo(pbx);
            }
            else
            {
                plhConfigInfo = pbxManager.GetVarConfigInfo(pbx);
            }
            return GetGetExtendedSettingsInfoDataSet(plhConfigInfo);
        }

        
        private DataSet GetGetExtendedSettingsInfoDataSet(System.Collections.ArrayList a_configInfo)
        {
            // The DataSet from ATExtendedSettingsFactory must already contain the table named
            // ATExtendedSettingsInfo.TableName, since rows are created and added there.
            DataSet retDS = ATExtendedSettingsFactory.CreateDefaultExtendedSettingsInfo();
            //Daten Zusammenbasteln

            foreach (ATTVarConfigInfo varConfigInfo in a_configInfo)
            {
                // The foreach casts each element to ATTVarConfigInfo, so an element of another
                // type throws InvalidCastException, which Execute turns into an error result; an
                // empty list yields the table with no rows.
                DataRow rowVarconInfo = retDS.Tables[ATExtendedSettingsInfo.TableName].NewRow();
                rowVarconInfo[ATExtendedSettingsInfo.Cols.Name] = varConfigInfo.Name;
                rowVarconInfo[ATExtendedSettingsInfo.Cols.Description] = varConfigInfo.Description;
                rowVarconInfo[ATExtendedSettingsInfo.Cols.DefaultValue] = varConfigInfo.DefaultValue;
                // FullDescription goes to the predefined-values description column, and Help is
                // always empty.
                rowVarconInfo[ATExtendedSettingsInfo.Cols.DescriptionPredefinedValues] = varConfigInfo.FullDescription;
                rowVarconInfo[ATExtendedSettingsInfo.Cols.Help] = string.Empty;

                retDS.Tables[ATExtendedSettingsInfo.TableName].Rows.Add(rowVarconInfo);
            }
            // AcceptChanges marks the added rows as unchanged, so the returned set carries no
            // pending row additions.
            retDS.AcceptChanges();
            return retDS;
        }

        #endregion
        #region ATVisualAction-Members

        public override string ActionID
        {
            get { return "Generic.ActionIdGetExtendedSettingsInfo"; }
        }

        public override string DisplayName
        {
            get { return CALBEREL.Atlas.Config.Base.ResX.Ids_ActionGetVarConfigInfo; }
        }
        #endregion
    }
}
