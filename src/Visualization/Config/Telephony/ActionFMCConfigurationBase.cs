/*
 * Shared engine for the activate, clear and get-state FMC actions, whose Execute methods all pass
 * their parameter to ExecuteAction. ExecuteAction loads each user row of the parameter's first
 * table and branches on the concrete subclass type to create, delete or test an FMC virtual line.
 * Results go back into that table's UserState, UserStateInfo and UserName columns, so the returned
 * parameter also carries the per-user report. The fields admin, fmcGatewayName and roleSuperAdmin
 * are set at the start of ExecuteAction and read later by the row-level SetUserState and the batch
 * audit log. The row-level SetUserState therefore only gives meaningful log entries during an
 * ExecuteAction run.
 */
using System;
using System.Collections;
using System.Data;
using System.Linq;

using CALBEREL.Atlas;
using CALBEREL.Atlas.Config;
using CALBEREL.Atlas.Config.Base;
using CALBEREL.Atlas.User;
using CALBEREL.Atlas.Visualization;
using CALBEREL.Atlas.Security;
using CALBEREL.Atlas.Telephony.Config;

using ResX = CALBEREL.Atlas.Config.Base.ResX;

namespace CALBEREL.Atlas.Visualization.Config.Telephony
{
	public abstract class ActionFMCConfigurationBase : ATVisualAction
	{
		#region Fields

		/// <summary>
		/// Caller's full name, captured at the start of each ExecuteAction run and passed to every
		/// audit log call in this class.
		/// </summary>
		private string			admin;
		/// <summary>
		/// Display name of the gateway PBX. It stays empty when the lookup fails or finds nothing,
		/// and is then formatted into the activation log texts as empty.
		/// </summary>
		private string			fmcGatewayName;
		/// <summary>
		/// Superadmin flag of the caller, forwarded to the audit log calls.
		/// </summary>
		private bool			roleSuperAdmin;

		#endregion

		#region Constructors

		/// <summary>
		/// Standard Constructor
		/// </summary>
		public ActionFMCConfigurationBase()
		{
			this.admin				= string.Empty;
			this.fmcGatewayName		= string.Empty;
			this.roleSuperAdmin		= false;
		}

		#endregion

		#region Methods

