/*
 * Runs one mobile-control operation on each user row of the parameter's first DataTable and writes
 * the outcome back into that row. ExecuteAction first marks every row UNKNOWN and looks up the PBX
 * name once. It then loads each row's user under a pushed system token and picks the operation
 * from the runtime type of the concrete subclass. The resulting state goes to the per-row
 * SetUserState, which fills the UserState and UserStateInfo columns and writes an audit entry on
 * success. The admin name, PBX name and super-admin flag are instance fields that ExecuteAction
 * sets and SetUserState reads.
 */
using System;
using System.Collections;
using CALBEREL.Atlas;
using CALBEREL.Atlas.Config;
using CALBEREL.Atlas.Config.Base;
using CALBEREL.Atlas.Visualization;
using CALBEREL.Atlas.User;
using CALBEREL.Atlas.Telephony.Config;
using CALBEREL.Atlas.Telephony.Config.MXP;
using System.Data;
using CALBEREL.Atlas.Security;

namespace CALBEREL.Atlas.Visualization.Config.Telephony
{
    /// <summary>
    /// Root class for Visual Actions
    /// </summary>
    public abstract class ActionMobileControlConfigurationBase : ATVisualAction
    {
        /// <summary>
        /// Full name of the calling identity, captured at the start of each ExecuteAction run and
        /// passed as the actor to every audit log entry.
        /// </summary>
        private string admin;
        /// <summary>
        /// PBX display name used only in the activation log text; it stays empty when the PBX query
        /// throws or returns no objects.
        /// </summary>
        private string mobilePBXName;
        /// <summary>
        /// Super-admin flag of the caller, captured per run and forwarded unchanged to each audit
        /// log call.
        /// </summary>
        private bool roleSuperAdmin;

        /// <summary>
        /// Constructor
        /// </summary>
        public ActionMobileControlConfigurationBase()
        {
            // Defaults keep the log fields non-null until ExecuteAction overwrites them.
            admin = string.Empty;
            mobilePBXName = string.Empty;
            roleSuperAdmin = false;
        }

