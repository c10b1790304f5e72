/*
 * Creates a new PBX line from the line container. GetParameter builds the input form: it takes
 * defaults from a fresh line template from the line manager and adds choice lists of dial
 * parameters, PBXs and line settings, but returns an error object when no PBX exists.
 * GetGenericParameter wraps that form as a generic parameter. Execute accepts either form, copies
 * its fields onto a new template, rebuilds VarConfig from the extended settings table, and calls
 * Create.
 */
using System;
using System.Data;
using CALBEREL.Atlas;
using CALBEREL.Atlas.Telephony.Config;
using CALBEREL.Atlas.Visualization;
using CALBEREL.Atlas.Visualization.ATVisualServices;
using LogConfig = CALBEREL.Atlas.Config.LogConfig;
using CALBEREL.Atlas.Config.Base;
using CALBEREL.Atlas.ExtensionMethods.Data;

namespace CALBEREL.Atlas.Visualization.Config.Telephony
{
    [ATVisualActionType(
        ActionType=ATVisualActionTypes.CreateNew,
        ActionAuthorizationLevel=ATVisualActionAuthorizationLevels.UserAction,
        IsContainerAction=true)]
    class ActionLineNew : ActionTelConfigLineBaseClass
    {
        internal ActionLineNew() {
        }

        public override IATVisualParamObject GetParameter(string a_containerID, string a_objectID)
        {
            // GetParameter has no try block, so any exception raised while reaching the managers
            // or querying goes straight to the caller.
            IATTConfigManager l_cfgTelephony = ConfigVisTelephonyServices.GetTelephonyConfigManager();
            IATTPBXLineManager l_cfgPBXLine = l_cfgTelephony.PBXLineManager;
            IATTPBXManager l_cfgPBX = l_cfgTelephony.PBXManager;
            IATTDialParamManager l_cfgDialParam = l_cfgTelephony.DialParamManager;
            
            // The PBX count and the new template are both fetched before the check. With zero PBXs
            // the caller gets the error object instead of a form.
            int l_numPBX = l_cfgPBX.Query(ATTPBXQueryParam.All, "").Count;
            ATTPBXLineObjectSerial l_lineNew = l_cfgPBXLine.GetNew();

            if (l_numPBX == 0)
            {
                return new ATVisualParamObjectError(CALBEREL.Atlas.Config.Base.ResX.Ids_LineCreateNotPossibleNoPBX);
            }

            // The empty guid stands for a line that does not exist yet. The line-setting list is
            // built for the template's default PBXGuid.
            return ParamObjectFactory.CreateLineParam(
                ATGuid.EmptyGuid(),
                l_lineNew.Name,
                l_lineNew.ModifyTimeStamp,
                l_lineNew.LineAddressDID,
                l_lineNew.PBXGuid,
                l_lineNew.DialParamGuid,
                l_lineNew.PBXLineVarConfigGuid,
                l_lineNew.Computer,
                false,
                ParamObjectFactory.GetCTIParameters(null,null),
                CreateDialParamNameList(l_cfgDialParam.Query(ATTDialParamQueryParam.All, "")),
                CreatePBXNameList(l_cfgPBX.Query(ATTPBXQueryParam.All, "")),
                CreateLineSettingList(l_cfgPBX, l_lineNew.PBXGuid));
        }

        /// <summary>
        /// Without a PBX, GetParameter returns its error object, the cast yields null, and no
        /// generic parameter is given.
        /// </summary>
        public override ATVisualParamGeneric GetGenericParameter(string a_containerID, string a_objectID)
        {
            // Without a PBX, GetParameter gives its error object and there is no generic
            // parameter; the client gets the error from GetParameter.
            CFGLineParam l_cfgLine = GetParameter(a_containerID, a_objectID) as CFGLineParam;
            if (l_cfgLine == null)
                return null;
            return ParamObjectFactory.CreateGenericParm(a_containerID, l_cfgLine);
        }

        public override ATVisualActionInfo GetActionInfo(string a_objectID, string a_objectType, object a_objectInfo)
        {
            ATVisualActionInfo l_info = new ATVisualActionInfo(ActionID, DisplayName);
            l_info.AddProperty("DisplayStyle", ATVisualServices.EnDisplayStyle.VisualPage);
            return l_info;      
        }

        public override IATVisualActionResult Execute(string a_containerID, string a_objectID, IATVisualParamObject a_param)
        {
            try
            {
                // Execute a_param is normaly from Type CFGLineParam
                CFGLineParam l_param = a_param as CFGLineParam;
                if (l_param == null)
                {
                    // Workaround for parameters with a grid
                    ATVisualParamGeneric l_param2 = a_param as ATVisualParamGeneric;
                    if (l_param2 == null)
                    {
                        ATVisualParamObjectError l_tableError = new ATVisualParamObjectError(CALBEREL.Atlas.Config.Base.ResX.Ids_ErrActionWrongObjectType);
                        return new ATVisualActionResultError(l_tableError);
                    }
                    // The generic form is converted back into a CFGLineParam, so everything below
                    // handles a single type.
                    l_param = ParamObjectFactory.GetCFGLineParm(l_param2);
                }

                IATTConfigManager l_cfgManager = ConfigVisTelephonyServices.GetTelephonyConfigManager();
                IATTPBXLineManager l_lineManager = l_cfgManager.PBXLineManager;
                // A fresh template is taken from the manager, and then the form values overwrite
                // its fields.
                ATTPBXLineObjectSerial l_lineNew = l_lineManager.GetNew();

                l_lineNew.Name = l_param.Name;
                l_lineNew.ModifyTimeStamp = l_param.ModifyTimeStamp;
                l_lineNew.LineAddressDID = l_param.AddressDID;
                l_lineNew.PBXGuid = l_param.PbxGuid;
                l_lineNew.DialParamGuid = l_param.DialParamGuid;
                l_lineNew.PBXLineVarConfigGuid = l_param.LineSettingGuid;
                l_lineNew.Computer = l_param.Computer;

                // Enabled is the negation of Active: Active true stores Enabled false.
                l_lineNew.Enabled = !l_param.Active;

                ATStringDictionary l_dict = l_lineNew.VarConfig;
                // Clearing first means VarConfig holds only the rows in the table; defaults from
                // the template are dropped.
                l_dict.Clear();
                // Columns 4 and 5 are read by position as key and value. A missing
                // ExtendedSettings table throws, and the general catch turns that into an error
                // result.
                foreach (DataRow l_row in l_param.ExtendedSettings.Tables["ExtendedSettings"].Rows.Undeleted())
                {
                    l_dict.Add(l_row[4].ToString(), l_row[5].ToString());
                }


                // Create receives the template by ref; l_lineNew is not read again afterwards.
                l_lineManager.Create(ref l_lineNew);
            }
            catch (CALBEREL.Atlas.Security.ATSecurityException l_e)
            {
                // Security exceptions are returned without being logged; other exceptions are
                // logged under ActionLineNew.Execute.
                return new ATVisualActionResultError(new ATVisualParamObjectError(l_e.GetExceptionMessage()));

            }
            catch (Exception l_e)
            {
                LogConfig.Generic.LOG_ERROR("ActionLineNew.Execute", l_e);
                return new ATVisualActionResultError(new ATVisualParamObjectError(l_e.Message));
            }            
            
            return new ATVisualActionResultOk();
        }

        public override string ActionID
        {
            get { return "Line.ActionIdNew"; }
        }

        public override string DisplayName
        {
            get { return ResX.Ids_ActionLineNew; }
        }
    }
}