		/// <summary>
		/// Per-user failures are recorded in their rows, and the run still returns Ok. An error
		/// result comes only when something escapes the loop, for example a null param. Execute
		/// produces a null param for any other parameter type, and param.FMCGatewayGuid then
		/// throws.
		/// </summary>
		protected IATVisualActionResult ExecuteAction(CFGFMCConfigurationActionParam param)
		{
			try
			{
				this.admin				= ATAuthenticationServices.ClientIdentity.Fullname;
				this.roleSuperAdmin		= Administrator.HasRoleSuperadmin;

				// Resets every row to Unknown with its resource text before any user is processed.
				// Each row is later overwritten, either by its own result or, on an abort, by
				// ErrorUnknown.
				SetUserState(param, ATTFMCUserState.Unknown);

				IATTVirtualLineManager	virtualLineManager			= ConfigVisTelephonyServices.GetTelephonyConfigManager().VirtualLineManager;
				IATUserManager			userMgr						= CALBEREL.Atlas.Config.Base.User.UserManager;
				ATGuid					fmcGatewayGuid				= new ATGuid(param.FMCGatewayGuid);

				this.fmcGatewayName		= string.Empty;
				// The gateway name is only used in log texts, so a failed lookup is swallowed and
				// leaves the name empty instead of aborting the batch.
				try
				{
					ArrayList pbxList = ConfigVisTelephonyServices.GetTelephonyConfigManager().PBXManager.Query(ATTPBXQueryParam.ConfigObjectProperties, param.FMCGatewayGuid);
					if (pbxList != null && pbxList.Count > 0)
					{
						this.fmcGatewayName = ((ATTPBXObjectSerial)pbxList[0]).Name;
					}
				}
				catch
				{
				}

				// Expects param.Users to hold at least one table. Without one, this line throws
				// into the outer catch, and that catch marks no rows, because the bulk
				// SetUserState also requires a table.
				foreach (DataRow row in param.Users.Tables[0].Rows)
				{
					ATUserSerial
					atUserSerial				= null;

					// The user is read under the system token. Popping it in the finally block
					// keeps the token stack balanced even when UserGet throws.
					ATAuthenticationServices.PushSystemToken();

					try
					{
						// An unreadable UserGuid value throws inside this try and is treated like
						// an unknown user. A DBNull value is one example, because its cast to
						// string throws.
						atUserSerial				= userMgr.UserGet(new ATGuid((string) row["UserGuid"]), ATUserIncludeFlag.AssignmentsAndFunctionalites, false, ATUserIncludeFlag.None);
					}
					catch
					{
						atUserSerial				= null;
					}
					finally
					{
						ATAuthenticationServices.PopAuthenticationToken();
					}

					// Must run before SetUserState, whose success branch reads the UserName column
					// for the audit text. A failed lookup blanks the name.
					SetUserName(row, atUserSerial);

					if (atUserSerial == null)
					{
						// Unknown users get ErrorUnknownUser and are skipped, and the batch
						// continues with the next row.
						SetUserState(null, param, row, ATTFMCUserState.ErrorUnknownUser);

						continue;
					}

					try
					{
						// The operation is chosen by the concrete subclass type. A subclass that
						// matches none of these branches leaves the row at Unknown.
						if (this is ActionFMCConfigurationActivateFMC)
						{
							ATTVirtualLineObjectSerial	virtualLine		= null;

							try
							{
								// CreateFmcLine fills virtualLine through the ref argument, and
								// MultiUpdate then receives it as a one-element list. If either
								// call fails, only this row is marked ErrorUnknown, with the
								// exception text.
								virtualLineManager.CreateFmcLine(fmcGatewayGuid, atUserSerial, ref virtualLine, param.OptionsStandalone, param.SipPreviewEnabled);
								virtualLineManager.MultiUpdate(new ArrayList(new ATTVirtualLineObjectSerial[] {virtualLine}), new ATGuidCollection());
								SetUserState(atUserSerial, param, row, ATTFMCUserState.Valid);
							}
							catch (Exception exception)
							{
								SetUserState(atUserSerial, param, row, ATTFMCUserState.ErrorUnknown, exception.Message);
							}
						}
						else if (this is ActionFMCConfigurationClearFMC)
						{
							try
							{
								virtualLineManager.DeleteFmcLine(atUserSerial);
								SetUserState(atUserSerial, param, row, ATTFMCUserState.Valid);
							}
							catch (Exception exception)
							{
								SetUserState(atUserSerial, param, row, ATTFMCUserState.ErrorUnknown, exception.Message);
							}
						}
						else if (this is ActionFMCConfigurationGetUserState)
						{
							// Only tests the user. TryCreateFmcLine returning true maps to Valid
							// and false maps to ValidActivateUser; neither outcome is an error.
							SetUserState(atUserSerial, param, row, virtualLineManager.TryCreateFmcLine(fmcGatewayGuid, atUserSerial) ? ATTFMCUserState.Valid : ATTFMCUserState.ValidActivateUser);
						}
					}
					catch (Exception exception)
					{
						// Catches failures outside the inner tries, such as those thrown by
						// SetUserState itself, logs them and records the message on the row.
						LogError(exception);
						SetUserState(atUserSerial, param, row, ATTFMCUserState.ErrorUnknown, exception.Message);
					}
				}

				// Branch and config group runs write one audit entry for the whole batch, while
				// user-level action IDs are logged per user inside SetUserState. GetUserState
				// writes neither kind of entry.
				if (param.ActionID.Equals("Branch.ActionFMCConfiguration"))
				{
					if (this is ActionFMCConfigurationActivateFMC)
					{
						ATVisualActionLogging.Log(ActionID, admin, ResX.Ids_ActionFMCConfiguration_ActivateFMC_Branch(fmcGatewayName), ResX.Ids_OrgRootContainerDisplayText + " > " + param.ContainerTitle, null, roleSuperAdmin);
					}
					else if (this is ActionFMCConfigurationClearFMC)
					{
						ATVisualActionLogging.Log(ActionID, admin, ResX.Ids_ActionFMCConfiguration_ClearFMC_Branch, ResX.Ids_OrgRootContainerDisplayText + " > " + param.ContainerTitle, null, roleSuperAdmin);
					}
				}
				else if (param.ActionID.Equals("ConfigGroup.ActionFMCConfiguration"))
				{
					if (this is ActionFMCConfigurationActivateFMC)
					{
						ATVisualActionLogging.Log(ActionID, admin, ResX.Ids_ActionFMCConfiguration_ActivateFMC_ConfigGroup(fmcGatewayName), ResX.Ids_OrgRootContainerDisplayText + " > " + param.ContainerTitle, null, roleSuperAdmin);
					}
					else if (this is ActionFMCConfigurationClearFMC)
					{
						ATVisualActionLogging.Log(ActionID, admin, ResX.Ids_ActionFMCConfiguration_ClearFMC_ConfigGroup, ResX.Ids_OrgRootContainerDisplayText + " > " + param.ContainerTitle, null, roleSuperAdmin);
					}
				}
			}
			catch (Exception exception)
			{
				// Anything escaping the loop marks every row ErrorUnknown with the message,
				// overwriting results already written for earlier rows.
				LogError(exception);
				SetUserState(param, ATTFMCUserState.ErrorUnknown, exception.Message);
				return(new ATVisualActionResultError(param));
			}
			
			return(new ATVisualActionResultOk(param));
		}