        /// <summary>
        /// Execute the action
        /// </summary>
        /// <param name="param"></param>
        /// <returns></returns>
        protected IATVisualActionResult ExecuteAction(CFGMobileControlConfigurationActionParam param)
        {
            try
            {
                // Read again on every run, so an instance that is executed twice logs the caller
                // of the current run.
                admin = ATAuthenticationServices.ClientIdentity.Fullname;
                roleSuperAdmin = Administrator.HasRoleSuperadmin;

                // Rows that no branch below updates, such as rows handled by a subclass outside
                // the type checks, keep this state and the Unknown text.
                SetUserState(param, ATTMXPUserState.UNKNOWN);
                IATTConfigManager telephonyManager = ConfigVisTelephonyServices.GetTelephonyConfigManager();
                    IATTMXPSettingsManager mobileControlManager = telephonyManager.MXPSettingsManager;
                IATUserManager userManager = CALBEREL.Atlas.Config.Base.User.UserManager;
                // The PBX GUID is built once outside the loop and reused for every activation and
                // state query.
                ATGuid mobilePBXGuid = new ATGuid(param.MobilePBXGuid);
                // The PBX name only feeds log text, so any failure of this lookup is swallowed and
                // the empty name is kept.
                try
                {
                    ArrayList mobilePBXArray = ConfigVisTelephonyServices.GetTelephonyConfigManager().PBXManager.Query(ATTPBXQueryParam.QUERY_ALL, param.MobilePBXGuid);
                    if (mobilePBXArray != null && mobilePBXArray.Count > 0)
                        mobilePBXName = ((ATTPBXObjectSerial)mobilePBXArray[0]).Name;
                }
                catch { }
                // Only table 0 is processed, one operation per row, and each row is expected to
                // hold its user id as a string in the UserGuid column.
                foreach (DataRow dataRow in param.Users.Tables[0].Rows)
                {
                    ATUserSerial atUserSerial = null;
                    // The user lookup runs under a system token pushed just for this call; the
                    // finally pops it on every path so the token stack stays balanced even when
                    // UserGet or the cast throws.
                    ATAuthenticationServices.PushSystemToken();
                    try
                    {
                        atUserSerial = userManager.UserGet(new ATGuid((string)dataRow["UserGuid"]), ATUserIncludeFlag.MARKED_FOR_DELETE, false, ATUserIncludeFlag.NONE);
                    }
                    catch
                    {
                        // Any lookup failure, including a UserGuid value that is not a string, is
                        // handled like a user that does not exist.
                        atUserSerial = null;
                    }
                    finally
                    {
                        ATAuthenticationServices.PopAuthenticationToken();
                    }
                    // Runs before any SetUserState call for the row because SetUserState reads
                    // UserName for its log text; a missing user clears the name to empty.
                    SetUserName(dataRow, atUserSerial);
                    if (atUserSerial == null)
                    {
                        // Unknown users get ERROR_UNKNOWN_USER and no operation is attempted for
                        // them.
                        SetUserState(null, param, dataRow, ATTMXPUserState.ERROR_UNKNOWN_USER, null);
                        continue;
                    }

                    try
                    {
                        // The operation is chosen by the runtime type of this instance; the same
                        // chain of type checks appears in GetUserStateInfoValid, LogError and
                        // SetUserState, so a new subclass has to be added to all four.
                        if (this is ActionMobileControlConfigurationActivateMXP)
                        {
                            ATTMXPUserState mxpUserState;
                            TMXPCertItem tmxpCertItem = null;
                            bool? forceRenewTAN = null;
                            // Setup always forces a new TAN, Update forwards the caller's choice,
                            // and every other mode, such as No, passes null to ActivateUserV2.
                            switch (param.ActivationSettings.ActivationMode)
                            {
                                case CFGMobileControlConfigurationActionParam_ActivationSettings.ActivationModes.Setup:
                                    forceRenewTAN = true;
                                    break;
                                case CFGMobileControlConfigurationActionParam_ActivationSettings.ActivationModes.Update:
                                    forceRenewTAN = param.ActivationSettings.ForceRenewTAN;
                                    break;
                                default:
                                    break;
                            }
                            // Password and e-mail are passed as null when the modes select the
                            // application password or the login e-mail; the returned certificate
                            // item carries the TAN that SetUserState appends to the row text.
                            mxpUserState = mobileControlManager.ActivateUserV2(atUserSerial,
                                new ATGuid?(mobilePBXGuid),
                                param.ActivationSettings.PasswordMode == CFGMobileControlConfigurationActionParam_ActivationSettings.PasswordModes.ApplicationPassword ? null : param.ActivationSettings.Password,
                                param.ActivationSettings.EMailMode == CFGMobileControlConfigurationActionParam_ActivationSettings.EMailModes.ATLASLogin ? null : param.ActivationSettings.EMail,
                                forceRenewTAN,
                                param.ActivationSettings.ExpirationDays,
                                param.ActivationSettings.ClientDownload,
                                out tmxpCertItem);
                            SetUserState(atUserSerial, param, dataRow, mxpUserState, tmxpCertItem);
                        }

                        else if (this is ActionMobileControlConfigurationClearMXP)
                        {
                            // ClearUser returns no state, so finishing without an exception is
                            // recorded as OK.
                            mobileControlManager.ClearUser(atUserSerial.ObjectGuid);
                            SetUserState(atUserSerial, param, dataRow, ATTMXPUserState.OK, null);
                        }

                        else if (this is ActionMobileControlConfigurationGetUserState)
                            SetUserState(atUserSerial, param, dataRow, mobileControlManager.GetUserState(atUserSerial, new ATGuid?(mobilePBXGuid)), null);

                        else if (this is ActionMobileControlConfigurationResetMXPClients)
                        {
                            // ResetMXPClient returns no state either; reaching the next line
                            // counts as OK.
                            mobileControlManager.ResetMXPClient(new ATGuid?(atUserSerial.ObjectGuid), null);
                            SetUserState(atUserSerial, param, dataRow, ATTMXPUserState.OK, null);
                        }
                    }
                    catch (Exception exception)
                    {
                        // A failure for one user is logged and recorded on that row only, and the
                        // loop continues with the next row.
                        LogError(exception);
                        SetUserState(atUserSerial, param, dataRow, ATTMXPUserState.ERROR_UNKNOWN, null);
                    }
                }
            }
            catch (Exception exception)
            {
                // Failures outside the per-row handling, such as reading the managers or the
                // table, mark every row ERROR_UNKNOWN and turn the result into an error.
                LogError(exception);
                SetUserState(param, ATTMXPUserState.ERROR_UNKNOWN);
                return new ATVisualActionResultError((IATVisualParamObject)param);
            }
            return new ATVisualActionResultOk((IATVisualParamObject)param);
        }

