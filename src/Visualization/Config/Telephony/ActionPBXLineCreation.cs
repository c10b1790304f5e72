/*
 * An administrator action on a PBX object that previews, creates or deletes the PBX's lines and
 * edits the call number regions that line creation works from. GetParameter loads the PBX, runs a
 * preview through ATTAdmin.CreatePBXLines to fill the status text, and packs the stored regions
 * into a two-table DataSet. Execute later receives that same parameter object back. It either
 * edits the regions and saves them to the PBX, or runs the chosen admin action and writes the
 * resulting status into the parameter. GetActionInfo hides the action for FreeSwitchLine and
 * Mobile PBXs.
 */
using System;
using System.Linq;
using CALBEREL.Atlas;
using CALBEREL.Atlas.Config;
using CALBEREL.Atlas.Config.Base;
using CALBEREL.Atlas.Config.Telephony.Visualisation;
using CALBEREL.Atlas.Security;
using CALBEREL.Atlas.Telephony.Config;
using CALBEREL.Atlas.Visualization;

namespace CALBEREL.Atlas.Visualization.Config.Telephony
{
	/// <summary>
	/// This class defines a visualisation action for line creation.
	/// </summary>
	[ATVisualActionType(ActionType = ATVisualActionTypes.AdministratorAction,
		ActionAuthorizationLevel = ATVisualActionAuthorizationLevels.None),
		ATVisualActionLogging(PrepareLoggingMode = ATVisualActionPrepareLoggingModes.ActionStartStop)]
	internal class ActionPBXLineCreation : ATVisualAction
	{
		#region Construction
		/// <summary>
		/// Constructor.
		/// </summary>
		internal ActionPBXLineCreation()
		{
		}
		#endregion

		#region override members
		/// <summary>
		/// Id of the action.
		/// </summary>
		public override string ActionID
		{
			get { return "PBX.ActionIdPBXLineCreation"; }
		}

		/// <summary>
		/// Display name of the action.
		/// </summary>
		public override string DisplayName
		{
			get { return ResX.Ids_ActionPBXLineCreation; }
		}

