/*
 * Provides actions on MXP mobile control device certificates: delete, lock and unlock for one
 * device, delete and lock for a multi-selection, a details view, and a display-only entry for the
 * configuration. Each action that changes state takes the MXP settings manager from the telephony
 * config manager and calls ClearCert or SetCertLock with either the device GUID or a GUID
 * collection. Those calls sit inside a try that maps exceptions to error results. In
 * GetActionInfo, the single lock and unlock actions read the certificate's LOCKED flag and the
 * manager's current filter flags to decide which of the two is shown. The details action does its
 * work in GetParameter, building a CFGMobileControlDeviceParam from the certificate item.
 */
using CALBEREL.Atlas.Security;
using CALBEREL.Atlas.Telephony.Config.MXP;
using CALBEREL.Atlas.User;
using System;
using CALBEREL.Atlas.Visualization;
using D = CALBEREL.Atlas.Telephony.Config;

namespace CALBEREL.Atlas.Visualization.Config.Telephony
{
    #region ActionMobileControlDeviceDelete

    /// <summary>
    /// Deletes the certificate of one device, using a_objectID as its GUID. Unlike the display
    /// actions in this file, it has no logging attribute.
    /// </summary>
    [ATVisualActionTypeAttribute(ActionType = ATVisualActionTypes.ObjectEditAction, ActionAuthorizationLevel = ATVisualActionAuthorizationLevels.Global)]
    internal class ActionMobileControlDeviceDelete : ATVisualAction
    {
        internal ActionMobileControlDeviceDelete()
        {

        }

        public override string ActionID
        {
            get
            {
                return "MobileControlDevice.ActionIdDelete";
            }
        }

        public override string DisplayName
        {
            get
            {
                return CALBEREL.Atlas.Config.Base.ResX.Ids_ActionMobileControlDeviceDelete;
            }
        }

        public override IATVisualActionResult Execute(string a_containerID, string a_objectID, IATVisualParamObject a_param)
        {
            try
            {
                D.IATTConfigManager atConfig = ConfigVisTelephonyServices.GetTelephonyConfigManager();
                D.MXP.IATTMXPSettingsManager manager = atConfig.MXPSettingsManager;
                // The ATGuid is built inside the try, so a failure there or in ClearCert comes
                // back as an error result rather than as an exception.
                manager.ClearCert(new ATGuid(a_objectID), true);
            }
            catch (ATSecurityException ex)
            {
                return new ATVisualActionResultError(new ATVisualParamObjectError(ex.GetExceptionMessage()));
            }
            catch (Exception ex)
            {
                return new ATVisualActionResultError(new ATVisualParamObjectError(ex.Message));
            }

            // Success carries no parameter object, so the caller learns only that the call went
            // through.
            return new ATVisualActionResultOk(null);
        }

        public override ATVisualActionInfo GetActionInfo(string a_objectID, string a_objectType, Object a_objectInfo)
        {
            ATVisualActionInfo info = new ATVisualActionInfo(ActionID, DisplayName);
            // Sets the single-device confirmation text as ConfirmText and never sets Hidden,
            // whatever the device's state.
            info.AddProperty("ConfirmText", CALBEREL.Atlas.Config.Base.ResX.Ids_ConfirmDeleteMobileControlDevice);
            return info;
        }

        public override IATVisualParamObject GetParameter(string a_containerID, string a_objectID)
        {
            return null;
        }
    }
    #endregion

    #region ActionMobileControlDeviceDetails

    /// <summary>
    /// Details view for one device. Execute does nothing and returns Ok with no data, because the
    /// content comes from GetParameter.
    /// </summary>
    [ATVisualActionLoggingAttribute(LoggingEnabled = false)]
    [ATVisualActionTypeAttribute(ActionType = ATVisualActionTypes.ObjectDisplayAction, ActionAuthorizationLevel = ATVisualActionAuthorizationLevels.Global)]
    internal class ActionMobileControlDeviceDetails : ATVisualAction
    {
        internal ActionMobileControlDeviceDetails()
        {
        }