        /// <summary>
        /// Builds a newline-separated list with one message per error flag that is fully set, in
        /// the fixed order of the checks below, for example ERROR_NO_LOGIN plus ERROR_NO_EMAIL
        /// gives the no-login text, a newline, then the no-e-mail text; it returns empty when no
        /// flag matches.
        /// </summary>
        private string GetUserStateInfoError(CFGMobileControlConfigurationActionParam param, ATTMXPUserState mxpUserState)
        {
            string userStateInfo = string.Empty;
            // Each check needs all bits of the flag, and the separator is added only once the text
            // is no longer empty, so the result never starts with a newline.
            if ((mxpUserState & ATTMXPUserState.ERROR_MOBILE_NUMBER_DIFFERENT) == ATTMXPUserState.ERROR_MOBILE_NUMBER_DIFFERENT)
            {
                userStateInfo += (userStateInfo.Equals(string.Empty) ? string.Empty : "\n") + ResX.Ids_MXPUserState_MobileNumberDifferent;
            }
            if ((mxpUserState & ATTMXPUserState.ERROR_MOBILE_NUMBER_INVALID) == ATTMXPUserState.ERROR_MOBILE_NUMBER_INVALID)
            {
                userStateInfo += (userStateInfo.Equals(string.Empty) ? string.Empty : "\n") + ResX.Ids_MXPUserState_MobileNumberInvalid;
            }
            if ((mxpUserState & ATTMXPUserState.ERROR_MOBILE_NUMBER_USED) == ATTMXPUserState.ERROR_MOBILE_NUMBER_USED)
            {
                userStateInfo += (userStateInfo.Equals(string.Empty) ? string.Empty : "\n") + ResX.Ids_MXPUserState_MobileNumberUsed;
            }
            if ((mxpUserState & ATTMXPUserState.ERROR_NO_LOGIN) == ATTMXPUserState.ERROR_NO_LOGIN)
            {
                userStateInfo += (userStateInfo.Equals(string.Empty) ? string.Empty : "\n") + ResX.Ids_MXPUserState_NoAtlasLogin;
            }
            if ((mxpUserState & ATTMXPUserState.ERROR_NO_EMAIL) == ATTMXPUserState.ERROR_NO_EMAIL)
            {
                userStateInfo += (userStateInfo.Equals(string.Empty) ? string.Empty : "\n") + ResX.Ids_MXPUserState_NoEMail;
            }
            // This bit is tested by its numeric value instead of a named member; when it is set,
            // the no-license text is added.
            if (((int)mxpUserState & 16777216) == 16777216)
            {
                userStateInfo += (userStateInfo.Equals(string.Empty) ? string.Empty : "\n") + ResX.Ids_MXPUserState_NoLicense;
            }
            if ((mxpUserState & ATTMXPUserState.ERROR_UNKNOWN) == ATTMXPUserState.ERROR_UNKNOWN)
            {
                userStateInfo += (userStateInfo.Equals(string.Empty) ? string.Empty : "\n") + ResX.Ids_MXPUserState_UnknownError;
            }
            if ((mxpUserState & ATTMXPUserState.ERROR_UNKNOWN_USER) == ATTMXPUserState.ERROR_UNKNOWN_USER)
            {
                userStateInfo += (userStateInfo.Equals(string.Empty) ? string.Empty : "\n") + ResX.Ids_MXPUserState_UnknownUser;
            }
            return userStateInfo;
        }