		/// <summary>
		/// This method should be overriden in an inherited class
		/// and contains the implemetation of the action on the client side.
		/// </summary>
		/// <param name="a_containerID">Guid of the parent object.</param>
		/// <param name="a_objectID">Guid of the object to add.</param>
		/// <param name="a_param">ATVisualParamObject that contains additional parameter for the action method.</param>
		/// <returns>IATVisualActionResult object.</returns>
		public override IATVisualActionResult Execute(string a_containerID, string a_objectID, IATVisualParamObject a_param)
		{
			// The 'is' test binds tighter than '== false', so this reads as 'not a
			// CFGPBXLineCreation'. A null parameter also fails the test and gets the wrong-type
			// error.
			if (a_param is CFGPBXLineCreation == false)
			{
				return new ATVisualActionResultError(new ATVisualParamObjectError(ResX.Ids_ErrActionWrongObjectType));
			}

			IATTConfigManager configManager = ConfigVisTelephonyServices.GetTelephonyConfigManager();
			IATTPBXManager pbxManager = configManager.PBXManager;
			IATTDialParamManager dialParamManager = configManager.DialParamManager;
			// Only the first PBX returned for the guid is used. pbxObjectSerial stays null when
			// the query returns no entries.
			System.Collections.ArrayList pbxObjectSerialList = pbxManager.Query(ATTPBXQueryParam.GUID, a_objectID);
			ATTPBXObjectSerial pbxObjectSerial = null;

			foreach (ATTPBXObjectSerial pbxObject in pbxObjectSerialList)
			{
				pbxObjectSerial = pbxObject;
				break;
			}
			try
			{
				// Both region branches fall through to the parameterless Ok result at the end of
				// the method, so the client gets no updated parameter object back for them.
				if (((CFGPBXLineCreation)a_param).Action == CFGPBXLineCreation.enAction.eAddModifyCallNumberRegion)
				{
					this.AddModifyCallNumberRegion(pbxManager, pbxObjectSerial, ((CFGPBXLineCreation)a_param));
				}
				else if (((CFGPBXLineCreation)a_param).Action == CFGPBXLineCreation.enAction.eRemoveCallNumberRegions)
				{
					this.RemoveCallNumberRegions(pbxManager, dialParamManager, pbxObjectSerial, ((CFGPBXLineCreation)a_param));
				}
				else
				{
					string startMessage, finishMessage;
					ATTAdminAction action;
					// Only eCreate and eDelete map to real admin actions; every other value,
					// including unknown ones, runs a preview.
					switch (((CFGPBXLineCreation)a_param).Action)
					{
						case CFGPBXLineCreation.enAction.eCreate:
							action = ATTAdminAction.eCreate;
							break;
						case CFGPBXLineCreation.enAction.eDelete:
							action = ATTAdminAction.eDelete;
							break;
						default:
							action = ATTAdminAction.ePreview;
							break;
					}

					ATTAdmin admin = new ATTAdmin(ATObjectFactory.Instance.ServerObjects);
					// A RUNNING state means the creation continues in the background. In that case
					// only the start message is shown, because the finish message belongs to a
					// completed run. Otherwise both messages are joined by a blank line.
					ATTAdminActionState state = admin.CreatePBXLines(new ATGuid(a_objectID), action, out startMessage, out finishMessage);
					((CFGPBXLineCreation)a_param).ActionRunning = (state == ATTAdminActionState.RUNNING_CreatePBXLines_AS);
					if (((CFGPBXLineCreation)a_param).ActionRunning == true)
					{
						((CFGPBXLineCreation)a_param).StatusDescription = startMessage;
					}
					else
					{
						((CFGPBXLineCreation)a_param).StatusDescription = startMessage + "\n\n" + finishMessage;
					}
					return new ATVisualActionResultOk(a_param);
				}
			}
			catch (ATSecurityException ex)
			{
				// Security exceptions are passed to the client with their own message and are not
				// logged. Every other exception is logged first.
				return new ATVisualActionResultError(new ATVisualParamObjectError(ex.GetExceptionMessage()));
			}
			catch (Exception ex)
			{
				LogConfig.Generic.LOG_ERROR("ActionLineCreation.Execute", ex);
				return new ATVisualActionResultError(new ATVisualParamObjectError(ex.Message));
			}

			// Reached only after one of the two region branches has completed without an
			// exception.
			return new ATVisualActionResultOk();
		}

		/// <summary>
		/// Returns additional information about the action.
		/// </summary>
		/// <param name="a_objectID">Guid of the object for which the action runs.</param>
		/// <param name="a_objectType">Type of the object for which the action runs</param>
		/// <returns>ATVisualActionInfo object.</returns>
		public override ATVisualActionInfo GetActionInfo(string a_objectID, string a_objectType, object a_objectInfo)
		{
			// The action is shown as a button.
			ATVisualActionInfo actionInfo = new ATVisualActionInfo(ActionID, DisplayName);
			actionInfo.AddProperty("DisplayStyle", ATVisualServices.EnDisplayStyle.Button);
			IATTConfigManager configManager = ConfigVisTelephonyServices.GetTelephonyConfigManager();
			IATTPBXManager pbxManager = configManager.PBXManager;
			System.Collections.ArrayList pbxObjectSerialList = pbxManager.Query(ATTPBXQueryParam.GUID, a_objectID);
			foreach (ATTPBXObjectSerial pbxObject in pbxObjectSerialList)
			{
				// Only the first query result is checked, because the break after the if ends the
				// loop on its first pass. When no PBX matches, the action stays visible.
				if (pbxObject.PBXType == ATTPBXType.FreeSwitchLine ||
					pbxObject.PBXType == ATTPBXType.Mobile)
				{
					actionInfo.AddProperty("Hidden", true);
				}
				break;
			}
			return actionInfo;
		}

