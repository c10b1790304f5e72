/*
 * Serves the property page of a single PBX line. GetParameter loads the line by guid from the
 * telephony configuration manager and packs it into a CFGLineParam, together with lookup lists of
 * dial parameters, active PBXs and line settings. Execute takes an edited parameter back, copies
 * its fields onto a freshly queried line record and saves it with Modify. GetGenericParameter
 * wraps the same data for callers that use the generic parameter form, and Execute accepts either
 * form. Failures do not escape these methods; they come back as error parameter objects or error
 * results.
 */
using System;
using System.Collections;
using CALBEREL.Atlas;
using CALBEREL.Atlas.Config;
using CALBEREL.Atlas.Config.Base;
using CALBEREL.Atlas.ExtensionMethods.Data;
using CALBEREL.Atlas.Security;
using CALBEREL.Atlas.Telephony.Config;
using CALBEREL.Atlas.Visualization;
using CALBEREL.Atlas.Visualization.ATVisualServices;
using CALBEREL.Atlas.Visualization.Config;
using CALBEREL.Atlas.Telephony.Hosting;

namespace CALBEREL.Atlas.Visualization.Config.Telephony
{
    /// <summary>
    /// Declared as an OpenObject action that needs Editor authorization; ActionManagerLine
    /// registers an instance of it.
    /// </summary>
    [ATVisualActionType(
            ActionType = ATVisualActionTypes.OpenObject,
            ActionAuthorizationLevel = ATVisualActionAuthorizationLevels.Editor)]
    class ActionLineProperty : ActionTelConfigLineBaseClass
    {
        #region constructor
        /// <summary>
        /// Internal constructor; in this code instances are created by ActionManagerLine when it
        /// collects its actions.
        /// </summary>
        internal ActionLineProperty()
        {
        }
        #endregion

        #region public methods
        /*---------------------------------------------------------------*/
        public override IATVisualParamObject GetParameter(
                string a_containerID,
                string a_objectID)
        /*---------------------------------------------------------------*/
        {
            // retVal is assigned on every path (found, not found, exception), so callers get a
            // CFGLineParam that holds either the line data or an error text.
            CFGLineParam retVal = null;
            try
            {
                // The manager is fetched on each call. Its PBX-line, PBX and dial-parameter
                // sub-managers serve all the lookups below.
                IATTConfigManager ConfigManager = ConfigVisTelephonyServices.GetTelephonyConfigManager();
                IATTPBXLineManager PBXLineManager = ConfigManager.PBXLineManager;
                IATTPBXManager PBXManager = ConfigManager.PBXManager;
                IATTDialParamManager dialParamMgr = ConfigManager.DialParamManager;

                // The query matches on the line guid and only the first result is read; an empty
                // list leads to the not-found parameter.
                ArrayList arr = PBXLineManager.Query(ATTPBXLineQueryParam.eqGuid, a_objectID);
                IEnumerator ienum = arr.GetEnumerator();
                if (ienum.MoveNext())
                {
                    ATTPBXLineObjectSerial lineSerial = (ATTPBXLineObjectSerial)ienum.Current;
                    // The three trailing lists feed the editor's choice fields: every
                    // dial-parameter type, only the active PBXs, and the line settings for this
                    // line's PBX. The Enabled flag is passed negated, and Execute negates
                    // parameter.Active again when it stores the flag.
                    retVal = ParamObjectFactory.CreateLineParam(
                                        lineSerial.Guid, 
                                        lineSerial.Name,
                                        lineSerial.ModifyTimeStamp, 
                                        lineSerial.LineAddressDID,
                                        lineSerial.PBXGuid,
                                        lineSerial.DialParamGuid,
                                        lineSerial.PBXLineVarConfigGuid,
                                        lineSerial.Computer,
                                        !lineSerial.Enabled,
                                        ParamObjectFactory.GetCTIParameters(lineSerial.VarConfig, null),
                                        CreateDialParamNameList(dialParamMgr.Query(ATTDialParamQueryParam.AllTypes, "")),
                                        CreatePBXNameList(PBXManager.Query(ATTPBXQueryParam.AllActivePBX, "")),
                                        CreateLineSettingList(PBXManager, lineSerial.PBXGuid));
                    
                    // IsPbxEnabled yields the negation of the PBX record's Enabled field. If the
                    // factory had returned null, this line would throw and the catch below would
                    // turn that into an error parameter.
                    retVal.PbxEnabled = IsPbxEnabled(lineSerial.PBXGuid);
                    retVal.DCObjectInfo = DirectoryConnector.DCService.Instance.GetObjectInfo(lineSerial.Guid);
                    // Reached only for a successfully loaded line, after every field has been set.
                    retVal.AddChangeListener();
                }
                else
                {
                    // Error parameter built from a resource text; nothing is logged on this path.
                    retVal = new CFGLineParam(ResX.Ids_ErrLinePropertiesExceptionNotFound);
                }
            }
            catch (Exception ex)
            {
                LogConfig.Generic.LOG_ERROR("ActionLineProperty.GetParameter", ex);
                // The message loses trailing periods, then surrounding whitespace. For example,
                // "Timeout.." becomes "Timeout", but "Timeout. " becomes "Timeout." because the
                // trailing space stops TrimEnd before it reaches the period.
                retVal = new CFGLineParam(ResX.Ids_ErrLinePropertiesException(ex.Message.TrimEnd(new char[] { '.' }).Trim()));
            }
            return retVal;
        }