        /// <summary>
        /// Chooses the success text by subclass, and for activation and state queries also by
        /// activation mode; any case that does not return ends at the empty string at the bottom.
        /// </summary>
        private string GetUserStateInfoValid(CFGMobileControlConfigurationActionParam param, ATTMXPUserState mxpUserState)
        {
            if (this is ActionMobileControlConfigurationActivateMXP)
            {
                // Setup and No share the plain activation text, while Update has its own text.
                switch (param.ActivationSettings.ActivationMode)
                {
                    case CFGMobileControlConfigurationActionParam_ActivationSettings.ActivationModes.Setup:
                    case CFGMobileControlConfigurationActionParam_ActivationSettings.ActivationModes.No:
                        return ResX.Ids_MXPUserState_ActivateMXP_OK;
                    case CFGMobileControlConfigurationActionParam_ActivationSettings.ActivationModes.Update:
                        return ResX.Ids_MXPUserState_ActivateMXP_OK_Update;
                    default:
                        break;
                }
            }

            else if (this is ActionMobileControlConfigurationClearMXP)
            {
                return ResX.Ids_MXPUserState_ClearMXP_OK;
            }

            else if (this is ActionMobileControlConfigurationGetUserState)
            {
                switch (param.ActivationSettings.ActivationMode)
                {
                    case CFGMobileControlConfigurationActionParam_ActivationSettings.ActivationModes.Setup:
                        // In Setup mode either of the two lowest bits counts as valid for
                        // activation; with neither set the case breaks and the method returns
                        // empty.
                        if ((((int)mxpUserState & 1) == 1) || (((int)mxpUserState & 2) == 2))
                        {
                            // When no bit of this mask is set, the plain valid-for-activate text
                            // is used; otherwise the warnings header is followed by one line per
                            // warning bit, checked in the order 4096, 16384, 8192, so a state with
                            // bits 4096 and 8192 set gives the header, the other-PBX line, then
                            // the multi-use line.
                            if (((int)mxpUserState & 1044480) == 0)
                                return ResX.Ids_MXPUserState_ValidForActivate;
                            else
                            {
                                string stateInfo = ResX.Ids_MXPUserState_ValidForActivateWarnings;
                                if (((int)mxpUserState & 4096) == 4096)
                                    stateInfo += "\n" + ResX.Ids_MXPUserState_WrnLineOtherPBX;
                                if (((int)mxpUserState & 16384) == 16384)
                                    stateInfo += "\n" + ResX.Ids_MXPUserState_WrnMultiline;
                                if (((int)mxpUserState & 8192) == 8192)
                                    stateInfo += "\n" + ResX.Ids_MXPUserState_WrnMultiUse;
                                return stateInfo;
                            }
                        }
                        break;
                    case CFGMobileControlConfigurationActionParam_ActivationSettings.ActivationModes.No:
                        // In No mode, bit 1 alone gives the plain Valid text, while bit 2 without
                        // bit 1 goes through the same warning check as Setup.
                        if (((int)mxpUserState & 1) == 1)
                            return ResX.Ids_MXPUserState_Valid;
                        else if (((int)mxpUserState & 2) == 2)
                        {
                            if (((int)mxpUserState & 1044480) == 0)
                                return ResX.Ids_MXPUserState_ValidForActivate;
                            else
                            {
                                string stateInfo = ResX.Ids_MXPUserState_ValidForActivateWarnings;
                                if (((int)mxpUserState & 4096) == 4096)
                                    stateInfo += "\n" + ResX.Ids_MXPUserState_WrnLineOtherPBX;
                                if (((int)mxpUserState & 16384) == 16384)
                                    stateInfo += "\n" + ResX.Ids_MXPUserState_WrnMultiline;
                                if (((int)mxpUserState & 8192) == 8192)
                                    stateInfo += "\n" + ResX.Ids_MXPUserState_WrnMultiUse;
                                return stateInfo;
                            }
                        }
                        break;
                    case CFGMobileControlConfigurationActionParam_ActivationSettings.ActivationModes.Update:
                        // Update mode always returns: bit 1 selects the OK text, any other state
                        // the FF text.
                        if (((int)mxpUserState & 1) == 1)
                            return ResX.Ids_MXPUserState_Valid_Update_OK;
                        return ResX.Ids_MXPUserState_Valid_Update_FF;
                    default:
                        break;
                }
            }

            else if (this is ActionMobileControlConfigurationResetMXPClients)
            {
                return ResX.Ids_MXPUserState_ResetMXPClients_OK;
            }
            // Reached for an unmatched mode or a subclass outside the type checks.
            return string.Empty;
        }