		#region call number regions
		/// <summary>
		/// Builds two tables linked by a fresh guid per region. 'CallNumberRegionsDisplay' holds
		/// the grid rows, each with ParentID set to the empty guid. 'CallNumberRegions' holds the
		/// raw values, and each of its rows has ParentID equal to the ObjectID of its display row.
		/// The add, modify and remove methods later find data rows through that link. These guids
		/// are generated anew on each call, so they are valid only within one parameter object.
		/// </summary>
		private System.Data.DataSet GetCallNumberRegions(ATTPBXObjectSerial pbxObjectSerial, System.Collections.Specialized.ListDictionary a_lineSettingList)
		{
			System.Collections.Specialized.ListDictionary dialParams = this.GetDialParamList(pbxObjectSerial);

			System.Data.DataSet res = new System.Data.DataSet();

			System.Data.DataTable dataTableCallNumberRegions = new System.Data.DataTable("CallNumberRegionsDisplay");
			dataTableCallNumberRegions.Columns.Add(new System.Data.DataColumn("Selected", Type.GetType("System.Boolean")));
			dataTableCallNumberRegions.Columns.Add(new System.Data.DataColumn("ObjectID", Type.GetType("System.String")));
			dataTableCallNumberRegions.Columns.Add(new System.Data.DataColumn("ParentID", Type.GetType("System.String")));
			dataTableCallNumberRegions.Columns.Add(new System.Data.DataColumn("ObjectType", Type.GetType("System.String")));
			// The last three display columns are named by localized resource strings, so any code
			// reading them must use the same ResX names rather than fixed text.
			dataTableCallNumberRegions.Columns.Add(new System.Data.DataColumn(ResX.Ids_ColLineCreationRange, Type.GetType("System.String")));
			dataTableCallNumberRegions.Columns.Add(new System.Data.DataColumn(ResX.Ids_ColLineCreationDialParm, Type.GetType("System.String")));
			dataTableCallNumberRegions.Columns.Add(new System.Data.DataColumn(ResX.Ids_ColLineCreationParmSet, Type.GetType("System.String")));
			res.Tables.Add(dataTableCallNumberRegions);
			System.Data.DataTable dataTableCallNumberRegionData = new System.Data.DataTable("CallNumberRegions");
			dataTableCallNumberRegionData.Columns.Add(new System.Data.DataColumn("ObjectID", Type.GetType("System.String")));
			dataTableCallNumberRegionData.Columns.Add(new System.Data.DataColumn("ParentID", Type.GetType("System.String")));
			dataTableCallNumberRegionData.Columns.Add(new System.Data.DataColumn("FirstValue", Type.GetType("System.String")));
			dataTableCallNumberRegionData.Columns.Add(new System.Data.DataColumn("LastValue", Type.GetType("System.String")));
			dataTableCallNumberRegionData.Columns.Add(new System.Data.DataColumn("DialParmGuid", Type.GetType("System.String")));
			dataTableCallNumberRegionData.Columns.Add(new System.Data.DataColumn("LineSettingGuid", Type.GetType("System.String")));
			res.Tables.Add(dataTableCallNumberRegionData);

			foreach (ATTPBXLineCreateInfo lineCreateInfo in pbxObjectSerial.PBXLineCreateInfo)
			{
				string objectId = ATGuid.NewGuid().ToString();

				System.Data.DataRow dataRow = res.Tables["CallNumberRegionsDisplay"].NewRow();
				dataRow["Selected"] = false;
				dataRow["ObjectID"] = objectId;
				dataRow["ParentID"] = ATGuid.EmptyGuid().ToString();
				dataRow["ObjectType"] = "CallNumberRangeElement";
				// For a region with FirstNumber "100" and LastNumber "199", the range column shows
				// "100 - 199".
				dataRow[ResX.Ids_ColLineCreationRange] = lineCreateInfo.FirstNumber + " - " + lineCreateInfo.LastNumber;
				// An empty dial parameter guid means the PBX supplies the dial parameters. This
				// branch shows the generic label, not the PBX-type-specific label that
				// GetDialParamList stores under the empty guid.
				if (lineCreateInfo.DialParamGuid != ATGuid.EmptyGuid())
				{
					// ListDictionary returns null for an unknown key, so a region whose dial
					// parameter no longer exists shows "<Error>".
					dataRow[ResX.Ids_ColLineCreationDialParm] = dialParams[lineCreateInfo.DialParamGuid]?.ToString() ?? "<Error>";
				}
				else
				{
					dataRow[ResX.Ids_ColLineCreationDialParm] = ResX.Ids_DialParmFromPBX;
				}
				// The line-setting name is looked up by the region's PBXLineVarConfigGuid in the
				// list built by GetLineSettingList.
				dataRow[ResX.Ids_ColLineCreationParmSet] = a_lineSettingList[lineCreateInfo.PBXLineVarConfigGuid];
				res.Tables["CallNumberRegionsDisplay"].Rows.Add(dataRow);

				System.Data.DataRow dataRowCallNumberRegion = res.Tables["CallNumberRegions"].NewRow();
				dataRowCallNumberRegion["ObjectID"] = ATGuid.NewGuid().ToString();
				dataRowCallNumberRegion["ParentID"] = objectId;
				dataRowCallNumberRegion["FirstValue"] = lineCreateInfo.FirstNumber;
				dataRowCallNumberRegion["LastValue"] = lineCreateInfo.LastNumber;
				dataRowCallNumberRegion["DialParmGuid"] = lineCreateInfo.DialParamGuid.ToString();
				dataRowCallNumberRegion["LineSettingGuid"] = lineCreateInfo.PBXLineVarConfigGuid.ToString();
				res.Tables["CallNumberRegions"].Rows.Add(dataRowCallNumberRegion);
			}

			return res;
		}