		/// <summary>
		/// Builds the error text from the flag bits, adding one line for each set error flag and
		/// joining the lines with a newline. For example, ErrorUnknown with the message "Timeout."
		/// yields the UnknownErrorMessage text for "Timeout", with trailing periods trimmed. If
		/// ErrorUnknownUser is also set, the unknown-user text follows on a second line.
		/// </summary>
		private string GetUserStateInfoError(CFGFMCConfigurationActionParam param, ATTFMCUserState fmcUserState, string exceptionMessage = "")
		{
			string		userStateInfo	= string.Empty;

			if ((fmcUserState & ATTFMCUserState.ErrorUnknown) == ATTFMCUserState.ErrorUnknown)
			{
				userStateInfo			+= (userStateInfo.Equals(String.Empty) ? String.Empty : "\n") + (exceptionMessage.Length.Equals(0) ? ResX.Ids_FMCUserState_UnknownError : ResX.Ids_FMCUserState_UnknownErrorMessage(exceptionMessage.TrimEnd('.')));
			}

			if ((fmcUserState & ATTFMCUserState.ErrorUnknownUser) == ATTFMCUserState.ErrorUnknownUser)
			{
				userStateInfo			+= (userStateInfo.Equals(String.Empty) ? String.Empty : "\n") + ResX.Ids_MXPUserState_UnknownUser;
			}

			return(userStateInfo);
		}

		private string GetUserStateInfoValid(CFGFMCConfigurationActionParam param, ATTFMCUserState fmcUserState)
		{
			// The success text depends on the subclass. For GetUserState, Valid is checked before
			// ValidActivateUser, and a state with neither bit yields an empty string.
			if (this is ActionFMCConfigurationActivateFMC)
			{
				return(ResX.Ids_FMCUserState_ActivateFMC_OK);
			}
			else if (this is ActionFMCConfigurationClearFMC)
			{
				return(ResX.Ids_FMCUserState_ClearFMC_OK(CALBEREL.Atlas.Config.ResX.Ids_Config_AnyDeviceSoftphone));
			}
			else if (this is ActionFMCConfigurationGetUserState)
			{
				if ((fmcUserState & ATTFMCUserState.Valid) == ATTFMCUserState.Valid)
				{
					return(ResX.Ids_FMCUserState_Valid(CALBEREL.Atlas.Config.ResX.Ids_Config_AnyDeviceSoftphone));
				}

				if ((fmcUserState & ATTFMCUserState.ValidActivateUser) == ATTFMCUserState.ValidActivateUser)
				{
					return(ResX.Ids_FMCUserState_ValidForActivate);
				}
			}

			return(String.Empty);
		}

		private void LogError(Exception exception)
		{
			// The log category names the operation; for any other subclass nothing is logged.
			if (this is ActionFMCConfigurationActivateFMC)
			{
				LogConfig.Generic.LOG_ERROR("ActionFMCConfigurationBase.ExecuteAction.ActivateFMC", exception);
			}
			else if (this is ActionFMCConfigurationClearFMC)
			{
				LogConfig.Generic.LOG_ERROR("ActionFMCConfigurationBase.ExecuteAction.ClearFMC", exception);
			}
			else if (this is ActionFMCConfigurationGetUserState)
			{
				LogConfig.Generic.LOG_ERROR("ActionFMCConfigurationBase.ExecuteAction.GetUserState", exception);
			}
		}

		private void SetUserName(DataRow dataRow, ATUserSerial atUserSerial)
		{
			// Nothing is written when the table has no UserName column. Otherwise the name is
			// formatted as "Last, First", or as just the last name when the first name is blank.
			// For example, last name "A" with first name " " gives "A".
			if (dataRow != null && dataRow.Table.Columns.Contains("UserName"))
			{
				if (atUserSerial == null)
				{
					dataRow["UserName"]					= string.Empty;
				}
				else
				{
					dataRow["UserName"]					= (atUserSerial.LastName + (string.IsNullOrWhiteSpace(atUserSerial.FirstName) ? string.Empty : ", " + atUserSerial.FirstName)).Trim();
				}
			}
		}