        /// <summary>
        /// The log source names the operation of the concrete subclass; an instance of any other
        /// type logs nothing.
        /// </summary>
        private void LogError(Exception exception)
        {
            if (this is ActionMobileControlConfigurationActivateMXP)
                LogConfig.Generic.LOG_ERROR("ActionMobileControlConfigurationBase.ExecuteAction.ActivateMXP", exception);

            else if (this is ActionMobileControlConfigurationClearMXP)
                LogConfig.Generic.LOG_ERROR("ActionMobileControlConfigurationBase.ExecuteAction.ClearMXP", exception);

            else if (this is ActionMobileControlConfigurationGetUserState)
                LogConfig.Generic.LOG_ERROR("ActionMobileControlConfigurationBase.ExecuteAction.GetUserState", exception);

            else if (this is ActionMobileControlConfigurationResetMXPClients)
                LogConfig.Generic.LOG_ERROR("ActionMobileControlConfigurationBase.ExecuteAction.ResetMXPClients", exception);
        }

        /// <summary>
        /// Formats the name as last name, comma, first name and trims it, so last name X with first
        /// name Y gives "X, Y" and a blank first name gives just "X"; a table without a UserName
        /// column is left alone.
        /// </summary>
        private void SetUserName(DataRow dataRow, ATUserSerial atUserSerial)
        {
            if (dataRow != null && dataRow.Table.Columns.Contains("UserName"))
            {
                if (atUserSerial == null)
                    dataRow["UserName"] = string.Empty;
                else
                    dataRow["UserName"] = (atUserSerial.LastName + (string.IsNullOrWhiteSpace(atUserSerial.FirstName) ? string.Empty : ", " + atUserSerial.FirstName)).Trim();
            }
        }