		/// <summary>
		/// Returns dial parameter names keyed by guid, for lookup and for the client's selection
		/// list. ListDictionary keeps insertion order, so the empty-guid entry comes first. That
		/// entry means "take the dial parameters from the PBX", and its label depends on the PBX
		/// type. It is followed by all named dial parameters sorted by name.
		/// </summary>
		private System.Collections.Specialized.ListDictionary GetDialParamList(ATTPBXObjectSerial pbxObjectSerial)
		{
			IATTConfigManager configManager = ConfigVisTelephonyServices.GetTelephonyConfigManager();
			IATTDialParamManager dialParamManager = configManager.DialParamManager;
			System.Collections.Hashtable dialParmNameList = dialParamManager.QueryNames();
			System.Collections.Specialized.ListDictionary dialParams = new System.Collections.Specialized.ListDictionary();
			if (pbxObjectSerial.PBXType == ATTPBXType.FreeSwitchLine)
			{
				dialParams.Add(ATGuid.EmptyGuid(), ResX.Ids_DialParmFromPBX_FreeSwitch);
			}
			else if (pbxObjectSerial.PBXType == ATTPBXType.FreeSwitchGateway)
			{
				dialParams.Add(ATGuid.EmptyGuid(), ResX.Ids_DialParmFromPBX_FreeSwitchGateway);
			}
			else if (pbxObjectSerial.PBXType == ATTPBXType.Mobile)
			{
				dialParams.Add(ATGuid.EmptyGuid(), ResX.Ids_DialParmFromPBX_Mobile);
			}
			else
			{
				dialParams.Add(ATGuid.EmptyGuid(), ResX.Ids_DialParmFromPBX);
			}
			// When QueryNames returns null, the list holds only the empty-guid entry.
			if (dialParmNameList != null)
			{
				dialParmNameList
						.Keys
						.Cast<ATGuid>()
						.Select(k => new { Key = k, Value = dialParmNameList[k] })
						.OrderBy(i => i.Value)
						.ForEach(i => dialParams.Add(i.Key, i.Value));
			}
			return dialParams;
		}

		/// <summary>
		/// Maps line-setting guids to names, sorted by name. A null input gives an empty
		/// dictionary.
		/// </summary>
		private System.Collections.Specialized.ListDictionary GetLineSettingList(System.Collections.ArrayList a_lineSettings)
		{
			System.Collections.Specialized.ListDictionary lineSettings = new System.Collections.Specialized.ListDictionary();
			if (a_lineSettings != null)
			{
				a_lineSettings
						.Cast<ATTVarConfigObjectSerial>()
						.OrderBy(l => l.Name)
						.ForEach(l => lineSettings.Add(l.Guid, l.Name));
			}

			return lineSettings;
		}
		#endregion