        public override string ActionID
        {
            get
            {
                return "MobileControlDevice.ActionIdDetails";
            }
        }

        public override string DisplayName
        {
            get
            {
                return CALBEREL.Atlas.Config.Base.ResX.Ids_ActionMobileControlDeviceDetails;
            }
        }

        public override IATVisualActionResult Execute(string a_containerID, string a_objectID, IATVisualParamObject a_param)
        {
            return new ATVisualActionResultOk(null);
        }

        public override ATVisualActionInfo GetActionInfo(string a_objectID, string a_objectType, Object a_objectInfo)
        {
            ATVisualActionInfo info = new ATVisualActionInfo(ActionID, DisplayName);
            // Marks this as the DefaultAction for the device object.
            info.AddProperty("DefaultAction", true);
            return info;
        }

        public override IATVisualParamObject GetParameter(string a_containerID, string a_objectID)
        {
            D.IATTConfigManager atConfig = ConfigVisTelephonyServices.GetTelephonyConfigManager();
            D.MXP.IATTMXPSettingsManager manager = atConfig.MXPSettingsManager;
            IATUserManager userManager = CALBEREL.Atlas.Config.Base.User.UserManager;

            // Looks up the certificate item by the device GUID. The helper below then fills the
            // new parameter from that item, the manager and the user manager.
            D.MXP.TMXPCertItem certItem = manager.GetCertInfo(new ATGuid(a_objectID));

            CFGMobileControlDeviceParam p = new CFGMobileControlDeviceParam();

            // The user, state, device, app version and log item strings come back through out
            // parameters but are not used here. Only p is returned.
            string strUser = string.Empty;
            string strState = string.Empty;
            string strDevice = string.Empty;
            string strAppVersionID = string.Empty;
            string strLogItemJson = string.Empty;

            ConfigVisTelephonyServices.InitMobileControlDeviceFromTMXPCertItem(manager, userManager, p, certItem, out strUser, out strState, out strDevice, out strAppVersionID, out strLogItemJson);

            return p;
        }
    }
    #endregion

    #region ActionMobileControlDeviceLock

    /// <summary>
    /// Locks one device's certificate. It is registered as ActionLock and paired with the unlock
    /// action below, whose visibility rule is the exact opposite.
    /// </summary>
    [ATVisualActionTypeAttribute(ActionType = ATVisualActionTypes.ActionLock, ActionAuthorizationLevel = ATVisualActionAuthorizationLevels.Global)]
    internal class ActionMobileControlDeviceLock : ATVisualAction
    {
        internal ActionMobileControlDeviceLock()
        {

        }

        public override string ActionID
        {
            get
            {
                return "MobileControlDevice.ActionIdLock";
            }
        }

        public override string DisplayName
        {
            get
            {
                return CALBEREL.Atlas.Config.Base.ResX.Ids_ActionMobileControlDeviceLock;
            }
        }

        public override IATVisualActionResult Execute(string a_containerID, string a_objectID, IATVisualParamObject a_param)
        {
            try
            {
                D.IATTConfigManager atConfig = ConfigVisTelephonyServices.GetTelephonyConfigManager();
                D.MXP.IATTMXPSettingsManager manager = atConfig.MXPSettingsManager;
                // Passing true sets the lock. The unlock action calls the same method with false.
                manager.SetCertLock(new ATGuid(a_objectID), true);
            }
            catch (ATSecurityException ex)
            {
                return new ATVisualActionResultError(new ATVisualParamObjectError(ex.GetExceptionMessage()));
            }
            catch (Exception ex)
            {
                return new ATVisualActionResultError(new ATVisualParamObjectError(ex.Message));
            }

            return new ATVisualActionResultOk(null);
        }