        /// <summary>
        /// Looks up the PBX by guid and returns the negation of its stored Enabled field, reading
        /// only the first match. It returns false when no PBX has that guid.
        /// </summary>
        private bool IsPbxEnabled(ATGuid a_pbxGuid)
        {
            IATTConfigManager ConfigManager = ConfigVisTelephonyServices.GetTelephonyConfigManager();
            IATTPBXManager PBXManager = ConfigManager.PBXManager;
            ArrayList arr = PBXManager.Query(ATTPBXQueryParam.eqGuid, a_pbxGuid.ToString());
            if (arr.Count > 0)
            {
                ATTPBXObjectSerial pbx = (ATTPBXObjectSerial)arr[0];
                return !pbx.Enabled;
            }
            return false;
        }

        /*---------------------------------------------------------------*/
        public override ATVisualParamGeneric GetGenericParameter(string a_containerID, string a_objectID)
        /*---------------------------------------------------------------*/
        {
            // The cast holds because GetParameter above yields a CFGLineParam on every path, so
            // error parameters are wrapped into the generic form as well.
            CFGLineParam parameter = (CFGLineParam)GetParameter(a_containerID, a_objectID);
            return ParamObjectFactory.CreateGenericParm(a_containerID, parameter);
        }

        /*---------------------------------------------------------------*/
        public override ATVisualActionInfo GetActionInfo(
            string a_objectID,
            string a_objectType,
            object a_objectInfo)
        /*---------------------------------------------------------------*/
        {
            // Makes this the default action for a line, shown in normal display style; the object
            // arguments do not change the result.
            ATVisualActionInfo visualActionInfo = new ATVisualActionInfo(ActionID, DisplayName);
            visualActionInfo.AddProperty("DefaultAction", "true");
            visualActionInfo.AddProperty(
                "DisplayStyle",
                ATVisualServices.EnDisplayStyle.NORMAL);
            return visualActionInfo;
        }

        /*---------------------------------------------------------------*/
        public override IATVisualActionResult Execute(
            string a_containerID,
            string a_objectID,
            IATVisualParamObject a_param)
        /*---------------------------------------------------------------*/
        {
            try
            {
                // A CFGLineParam is used as is, and an ATVisualParamGeneric is converted through
                // ParamObjectFactory. Anything else, null included, returns a wrong-object-type
                // error without touching the configuration.
                CFGLineParam parameter = a_param as CFGLineParam;
                if (parameter == null)
                {
                    ATVisualParamGeneric genericParm = a_param as ATVisualParamGeneric;
                    if (genericParm == null)
                    {
                        ATVisualParamObjectError errObj = new ATVisualParamObjectError(
                                ResX.Ids_ErrActionWrongObjectType);
                        return new ATVisualActionResultError(errObj);
                    }
                    parameter = ParamObjectFactory.GetCFGLineParm(genericParm);
                }

                IATTConfigManager ConfigManager = ConfigVisTelephonyServices.GetTelephonyConfigManager();
                IATTPBXLineManager PBXLineManager = ConfigManager.PBXLineManager;

                // The line is read again from the configuration, so only the fields copied below
                // change. A missing guid throws and ends in the general catch, which logs it and
                // returns an error result.
                ArrayList arr = PBXLineManager.Query(ATTPBXLineQueryParam.eqGuid, a_objectID);
                if (arr.Count == 0)
                {
                    throw new Exception(ResX.Ids_Ex_noObjectWithGUIDFound(a_objectID));
                }
                ATTPBXLineObjectSerial lineSerial = (ATTPBXLineObjectSerial)arr[0];
                // The line-setting guid goes into PBXLineVarConfigGuid, and Enabled is stored as
                // the negation of Active.
                lineSerial.Name = parameter.Name;
                lineSerial.ModifyTimeStamp = parameter.ModifyTimeStamp;
                lineSerial.LineAddressDID = parameter.AddressDID;
                lineSerial.PBXGuid = parameter.PbxGuid;
                lineSerial.DialParamGuid = parameter.DialParamGuid;
                lineSerial.PBXLineVarConfigGuid = parameter.LineSettingGuid;
                lineSerial.Computer = parameter.Computer;
                lineSerial.Enabled = !parameter.Active;
                // The old VarConfig entries are replaced entirely by the key and value of each
                // undeleted row of the extended-settings table, both taken with ToString; an empty
                // table leaves VarConfig empty.
                ATStringDictionary varSettings = lineSerial.VarConfig;
                varSettings.Clear();
                foreach (System.Data.DataRow row in parameter.ExtendedSettings.Tables[ConfigParamGeneric.CFGExtendedSettings].Rows.Undeleted())
                {
                    varSettings.Add(row[ConfigParamGeneric.cExtendedSettingsColKeyName].ToString(),
                                    row[ConfigParamGeneric.cExtendedSettingsColKeyValue].ToString());
                }

                // The record is passed by ref, so the manager may hand back a changed object.
                PBXLineManager.Modify(ref lineSerial);
            }
            catch (ATSecurityException se)
            {
                // Security failures return their own message without logging. This catch must come
                // before the general one, because C# rejects a derived-type catch placed after its
                // base type.
                ATVisualParamObjectError errObj = new ATVisualParamObjectError(se.GetExceptionMessage());
                return new ATVisualActionResultError(errObj);
            }
            catch (Exception ex)
            {
                // Every other failure, including the not-found case, is logged and its raw message
                // is returned.
                LogConfig.Generic.LOG_ERROR("ActionLineProperty.Execute", ex);
                ATVisualParamObjectError errObj = new ATVisualParamObjectError(ex.Message);
                return new ATVisualActionResultError(errObj); ;
            }

            // Reached only when Modify returned without throwing.
            return new ATVisualActionResultOk();
        }
        #endregion

        #region public properties
        public override string ActionID
        {
            get { return "Line.ActionIdProperty"; }
        }

        /*---------------------------------------------------------------*/
        public override string DisplayName
        /*---------------------------------------------------------------*/
        {
            get { return ResX.Ids_ActionLineProperty; }
        }
        #endregion
    }
}