		/// <summary>
		/// Builds the parameter object for the first PBX that matches the guid and returns at once.
		/// The exception at the end is reached only when the query finds nothing.
		/// </summary>
		public override IATVisualParamObject GetParameter(string a_containerID, string a_objectID)
		{
			IATTConfigManager configManager = ConfigVisTelephonyServices.GetTelephonyConfigManager();
			IATTPBXManager pbxManager = configManager.PBXManager;
			System.Collections.ArrayList pbxObjectSerialList = pbxManager.Query(ATTPBXQueryParam.GUID, a_objectID);

			foreach (ATTPBXObjectSerial pbxObject in pbxObjectSerialList)
			{
				System.Collections.Specialized.ListDictionary dialParams = GetDialParamList(pbxObject);
				System.Collections.Specialized.ListDictionary lineSettings = this.GetLineSettingList(pbxObject.PBXLineVarConfig);
				ATTAdmin admin = new ATTAdmin(ATObjectFactory.Instance.ServerObjects);
				ATTAdminActionState state = ATTAdminActionState.NONE;
				string startMessage = "", finishMessage = "";
				try
				{
					// Any failure of the preview is swallowed. The parameter is still built, with
					// empty messages and state NONE, so ActionRunning comes out false.
					state = admin.CreatePBXLines(new ATGuid(a_objectID), ATTAdminAction.ePreview, out startMessage, out finishMessage);
				}
				catch
				{
				}
				// The second constructor argument is true only for IP PBXs. The same lineSettings
				// dictionary drives both the region display names and the client's selection list.
				CFGPBXLineCreation pbxLineCreation = new CFGPBXLineCreation(pbxObject.Name, pbxObject.PBXType == ATTPBXType.IP, startMessage + "\n\n" + finishMessage,
					this.GetCallNumberRegions(pbxObject, lineSettings), dialParams, lineSettings);
				pbxLineCreation.ActionRunning = (state == ATTAdminActionState.RUNNING_CreatePBXLines_AS);
				pbxLineCreation.SetParameterInfo(new ATVisualParameterInfo("m_pbxname", ResX.Ids_PbxLineCreationPbxName, false)
				{ VisualInfo = ATVisualServices.EnVisualInfo.AsIdentifier });
				pbxLineCreation.SetParameterInfo(new ATVisualParameterInfo("m_statusDescription", ResX.Ids_PbxLineCreationStatus, false)
				{ VisualInfo = ATVisualServices.EnVisualInfo.MultiLine });
				// Every dash in the label becomes an HTML line break, which splits the label
				// across lines in the client.
				pbxLineCreation.SetParameterInfo(new ATVisualParameterInfo("m_callNumberRegions", ResX.Ids_PbxLineCreationCallNumberRegion.Replace("-", "<br />"), false));
				return pbxLineCreation;
			}
			throw new Exception(ResX.Ids_Ex_noObjectWithGUIDFound(a_objectID));
		}
		#endregion

		#region private methods
		/// <summary>
		/// Finds the data row whose ParentID equals the given display ObjectID. If one matches, its
		/// values are overwritten; if none match, a new row is added. Only the first match is
		/// changed. AcceptChanges commits the edit in the table, and then the whole region list is
		/// written back to the PBX.
		/// </summary>
		private void AddModifyCallNumberRegion(IATTPBXManager a_pbxManager, ATTPBXObjectSerial pbxObject, CFGPBXLineCreation a_lineParm)
		{
			System.Data.DataTable dataTable = a_lineParm.CallNumberRegions.Tables["CallNumberRegions"];
			System.Data.DataRow dataRow = null;
			System.Data.DataRow[] rowsFound = dataTable.Select("ParentID = '" + a_lineParm.AddModifyCallNumberRegionObjectID + "'");
			if (rowsFound.Length == 0)
			{
				dataRow = dataTable.NewRow();
			}
			else
			{
				dataRow = rowsFound[0];
			}
			if (dataRow != null)
			{
				dataRow["FirstValue"] = a_lineParm.AddModifyCallNumberRegionFirstValue;
				dataRow["LastValue"] = a_lineParm.AddModifyCallNumberRegionLastValue;
				dataRow["LineSettingGuid"] = a_lineParm.AddModifyCallNumberRegionLineSettingGuid;
				dataRow["DialParmGuid"] = a_lineParm.AddModifyCallNumberRegionDialParmGuid;
				if (rowsFound.Length == 0)
				{
					dataTable.Rows.Add(dataRow);
				}
				dataTable.AcceptChanges();

				this.SetCallNumberRegions(a_pbxManager, pbxObject, dataTable);
			}
		}