        public override ATVisualActionInfo GetActionInfo(string a_objectID, string a_objectType, Object a_objectInfo)
        {
            ATVisualActionInfo info = new ATVisualActionInfo(ActionID, DisplayName);
            info.AddProperty("ConfirmText", CALBEREL.Atlas.Config.Base.ResX.Ids_ConfirmLockMobileControlDevice);

            // The certificate item is read again on every GetActionInfo call, outside any try. A
            // failure here therefore propagates to the caller instead of becoming an error result.
            D.IATTConfigManager atConfig = ConfigVisTelephonyServices.GetTelephonyConfigManager();
            D.MXP.IATTMXPSettingsManager manager = atConfig.MXPSettingsManager;
            D.MXP.TMXPCertItem certItem = manager.GetCertInfo(new ATGuid(a_objectID));

            // Lock is hidden only when the certificate is already locked and neither
            // DETAIL_INVALID_ONLY nor DETAIL_NOT_KNOWN is set in the manager's filter flags.
            // Example: a locked item with no filter set hides Lock, while the same item with
            // DETAIL_NOT_KNOWN set keeps Lock visible.
            if (ATFlagServices.IsSet(certItem.ATFlags, TMXPCertItem.TMXPCertItemFlags.LOCKED) &&
                !ATFlagServices.IsSet(manager.FilterFlags, TMXPCertItemManager.TFilterFlags.DETAIL_INVALID_ONLY) &&
                !ATFlagServices.IsSet(manager.FilterFlags, TMXPCertItemManager.TFilterFlags.DETAIL_NOT_KNOWN))
            {
                info.AddProperty("Hidden", true);
            }

            return info;
        }

        public override IATVisualParamObject GetParameter(string a_containerID, string a_objectID)
        {
            return null;
        }
    }
    #endregion

    #region ActionMobileControlDeviceContainerMobileControlConfiguration

    /// <summary>
    /// Display-only entry on the device container. It has no action type attribute, Execute returns
    /// Ok with no data, and GetParameter returns null.
    /// </summary>
    [ATVisualActionLoggingAttribute(LoggingEnabled = false)]
    internal class ActionMobileControlDeviceContainerMobileControlConfiguration : ATVisualAction
    {
        internal ActionMobileControlDeviceContainerMobileControlConfiguration()
        {
        }

        public override string ActionID
        {
            get
            {
                return "MobileControlDeviceContainer.ActionIdMobileControlConfiguration";
            }
        }

        public override string DisplayName
        {
            get
            {
                return CALBEREL.Atlas.Config.Base.ResX.Ids_ActionMobileControlDeviceContainerMobileControlConfiguration;
            }
        }

        public override IATVisualActionResult Execute(string a_containerID, string a_objectID, IATVisualParamObject a_param)
        {
            return new ATVisualActionResultOk(null);
        }

        public override ATVisualActionInfo GetActionInfo(string a_objectID, string a_objectType, Object a_objectInfo)
        {
            ATVisualActionInfo info = new ATVisualActionInfo(ActionID, DisplayName);
            // DisplayOnly is the only property set, and Hidden is never added.
            info.AddProperty("DisplayStyle", ATVisualServices.EnDisplayStyle.DisplayOnly);
            return info;
        }

        public override IATVisualParamObject GetParameter(string a_containerID, string a_objectID)
        {
            return null;
        }
    }
    #endregion

    #region ActionMobileControlDeviceDeleteMultiple

    /// <summary>
    /// Deletes the certificates of all selected devices in one call. It is registered as a
    /// container action, so it works on the selection in the parameter rather than on a_objectID.
    /// </summary>
    [ATVisualActionTypeAttribute(ActionType = ATVisualActionTypes.ObjectEditAction, ActionAuthorizationLevel = ATVisualActionAuthorizationLevels.Global, IsContainerAction = true)]
    internal class ActionMobileControlDeviceDeleteMultiple : ATVisualAction
    {
        internal ActionMobileControlDeviceDeleteMultiple()
        {

        }

