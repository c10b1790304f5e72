/*
 * Shows a PBX object in a property sheet and saves the edits made there. GetParameter queries the
 * PBX by id and wraps the first match in a CFGPBXParam with directory info and a change listener
 * attached. Execute rebuilds the PBX object from the parameter's extended settings and merges the
 * line-settings table into the object's line list. It stops a service when an extension PBX is
 * switched to inactive and saves the object unless the request is a connection test. Failures come
 * back as error results that carry a message.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using CALBEREL.Atlas.Config.Telephony.Visualisation;
using CALBEREL.Atlas.Visualization.Config;
using CALBEREL.Atlas.Visualization;
using CALBEREL.Atlas.Telephony.Config;
using CALBEREL.Atlas;
using CALBEREL.Atlas.Config;
using CALBEREL.Atlas.Config.Base;
using System.Data;
using CALBEREL.Atlas.Telephony.Config.MXP;
using CALBEREL.Atlas.Security;
using CALBEREL.Atlas.ExtensionMethods.Data;
using CALBEREL.Atlas.Log;
using CALBEREL.Atlas.DirectoryConnector;

namespace CALBEREL.Atlas.Visualization.Config.Telephony
{
	/// <summary>
	/// Implementation of the IATVisualAction interface for the display and change of telephony connection properties of a PBX object
	/// </summary>
	[ATVisualActionType( ActionType = ATVisualActionTypes.PropertySheets, ActionAuthorizationLevel = ATVisualActionAuthorizationLevels.Authorized )]
	class ActionPBXProperty : ActionPBXSerialization
	{
        /// <summary>
        /// Internal, so only code in this assembly creates the action.
        /// </summary>
        internal ActionPBXProperty() { }
		
        public override string ActionID
        {
            get { return "PBX.ActionIdProperty"; }
        }

        public override string DisplayName
        {
            get { return ResX.Ids_ActionPBXProperty; }
        }

        /// <summary>
        /// Modifies the selected PBX Object.
        /// </summary>
        /// <param name="a_containerID"></param>
        /// <param name="a_objectID"></param>
        /// <param name="a_param"></param>
        /// <returns></returns>
        public override IATVisualActionResult Execute( string a_containerID, string a_objectID, IATVisualParamObject a_param)
        {
            try
            {
				// If a_param is not a CFGPBXParam, this cast throws and the general catch turns it
				// into an error result.
				CFGPBXParam paramConfigModify = (CFGPBXParam)a_param;
				
                //Aus dem DataSet des ParamObjekts generiert die Funktion FillATTPBXObjectSerial das
                //entsprechende TeleObjekt zur bearbeitung, z.B ATTPBXObjectSerialCSTA...
				DataTable dataTableParameters= paramConfigModify.ExtendedSettings.Tables[ATTelephonyDataSet.ExtendedSettings.TABLE_NAME];
				// The delegate copies the key and value of each non-deleted extended-settings row
				// into the dictionary passed in by FillATTPBXObjectSerial.
				ATTPBXObjectSerial pbxObject = FillATTPBXObjectSerial(a_objectID, a_param, delegate(ATStringDictionary vc)
																							{
																								foreach (DataRow dataRow in dataTableParameters.Rows.Undeleted())
																								{  vc[dataRow[ATTelephonyDataSet.ExtendedSettings.KEY_FIELD].ToString()] = dataRow[ATTelephonyDataSet.ExtendedSettings.VALUE_FIELD].ToString(); }
																							});

                // Both tables come from LineParameters; parameter rows point to their line through
                // PARENTID, which UpdateLineSettingRecord filters on.
                DataTable dataTableLineParameters = paramConfigModify.LineParameters.Tables[ATTelephonyDataSet.ExtendedSettings.TABLE_NAME];
                DataTable dataTableLinebase = paramConfigModify.LineParameters.Tables[ATTelephonyDataSet.LineSettings.TABLE_NAME];

                ATArrayList lineList = pbxObject.PBXLineVarConfig;
                ATGuidCollection deleteList = new ATGuidCollection();
                // Existing lines that have a live row are updated and that row is removed from the
                // table, while lines without one are collected for deletion.
                foreach (ATTVarConfigObjectSerial config in lineList)
                {
                    // The filter matches the line GUID as a string, and only the first matching
                    // row is used.
                    DataRow[] dataRows = dataTableLinebase.Select(ATTelephonyDataSet.LineSettings.OBJECTID_FIELD + "='" + config.Guid.ToString() + "'");
                    // A row that is marked deleted counts as no row, so its line is deleted.
                    if (dataRows.Length > 0 && dataRows[0].Undeleted())
                    {
                        // A local copy is needed because a foreach iteration variable cannot be
                        // passed by ref.
                        ATTVarConfigObjectSerial tempConfig = config;
                        UpdateLineSettingRecord(ref tempConfig,
                            dataRows[0][ATTelephonyDataSet.LineSettings.OBJECTID_FIELD].ToString(),
                            dataRows[0][ATTelephonyDataSet.LineSettings.NAME_FIELD].ToString(),
                            dataRows[0][ATTelephonyDataSet.LineSettings.DESCRIPTION_FIELD].ToString(),
                            dataTableLineParameters);
                        // Removing the handled row leaves only rows without an existing line in
                        // the table, and the third pass adds those rows as new lines.
                        dataTableLinebase.Rows.Remove(dataRows[0]);
                        continue;
                    }
                    else
                        deleteList.Add(config.Guid);
                    
                }

                // Deletion runs only after the loop over lineList has finished, and just the first
                // entry with each collected GUID is removed.
                foreach (ATGuid guid in deleteList)
                {
                    for (int i = 0; i < lineList.Count; i++)
                        if (((ATTVarConfigObjectSerial)lineList[i]).Guid.Equals(guid))
                        {
                            lineList.RemoveAt(i);
                            break;
                        }
                }

                foreach (DataRow dataRow in dataTableLinebase.Rows.Undeleted())
                {
                    // New lines take their GUID from the row and start with DateTime.MinValue as
                    // their timestamp.
                    ATTVarConfigObjectSerial tempConfig = new ATTVarConfigObjectSerial(new ATGuid(dataRow[ATTelephonyDataSet.LineSettings.OBJECTID_FIELD].ToString()), DateTime.MinValue);
                    UpdateLineSettingRecord(ref tempConfig,
                        (dataRow[ATTelephonyDataSet.LineSettings.OBJECTID_FIELD].ToString()),
                        (dataRow[ATTelephonyDataSet.LineSettings.NAME_FIELD].ToString()),
                        (dataRow[ATTelephonyDataSet.LineSettings.DESCRIPTION_FIELD].ToString()),
                        dataTableLineParameters);
                    lineList.Add(tempConfig);

                }


				// The stop happens only for an extension PBX whose inactive flag was changed in
				// this edit and is now true.
				if (paramConfigModify.PbxType == ATTPBXTypes.EXTENSION && paramConfigModify.HasChanged("CFGPBXParamInactive") && paramConfigModify.Inactive == true)
				{
					try
					{
						ATTAdmin a_telephonyAdmin = new ATTAdmin(ATObjectFactory.Instance.ServerObjects);
						ATTAdminObjectState ret_state;

						// The call waits up to 30 seconds; an error state or an exception is only
						// logged, and the save below still runs.
						ATTAdminActionState state = a_telephonyAdmin.StopXccService(pbxObject.Guid, ATTAdminAction.NONE, TimeSpan.FromSeconds(30), out ret_state);
						if (state == ATTAdminActionState.RES_ERROR)
						    LogConfig.Generic.LOG_ERROR(ATLogEventType.ERROR, "ActionPBXProperty.Execute.StopXccService", String.Format("Could not stop service \"XPhone Connect Call Controller\": {0}", ret_state != null ? ret_state.StateDescription ?? "NULL" : "NULL"));
					}
					catch (Exception ex)
					{
					    LogConfig.Generic.LOG_ERROR(ATLogEventType.ERROR, "ActionPBXProperty.Execute.StopXccService", $"Exception occured while stopping service \"XPhone Connect Call Controller\": {ex.ToString()}");
					}
				}

                // The retry count is updated on pbxObject before it is saved.
                UpdateRetryCountModify(pbxObject, paramConfigModify);

                // A connection test builds and updates the object but never saves it, and still
                // returns OK.
                if (!paramConfigModify.IsConnectionTest)
                {
                    ConfigVisTelephonyServices.GetTelephonyConfigManager().PBXManager.Modify(ref pbxObject);
                }

                return new ATVisualActionResultOk(paramConfigModify);
            }
            catch (ATSecurityException secEx)
            {
                // Security failures return their message without logging.
                return new ATVisualActionResultError(new ATVisualParamObjectError(secEx.GetExceptionMessage()));
            }
			catch (ATTConfigException cfEx)
			{
				LogConfig.Generic.LOG_ERROR("ActionPBXProperty.Execute.ConfigException", cfEx);

				CFGPBXParam paramConfigModify = (CFGPBXParam)a_param;

				// Placeholders in the config message are replaced with field labels; one PBX type
				// uses the domain label for <Host>, and all other types use the host/IP label.
				string host = paramConfigModify.PbxType == ATTPBXTypes.INNOVAPHONE_HICOMOSE
						? ResX.Ids_PBXInnovaphoneDomain
						: ResX.Ids_PBXHostIP;

				return new ATVisualActionResultError(new ATVisualParamObjectError(
						cfEx.Message.Replace("<Host>", host).Replace("<SIP URI>", ResX.Ids_PBXSIPURI)));
			}
			catch (Exception ex)
            {
				// Any other failure is logged and its raw message returned.
				LogConfig.Generic.LOG_ERROR("ActionPBXProperty.Execute", ex);

				return new ATVisualActionResultError( new ATVisualParamObjectError( ex.Message ) );
            }
		}

        /// <summary>
        /// Gets Actioninfo
        /// </summary>
        /// <param name="a_objectID"></param>
        /// <param name="a_objectType"></param>
        /// <param name="a_objectInfo"></param>
        /// <returns></returns>
        public override ATVisualActionInfo GetActionInfo( string a_objectID, string a_objectType, Object a_objectInfo )
        {
            ATVisualActionInfo retVisualActionInfo = new ATVisualActionInfo(ActionID, DisplayName);
            // Marks this as the default action and sets the display style.
            retVisualActionInfo.AddProperty("DefaultAction", "true");
			retVisualActionInfo.AddProperty("DisplayStyle", ATVisualServices.EnDisplayStyle.StyleCls);

			return( retVisualActionInfo );
        }

        /// <summary>
        /// Returns the Property Page Package for PBX properties
        /// </summary>
        /// <returns></returns>
        public override IATVisualParamObject GetParameter(string a_containerID, string a_objectID)
        {
            IATTConfigManager telephonyManager = ConfigVisTelephonyServices.GetTelephonyConfigManager();

            IATTPBXManager pbxManager = telephonyManager.PBXManager;
            // Only the first result of the query is used; an empty result goes on to the exception
            // below.
            ArrayList objects = pbxManager.Query(ATTPBXQueryParam.QUERY_ALL, a_objectID);
            IEnumerator iterator = objects.GetEnumerator();

            if (iterator.MoveNext())
            {
                ATTPBXObjectSerial objectToAdd = (ATTPBXObjectSerial)iterator.Current;

                CFGPBXParam parameter = ParamObjectFactory.CreatePBXParam(objectToAdd);
                parameter.DCObjectInfo = DCService.Instance.GetObjectInfo(objectToAdd.Guid);
                // The listener is the config that belongs to the PBX type.
                parameter.AddChangeListener(pbxManager.PBXTypeToPBXConfig(objectToAdd.PBXType));
                // Only for this PBX type is the satellite GUID read through
                // GetSatelliteGuidFromXcc.
                if (parameter.PbxType == ATTPBXTypes.CISCO_CUCM)
                    parameter.SatelliteGuid = GetSatelliteGuidFromXcc();

                return parameter;
            }

            throw new Exception(ResX.Ids_Ex_noObjectWithGUIDFound(a_objectID));
        }

		/// <summary>
		/// Updates fields and exsiting line settings records
		/// </summary>
		/// <param name="a_config">Config to modify</param>
		/// <param name="a_objectID">ObjectID of Extension Line object</param>
		/// <param name="a_name">name</param>
		/// <param name="a_description">Description</param>
		/// <param name="a_dtCTIParameters">Parameter Dataset</param>
		private void UpdateLineSettingRecord( ref ATTVarConfigObjectSerial a_config, string a_objectID, string a_name, string a_description, System.Data.DataTable a_dtCTIParameters)
		{
			// Name and description are replaced, then VarConfig is rebuilt from the parameter rows
			// whose PARENTID equals a_objectID, so live rows A=1 and B=2 give exactly those two
			// entries.
			a_config.Name = a_name;
			a_config.Description = a_description;
			DataRow[] dataRows = a_dtCTIParameters.Select(ATTelephonyDataSet.ExtendedSettings.PARENTID_FIELD + "='" + a_objectID + "'");
			
			ATStringDictionary dictionary = a_config.VarConfig;
			// Clearing first means parameters removed in the table do not survive in the line
			// config.
			dictionary.Clear();
			foreach (DataRow dataRow in dataRows.Undeleted())
				dictionary.Add(dataRow[ATTelephonyDataSet.ExtendedSettings.KEY_FIELD].ToString(), dataRow[ATTelephonyDataSet.ExtendedSettings.VALUE_FIELD].ToString());
		}

	}
}