		/// <summary>
		/// Does nothing, and saves nothing, when no removal list was sent.
		/// </summary>
		private void RemoveCallNumberRegions(IATTPBXManager a_pbxManager, IATTDialParamManager a_dialParamManager, ATTPBXObjectSerial pbxObject, CFGPBXLineCreation a_lineParm)
		{
			if (a_lineParm.RemoveCallNumberRegionObjectIDs != null)
			{
				System.Data.DataTable dataTable = a_lineParm.CallNumberRegions.Tables["CallNumberRegions"];
				if (a_dialParamManager != null)
				{
					// Before removing anything, this loop extends the removal list. It adds every
					// remaining region whose dial parameter guid is not empty and whose dial
					// parameter query does not return exactly one entry. A null query result
					// counts as "not one", so such regions are removed too.
					foreach (System.Data.DataRow dataRow in dataTable.Rows)
					{
						string parentID = (string)dataRow["ParentID"];
						// Rows already on the list are skipped, so no parent ID is added twice.
						if (string.IsNullOrEmpty(parentID) == false &&
							a_lineParm.RemoveCallNumberRegionObjectIDs.Contains(parentID) == false)
						{
							ATGuid dialParamGuid = new ATGuid((string)dataRow["DialParmGuid"]);
							if (dialParamGuid.IsEmptyGuid == false)
							{
								System.Collections.ArrayList dialParamList = a_dialParamManager.Query(ATTDialParamQueryParam.GUID, dialParamGuid.ToString());
								if (dialParamList?.Count != 1)
								{
									a_lineParm.RemoveCallNumberRegionObjectIDs.Add(parentID);
								}
							}
						}
					}
				}
				foreach (string objecetId in a_lineParm.RemoveCallNumberRegionObjectIDs)
				{
					// Select returns a separate array, so rows can be removed from the table while
					// looping over the matches.
					System.Data.DataRow[] rowsFound = dataTable.Select("ParentID = '" + objecetId + "'");
					foreach (System.Data.DataRow dataRow in rowsFound)
					{
						dataTable.Rows.Remove(dataRow);
					}
					dataTable.AcceptChanges();
				}

				this.SetCallNumberRegions(a_pbxManager, pbxObject, dataTable);
			}
		}

		/// <summary>
		/// Replaces the PBX's whole PBXLineCreateInfo list with one entry per table row, in table
		/// order, and then saves it with Modify. Regions missing from the table are therefore
		/// deleted from the PBX. A DialParmGuid holding the empty guid is stored as "dial
		/// parameters from the PBX".
		/// </summary>
		private void SetCallNumberRegions(IATTPBXManager pbxManager, ATTPBXObjectSerial pbx, System.Data.DataTable dataTable)
		{
			pbx.PBXLineCreateInfo.Clear();
			foreach (System.Data.DataRow dataRow in dataTable.Rows)
			{
				ATTPBXLineCreateInfo lineCreateInfo = new ATTPBXLineCreateInfo((string)dataRow["FirstValue"], (string)dataRow["LastValue"]);
				lineCreateInfo.DialParamGuid = new ATGuid((string)dataRow["DialParmGuid"]);
				lineCreateInfo.PBXLineVarConfigGuid = new ATGuid((string)dataRow["LineSettingGuid"]);
				pbx.PBXLineCreateInfo.Add(lineCreateInfo);
			}

			pbxManager.Modify(ref pbx);
		}
		#endregion
	}
}