        /// <summary>
        /// Writes one row's result: UserState gets the raw state and UserStateInfo gets text chosen
        /// by subclass; each column is written only if the table has it.
        /// </summary>
        private void SetUserState(ATUserSerial atUserSerial, CFGMobileControlConfigurationActionParam param, DataRow dataRow, ATTMXPUserState mxpUserState, TMXPCertItem tTMXPCertItem)
        {
            // The enum value itself is stored in the column, so readers of the table get the full
            // flag set.
            if (dataRow != null && dataRow.Table.Columns.Contains("UserState"))
                dataRow["UserState"] = mxpUserState;

            if (dataRow != null && dataRow.Table.Columns.Contains("UserStateInfo"))
            {
                string stateInfo = string.Empty;
                // The user name column is optional; without it the log entries name no user.
                object userName = dataRow.Table.Columns.Contains("UserName") ? dataRow["UserName"] : string.Empty;

                if (this is ActionMobileControlConfigurationActivateMXP)
                {
                    // Bit 1 marks success for activation; only then is the audit entry written,
                    // and failures show the detailed error list instead.
                    if (((int)mxpUserState & 1) == 1)
                    {
                        stateInfo = GetUserStateInfoValid(param, mxpUserState);
                        // userName is read from the row, so SetUserName must run before this
                        // method or the log uses the old value.
                        ATVisualActionLogging.Log(ActionID, admin, ResX.Ids_ActionMobileControlConfiguration_ActivateMXP(userName, mobilePBXName), ResX.Ids_OrgRootContainerDisplayText + " > " + CALBEREL.Atlas.Config.Base.User.UserManager.UserGetConfigGroupPath(atUserSerial.ObjectGuid), null, roleSuperAdmin);
                        // The TAN is appended only when it is non-blank and is trimmed first, so a
                        // TAN of " 12ab " yields the success text, a space, the TAN label, ": "
                        // and then 12ab.
                        string tan = null;
                        if (tTMXPCertItem != null)
                        {
                            tan = tTMXPCertItem.TAN;
                            if (tan != null && !tan.Trim().Equals(string.Empty))
                                stateInfo += " " + ResX.Ids_MXPUserState_TAN + ": " + tan.Trim(); ;
                        }
                    }
                    else
                        stateInfo = GetUserStateInfoError(param, mxpUserState);
                }

                else if (this is ActionMobileControlConfigurationClearMXP)
                {
                    // On failure, clearing shows the generic unknown-error text whatever flags are
                    // set.
                    if (((int)mxpUserState & 1) == 1)
                    {
                        stateInfo = GetUserStateInfoValid(param, mxpUserState);
                        ATVisualActionLogging.Log(ActionID, admin, ResX.Ids_ActionMobileControlConfiguration_ClearMXP(userName), ResX.Ids_OrgRootContainerDisplayText + " > " + CALBEREL.Atlas.Config.Base.User.UserManager.UserGetConfigGroupPath(atUserSerial.ObjectGuid), null, roleSuperAdmin);
                    }
                    else
                        stateInfo = ResX.Ids_MXPUserState_UnknownError;
                }

                else if (this is ActionMobileControlConfigurationGetUserState)
                {
                    // State queries write no audit entry; bit 1 or bit 2 selects the valid texts
                    // and anything else selects the error list.
                    if (((int)mxpUserState & 1) == 1 || ((int)mxpUserState & 2) == 2)
                        stateInfo = GetUserStateInfoValid(param, mxpUserState);
                    else
                        stateInfo = GetUserStateInfoError(param, mxpUserState);
                }

                else if (this is ActionMobileControlConfigurationResetMXPClients)
                {
                    // Reset follows the same success rule and log pattern as clearing.
                    if (((int)mxpUserState & 1) == 1)
                    {
                        stateInfo = GetUserStateInfoValid(param, mxpUserState);
                        ATVisualActionLogging.Log(ActionID, admin, ResX.Ids_ActionMobileControlConfiguration_ResetMXPClients(userName), ResX.Ids_OrgRootContainerDisplayText + " > " + CALBEREL.Atlas.Config.Base.User.UserManager.UserGetConfigGroupPath(atUserSerial.ObjectGuid), null, roleSuperAdmin);
                    }
                    else
                        stateInfo = ResX.Ids_MXPUserState_UnknownError;
                }
                // Written even when the chosen text is empty, which replaces any earlier text in
                // the row.
                dataRow["UserStateInfo"] = stateInfo;
            }
        }

        /// <summary>
        /// Set mxpUserState for all users
        /// </summary>
        /// <param name="param"></param>
        /// <param name="mxpUserState"></param>
        protected void SetUserState(CFGMobileControlConfigurationActionParam param, ATTMXPUserState mxpUserState)
        {
            // Applies one state to every row of table 0, but only when both UserState and
            // UserStateInfo columns exist; otherwise it changes nothing.
            DataRowCollection dataRows = null;
            if (param != null)
            {
                DataSet users = param.Users;
                if (users != null && users.Tables.Count > 0)
                {
                    DataTable dataTableUsers = users.Tables[0];
                    if (dataTableUsers != null && dataTableUsers.Columns.Contains("UserState") && dataTableUsers.Columns.Contains("UserStateInfo"))
                    {
                        dataRows = dataTableUsers.Rows;
                        if (dataRows.Count > 0)
                        {
                            foreach (DataRow dataRow in dataRows)
                            {
                                dataRow["UserState"] = mxpUserState;

                                // Only UNKNOWN and ERROR_UNKNOWN set a text; for any other state
                                // the existing UserStateInfo is left unchanged.
                                switch (mxpUserState)
                                {
                                    case ATTMXPUserState.UNKNOWN:
                                        dataRow["UserStateInfo"] = ResX.Ids_MXPUserState_Unknown;
                                        break;
                                    case ATTMXPUserState.ERROR_UNKNOWN:
                                        dataRow["UserStateInfo"] = ResX.Ids_MXPUserState_UnknownError;
                                        break;
                                    default:
                                        break;
                                }
                            }
                        }
                    }
                }
            }
        }
    }
}
