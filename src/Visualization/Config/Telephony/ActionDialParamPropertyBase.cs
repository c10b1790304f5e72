/*
 * Loads and saves dial parameter records for the visual configuration layer by moving data between
 * the telephony config manager's serial objects and CFGDialParam parameter objects. GetDialParam
 * looks a record up by GUID and hands it to ConvertToCfgDialParam, which builds the visual object.
 * SaveAsDialParamSerial goes the other way: it fetches the stored record again, overwrites its
 * fields from the edited parameter object and writes it back through the manager. Derived actions
 * share these static helpers, so no state is kept between calls.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using CALBEREL.Atlas.Config;
using CALBEREL.Atlas.Config.Base;
using CALBEREL.Atlas.ExtensionMethods.Data;
using CALBEREL.Atlas.Telephony.Config;
using CALBEREL.Atlas.Visualization;

namespace CALBEREL.Atlas.Visualization.Config.Telephony
{
    
    /// <summary>
    /// Marks the derived actions as admin-only dial parameter property actions that work on
    /// "Config.CFGDialParam" objects.
    /// </summary>
    [ATVisualActionType(ActionType=ATVisualActionTypes.ActionTypeDialParamProperty, ActionAuthorizationLevel=ATVisualActionAuthorizationLevels.LevelAdmin)]
    [ATVisualActionObject(ObjectType="Config.CFGDialParam", Details=ATVisualActionDetails.Detail)]
    internal abstract class ActionDialParamPropertyBase : ATVisualAction
    {
        internal ActionDialParamPropertyBase() {}
        
		/// <summary>
		/// Returns the first record that the GUID query yields and ignores any further matches.
		/// </summary>
		protected static IATVisualParamObject GetDialParam(string a_objectId, IATTConfigManager a_telConfigManager)
        {
            IATTDialParamManager l_dialParamManager = a_telConfigManager.DialParamManager;
            ArrayList l_list = l_dialParamManager.Query(ATTDialParamQueryParam.Guid, a_objectId);
            IEnumerator l_enum = l_list.GetEnumerator();
            if(l_enum.MoveNext())
            {
                ATTDialParamObjectSerial l_dialParam = (ATTDialParamObjectSerial) l_enum.Current;
                return ConvertToCfgDialParam(l_dialParam);
            }
            // Reached only when the query returns an empty list, so callers never get null back.
            throw new Exception(ResX.Ids_Ex_noObjectWithGUIDFound(a_objectId));
        }

        /// <summary>
        /// Copies the serial's fields into the factory arguments by position, so their order must
        /// match what CreateDialParam expects.
        /// </summary>
        protected static CFGDialParam ConvertToCfgDialParam(ATTDialParamObjectSerial a_dialObjectSerial)
        {
            CFGDialParam l_resultDialParam = ParamObjectFactory.CreateDialParam(
                a_dialObjectSerial.Guid,
                a_dialObjectSerial.Name,
                a_dialObjectSerial.ModifyTimeStamp,
                a_dialObjectSerial.CountryCode,
                a_dialObjectSerial.AreaCode,
                a_dialObjectSerial.HomeNumber,
                a_dialObjectSerial.InternalCnoLength,
                a_dialObjectSerial.TrkAccessCode,
                a_dialObjectSerial.TrkAccessCodePrivate,
                a_dialObjectSerial.StripTrkAccessCodeInc,
                a_dialObjectSerial.StripTrkAccessCodeOut,
                ParamObjectFactory.GetCTIParameters(a_dialObjectSerial.VarConfig, null)
            );
            // Attaches directory information looked up by the same GUID as the dial parameter.
            l_resultDialParam.DCObjectInfo = DirectoryConnector.DCService.Instance.GetObjectInfo(a_dialObjectSerial.Guid);

            // Runs only after every value above is set, so those assignments happen before the
            // listener is attached.
            l_resultDialParam.AddChangeListener();

            return l_resultDialParam;
        }
        
        /// <summary>
        /// Returns an Ok result only when the whole try block completes; any exception becomes an
        /// error result instead.
        /// </summary>
        protected static IATVisualActionResult SaveAsDialParamSerial(string a_objectId, IATVisualParamObject a_param)
        {
            IATVisualActionResult l_result;
            try
            {
                // A parameter of another type throws InvalidCastException here, which the general
                // catch turns into an error result.
                CFGDialParam l_sourceParam = (CFGDialParam) a_param;
                IATTConfigManager l_telcfg = ConfigVisTelephonyServices.GetTelephonyConfigManager();

                IATTDialParamManager l_rasManager = l_telcfg.DialParamManager;
                // Re-reads the stored record so that fields not edited here keep their stored
                // values.
                ArrayList l_rasObjectList = l_rasManager.Query(ATTDialParamQueryParam.Guid, a_objectId);
                if(l_rasObjectList.Count == 0)
                        throw new Exception(ResX.Ids_Ex_noObjectWithGUIDFound(a_objectId));
                // Only the first match is written to when several records share the GUID.
                ATTDialParamObjectSerial l_ras = (ATTDialParamObjectSerial)l_rasObjectList[0];

                // read parameters
                l_ras.Name = l_sourceParam.Name;
                l_ras.ModifyTimeStamp = l_sourceParam.ModifyTimeStamp;
                // The names differ between the two models, for example CountryPreDialNumber is
                // stored as CountryCode and MainNumber as HomeNumber.
                l_ras.CountryCode = l_sourceParam.CountryPreDialNumber;
                    l_ras.AreaCode = l_sourceParam.CityPreDialNumber;
                    l_ras.HomeNumber = l_sourceParam.MainNumber;
                    l_ras.InternalCnoLength = l_sourceParam.LenInternalNumber;
                    l_ras.TrkAccessCode = l_sourceParam.OfficePreDialNumber;
                    l_ras.TrkAccessCodePrivate = l_sourceParam.OfficePreDialNumberPrivate;
                    l_ras.StripTrkAccessCodeInc = l_sourceParam.IncomingEleminateOfficePreDialNumber;
                    l_ras.StripTrkAccessCodeOut = l_sourceParam.OutcomingEleminateOfficePreDialNumber;

                ATStringDictionary l_extVarConfig = l_ras.VarConfig;
                // Cleared first so that settings removed in the editor do not survive the save.
                l_extVarConfig.Clear();
                DataTableCollection l_tables = l_sourceParam.ExtendedSettings.Tables;
                DataTable l_varConfig = l_tables["ExtendedSettings"];
                // Rows filtered out by the Undeleted extension are left out of the rebuilt
                // dictionary.
                foreach (DataRow l_row in l_varConfig.Rows.Undeleted())
                {
                    // Columns 4 and 5 of each row supply the key and the value.
                    l_extVarConfig.Add(l_row[4].ToString(), l_row[5].ToString());
                }
                    // write back
                    l_rasManager.Modify(ref l_ras);
                }
                catch(Atlas.Security.ATSecurityException e)
                {
                    // Security failures are reported to the caller without being logged.
                    return new ATVisualActionResultError(new ATVisualParamObjectError(e.GetExceptionMessage()));
                }
                catch(Exception e)
                {
                    // Other failures are logged and then reported with their message.
                    LogConfig.Generic.LOG_ERROR("ActionDialParamProperty.Execute", e);
                    return new ATVisualActionResultError(new ATVisualParamObjectError(e.Message));
                }
            l_result = new ATVisualActionResultOk();
            return l_result;
        }

    }
}
