/*
 * Reports the configured STUN and TURN servers and their reachability for the network settings
 * details view. Execute does nothing and returns Ok, so all of the work is in GetParameter.
 * GetParameter asks the settings manager for every setting together with its state and wraps each
 * one in a CFGStunTurnServer inside a new CFGNetworkSettings. A status text comes from the state
 * enum.
 */
using System;
using System.Collections.Generic;
using CALBEREL.Atlas.Config;
using CALBEREL.Atlas.Config.Base;
using CALBEREL.Atlas.StunTurn;
using CALBEREL.Atlas.Telephony.Config;

namespace CALBEREL.Atlas.Visualization.Config.Telephony
{
    /// <summary>
    /// An admin-only container action on "Network.Settings" objects.
    /// </summary>
    [ATVisualActionType(ActionType = ATVisualActionTypes.ActionTypeExecuteComplexOperation, ActionAuthorizationLevel = ATVisualActionAuthorizationLevels.LevelAdmin, IsContainerAction = true)]
    [ATVisualActionObject(ObjectType = "Network.Settings", Details = ATVisualActionDetails.Detail)]
    internal class ActionStunTurnStatus : ATVisualAction
    {
        internal ActionStunTurnStatus() { }

        public override string ActionID
        {
            get { return "Network.Settings.ActionStunTurnStatus "; }
        }

        public override string DisplayName
        {
            get { return string.Empty; }
        }

        /// <summary>
        /// Always succeeds without changing anything.
        /// </summary>
        public override IATVisualActionResult Execute(string a_containerID, string a_objectID, IATVisualParamObject a_param)
        {
            return new ATVisualActionResultOk();
        }

        public override ATVisualActionInfo GetActionInfo(string a_objectID, string a_objectType, object a_objectInfo)
        {
            return new ATVisualActionInfo(ActionID, DisplayName);
        }

        /// <summary>
        /// Builds a new settings object on each call, so the list reflects the manager's state at
        /// that moment.
        /// </summary>
        public override IATVisualParamObject GetParameter(string a_containerID, string a_objectID)
        {
            var l_networkSettings = new CFGNetworkSettings();
            var l_stunTurnSettingsManager = ATStunTurnSettingsManager.Instance;

            // Get all Stun & Turn Serials
            List<(ATStunTurnSettingSerial serial, ATStunTurnState state)> l_serials = 
                l_stunTurnSettingsManager.GetSettings(null, true);

            // Add existing serials (servers) to the network settings CFG object (for the details view)
            foreach ((ATStunTurnSettingSerial serial, ATStunTurnState state) in l_serials)
            {
                // Get the serial and state of a Stun & Turn setting
                var l_settingSerial = serial;
                var l_settingState = state;

                // One entry per returned setting; IsActive comes from the setting's Enabled flag,
                // while ServerStatus holds the state.
                l_networkSettings.AllStunTurnServers.Add(new CFGStunTurnServer(l_settingSerial.Guid, l_settingSerial.Type)
                {
                    ServerStatus = l_settingState,
                    StatusDescription = GetStatusDescription(l_settingState),
                    IsActive = l_settingSerial.Enabled
                });
            }

            return l_networkSettings;
        }

        /// <summary>
        /// Gets the status description depending on the STUN / TURN state.
        /// </summary>
        private string GetStatusDescription(ATStunTurnState a_state)
        {
            // The four named states return their enum name, for example Reachable gives
            // "Reachable"; any other value gives an empty string.
            switch(a_state)
            {
                case ATStunTurnState.Default:            return a_state.ToString();
                case ATStunTurnState.Reachable:          return a_state.ToString();
                case ATStunTurnState.Unreachable:        return a_state.ToString();
                case ATStunTurnState.NotCheckedYet:      return a_state.ToString();
                default:                                 return string.Empty;
            }
        }
    }
}