        public override string ActionID
        {
            get
            {
                return "MobileControlDevice.ActionIdDeleteMultiple";
            }
        }

        public override string DisplayName
        {
            get
            {
                return CALBEREL.Atlas.Config.Base.ResX.Ids_ActionMobileControlDeviceDelete;
            }
        }

        public override IATVisualActionResult Execute(string a_containerID, string a_objectID, IATVisualParamObject a_param)
        {
            try
            {
                D.IATTConfigManager atConfig = ConfigVisTelephonyServices.GetTelephonyConfigManager();
                D.MXP.IATTMXPSettingsManager manager = atConfig.MXPSettingsManager;
                // a_param must be an ATVisualParamObjectMultiSelect; any other type throws
                // InvalidCastException inside the try and is reported as an error. The selected
                // GUIDs are wrapped in an ATGuidCollection for the collection overload of
                // ClearCert.
                manager.ClearCert(new ATGuidCollection(((ATVisualParamObjectMultiSelect)a_param).ObjectGuids), true);
            }
            catch (ATSecurityException ex)
            {
                return new ATVisualActionResultError(new ATVisualParamObjectError(ex.GetExceptionMessage()));
            }
            catch (Exception ex)
            {
                return new ATVisualActionResultError(new ATVisualParamObjectError(ex.Message));
            }

            return new ATVisualActionResultOk(null);
        }

        public override ATVisualActionInfo GetActionInfo(string a_objectID, string a_objectType, Object a_objectInfo)
        {
            ATVisualActionInfo info = new ATVisualActionInfo(ActionID, DisplayName);
            info.AddProperty("ConfirmText", CALBEREL.Atlas.Config.Base.ResX.Ids_ConfirmDeleteMobileControlDeviceMultiple);
            // Besides the multi-delete confirmation text, this sets Action.Global.Resource, which
            // the single-device actions do not set.
            info.AddProperty("Action.Global.Resource", true);
            return info;
        }

        public override IATVisualParamObject GetParameter(string a_containerID, string a_objectID)
        {
            return null;
        }
    }
    #endregion

    #region ActionMobileControlDeviceLockMultiple

    /// <summary>
    /// Locks the certificates of all selected devices. Unlike the single lock action, it has no
    /// visibility rule and never sets Hidden.
    /// </summary>
    [ATVisualActionTypeAttribute(ActionType = ATVisualActionTypes.ActionLock, ActionAuthorizationLevel = ATVisualActionAuthorizationLevels.Global, IsContainerAction = true)]
    internal class ActionMobileControlDeviceLockMultiple : ATVisualAction
    {
        internal ActionMobileControlDeviceLockMultiple()
        {

        }

        public override string ActionID
        {
            get
            {
                return "MobileControlDevice.ActionIdLockMultiple";
            }
        }

        public override string DisplayName
        {
            get
            {
                return CALBEREL.Atlas.Config.Base.ResX.Ids_ActionMobileControlDeviceLockMultiple;
            }
        }

        public override IATVisualActionResult Execute(string a_containerID, string a_objectID, IATVisualParamObject a_param)
        {
            try
            {
                D.IATTConfigManager atConfig = ConfigVisTelephonyServices.GetTelephonyConfigManager();
                D.MXP.IATTMXPSettingsManager manager = atConfig.MXPSettingsManager;
                // Uses the same cast and collection wrapping as the multi-delete, passing true to
                // the collection overload of SetCertLock.
                manager.SetCertLock(new ATGuidCollection(((ATVisualParamObjectMultiSelect)a_param).ObjectGuids), true);
            }
            catch (ATSecurityException ex)
            {
                return new ATVisualActionResultError(new ATVisualParamObjectError(ex.GetExceptionMessage()));
            }
            catch (Exception ex)
            {
                return new ATVisualActionResultError(new ATVisualParamObjectError(ex.Message));
            }

            return new ATVisualActionResultOk(null);
        }