		/// <summary>
		/// Writes the state and text for one row, writing each column only if it exists. Activate
		/// and Clear treat any state with the Valid bit as success, and GetUserState also accepts
		/// ValidActivateUser. Every other state gets the error text.
		/// </summary>
		private void SetUserState(ATUserSerial atUserSerial, CFGFMCConfigurationActionParam param, DataRow dataRow, ATTFMCUserState fmcUserState, string exceptionMessage = "")
		{
			if (dataRow != null && dataRow.Table.Columns.Contains("UserState"))
			{
				dataRow["UserState"]				= fmcUserState;
			}
			if (dataRow != null && dataRow.Table.Columns.Contains("UserStateInfo"))
			{
				string			userStateInfo		= string.Empty;

				if (this is ActionFMCConfigurationActivateFMC)
				{
					if ((fmcUserState & ATTFMCUserState.Valid) == ATTFMCUserState.Valid)
					{
						userStateInfo				= this.GetUserStateInfoValid(param, fmcUserState);

						// The per-user audit entry is written only for the user and
						// extended-search action IDs. atUserSerial is dereferenced here, and
						// ExecuteAction only passes success states together with a loaded,
						// non-null user.
						if (param.ActionID.Equals("ExtendedSearch.ActionIdFMCConfiguration") || param.ActionID.Equals("User.ActionIdFMCConfiguration") || param.ActionID.Equals("User.ActionIdFMCConfigurationMultiple"))
						{
							ATVisualActionLogging.Log(ActionID, admin, ResX.Ids_ActionFMCConfiguration_ActivateFMC(dataRow["UserName"], fmcGatewayName), ResX.Ids_OrgRootContainerDisplayText + " > " + CALBEREL.Atlas.Config.Base.User.UserManager.UserGetConfigGroupPath(atUserSerial.ObjectGuid), null, roleSuperAdmin);
						}
					}
					else
					{
                        userStateInfo = this.GetUserStateInfoError(param, fmcUserState, exceptionMessage);
					}
				}
				else if (this is ActionFMCConfigurationClearFMC)
				{
					if ((fmcUserState & ATTFMCUserState.Valid) == ATTFMCUserState.Valid)
					{
						userStateInfo				= this.GetUserStateInfoValid(param, fmcUserState);

						if (param.ActionID.Equals("ExtendedSearch.ActionIdFMCConfiguration") || param.ActionID.Equals("User.ActionIdFMCConfiguration") || param.ActionID.Equals("User.ActionIdFMCConfigurationMultiple"))
						{
							ATVisualActionLogging.Log(ActionID, admin, ResX.Ids_ActionFMCConfiguration_ClearFMC(dataRow["UserName"]), ResX.Ids_OrgRootContainerDisplayText + " > " + CALBEREL.Atlas.Config.Base.User.UserManager.UserGetConfigGroupPath(atUserSerial.ObjectGuid), null, roleSuperAdmin);
						}
					}
					else
					{
						userStateInfo				= this.GetUserStateInfoError(param, fmcUserState, exceptionMessage);
					}
				}
				else if (this is ActionFMCConfigurationGetUserState)
				{
					if ((fmcUserState & ATTFMCUserState.Valid) == ATTFMCUserState.Valid || (fmcUserState & ATTFMCUserState.ValidActivateUser) == ATTFMCUserState.ValidActivateUser)
					{
						userStateInfo				= this.GetUserStateInfoValid(param, fmcUserState);
					}
					else
					{
						userStateInfo				= this.GetUserStateInfoError(param, fmcUserState, exceptionMessage);
					}
				}

				dataRow["UserStateInfo"]			= userStateInfo;
			}
		}

		/// <summary>
		/// Bulk overload, called at the start of a run and on an abort. It requires both state
		/// columns and writes UserState on every row. UserStateInfo is set only for Unknown and
		/// ErrorUnknown, so any other state keeps the old text.
		/// </summary>
		protected void SetUserState(CFGFMCConfigurationActionParam param, ATTFMCUserState fmcUserState, string exceptionMessage = "")
		{
			DataRowCollection					dataRowCollection	= null;
			DataSet								dataSet				= null;
			DataTable							dataTable			= null;

			if (param != null && (dataSet = param.Users) != null && dataSet.Tables.Count > 0 && (dataTable = dataSet.Tables[0]) != null && dataTable.Columns.Contains("UserState") && dataTable.Columns.Contains("UserStateInfo"))
			{
				if ((dataRowCollection = dataTable.Rows).Count > 0)
				{
					foreach (DataRow dataRow in dataRowCollection)
					{
						dataRow["UserState"]			= fmcUserState;
						switch (fmcUserState)
						{
							case ATTFMCUserState.Unknown:
								dataRow["UserStateInfo"]	= ResX.Ids_FMCUserState_Unknown;
								break;
							case ATTFMCUserState.ErrorUnknown:
								dataRow["UserStateInfo"]	= (exceptionMessage.Length.Equals(0) ? ResX.Ids_FMCUserState_UnknownError : ResX.Ids_FMCUserState_UnknownErrorMessage(exceptionMessage.TrimEnd('.')));
								break;
						}
					}
				}
			}
		}

		#endregion
	}
}