        public override ATVisualActionInfo GetActionInfo(string a_objectID, string a_objectType, Object a_objectInfo)
        {
            ATVisualActionInfo info = new ATVisualActionInfo(ActionID, DisplayName);
            info.AddProperty("ConfirmText", CALBEREL.Atlas.Config.Base.ResX.Ids_ConfirmLockMobileControlDeviceMultiple);
            info.AddProperty("Action.Global.Resource", true);
            return info;
        }

        public override IATVisualParamObject GetParameter(string a_containerID, string a_objectID)
        {
            return null;
        }
    }
    #endregion

    #region ActionMobileControlDeviceUnlock

    /// <summary>
    /// Unlocks one device's certificate by calling SetCertLock with false.
    /// </summary>
    [ATVisualActionTypeAttribute(ActionType = ATVisualActionTypes.ActionUnlock, ActionAuthorizationLevel = ATVisualActionAuthorizationLevels.Global)]
    internal class ActionMobileControlDeviceUnlock : ATVisualAction
    {
        internal ActionMobileControlDeviceUnlock()
        {

        }

        public override string ActionID
        {
            get
            {
                return "MobileControlDevice.ActionIdUnlock";
            }
        }

        public override string DisplayName
        {
            get
            {
                return CALBEREL.Atlas.Config.Base.ResX.Ids_ActionMobileControlDeviceUnlock;
            }
        }

        public override IATVisualActionResult Execute(string a_containerID, string a_objectID, IATVisualParamObject a_param)
        {
            try
            {
                D.IATTConfigManager atConfig = ConfigVisTelephonyServices.GetTelephonyConfigManager();
                D.MXP.IATTMXPSettingsManager manager = atConfig.MXPSettingsManager;
                manager.SetCertLock(new ATGuid(a_objectID), false);
            }
            catch (ATSecurityException ex)
            {
                return new ATVisualActionResultError(new ATVisualParamObjectError(ex.GetExceptionMessage()));
            }
            catch (Exception ex)
            {
                return new ATVisualActionResultError(new ATVisualParamObjectError(ex.Message));
            }

            return new ATVisualActionResultOk(null);
        }

        public override ATVisualActionInfo GetActionInfo(string a_objectID, string a_objectType, Object a_objectInfo)
        {
            ATVisualActionInfo info = new ATVisualActionInfo(ActionID, DisplayName);
            info.AddProperty("ConfirmText", CALBEREL.Atlas.Config.Base.ResX.Ids_ConfirmUnlockMobileControlDevice);

            D.IATTConfigManager atConfig = ConfigVisTelephonyServices.GetTelephonyConfigManager();
            D.MXP.IATTMXPSettingsManager manager = atConfig.MXPSettingsManager;
            // As in the lock action, the item is read again on each call and outside any try.
            D.MXP.TMXPCertItem certItem = manager.GetCertInfo(new ATGuid(a_objectID));

            // This is the exact complement of the lock action's rule: Unlock is hidden when the
            // item is not locked or when either filter flag is set. So for any item and filter
            // state, exactly one of Lock and Unlock is hidden. Example: a locked item with no
            // filter shows Unlock; with DETAIL_INVALID_ONLY set, Unlock is hidden and Lock is
            // shown.
            if (!ATFlagServices.IsSet(certItem.ATFlags, TMXPCertItem.TMXPCertItemFlags.LOCKED) ||
                ATFlagServices.IsSet(manager.FilterFlags, TMXPCertItemManager.TFilterFlags.DETAIL_INVALID_ONLY) ||
                ATFlagServices.IsSet(manager.FilterFlags, TMXPCertItemManager.TFilterFlags.DETAIL_NOT_KNOWN))
            {
                info.AddProperty("Hidden", true);
            }

            return info;
        }

        public override IATVisualParamObject GetParameter(string a_containerID, string a_objectID)
        {
            return null;
        }
    }
    #endregion


}
