/*
 * Moves the conferencing line's settings between the telephony configuration and an editable
 * settings container. GetParameter reads the shared ConferencingLine object, turns its variable
 * config entries into typed container fields plus a table of the remaining entries, labels each
 * field and registers a change listener. Execute goes the other way: it rebuilds the line's
 * variable config from the table rows, writes the typed fields over it and passes the line to the
 * PBX line manager's Modify. Any exception in Execute comes back as an error result instead of
 * being thrown.
 */
using System;
using System.Data;
using CALBEREL.Atlas;
using CALBEREL.Atlas.ExtensionMethods.Data;
using CALBEREL.Atlas.Config.Base;
using CALBEREL.Atlas.Visualization;
using CALBEREL.Atlas.Security;
using CALBEREL.Atlas.Telephony.Config;

namespace CALBEREL.Atlas.Visualization.Config.Telephony
{
    [ATVisualActionType(ActionType = ATVisualActionTypes.ModifyContainer, ActionAuthorizationLevel = default(ATVisualActionAuthorizationLevels), IsContainerAction = true)] // Muss verändert werden wenn die Aktion auf eine Aktion Container angewendet wird.
    internal class ActionConferencingSettings : ATVisualAction
    {
        internal ActionConferencingSettings()
            : base()
        {
        }

        public override string ActionID
        {
            get { return "Conferencing.Settings.ActionConferencingSettings "; }
        }


        /// <summary>
        /// Returns an empty name, so the action carries no visible label.
        /// </summary>
        public override string DisplayName
        {
            get
            {
                return String.Empty;
            }
        }

        /// <summary>
        /// Speichert die Konferenz-Einstellungen.
        /// </summary>
        /// <param name="a_containerID">ID des Containers.</param>
        /// <param name="a_objectID">Objekt-ID.</param>
        /// <param name="a_param">Container.</param>
        public override IATVisualActionResult Execute(string a_containerID, string a_objectID, IATVisualParamObject a_param)
        {
            // The as-cast yields null when a_param is not a CFGConferencingSettings; the first use
            // of it then throws inside the try, and the generic catch turns that into an error
            // result.
            CFGConferencingSettings objectContainer = a_param as CFGConferencingSettings;
            try
            {
                // Execute works on the shared ConferencingLine object directly; if it is null, the
                // Clear call below throws and ends up as an error result.
                ATTPBXLineObjectSerial con = CALBEREL.Atlas.Config.Base.Telephony.ConferencingLine;
                // Clearing first makes the table the complete source for every name not written
                // below, so a row removed from the table also disappears from the line's config.
                con.VarConfig.Clear();
                // Each row of the ExtendedSettings table becomes one name/value pair, with the
                // rows passed through Undeleted() before use.
                foreach (DataRow row in objectContainer.ExtendedSettings.Tables["ExtendedSettings"].Rows.Undeleted())
                {
                    // Column positions come from the ECTIParamValues enum cast to int, and both
                    // cells are stored as strings.
                    con.VarConfig.Add(row[(int)ECTIParamValues.TelParameterName].ToString(), row[(int)ECTIParamValues.TelValueString].ToString());
                }

                con.Enabled = objectContainer.ConferencingEnabled;                
                // The timestamp read in GetParameter is written back as it stands, together with
                // the new settings.
                con.ModifyTimeStamp = objectContainer.ModifyTimeStamp;
                
                // The typed fields are written after the table rows, so they replace any row with
                // the same name; booleans are stored as "1" or "0".
                con.VarConfig["ConferenceAutoAuthEnabled"] = objectContainer.ConferenceAutoAuthEnabled ? "1" : "0";
                // The three close-mode flags collapse into one stored value: Off gives "-1",
                // immediate gives "0", otherwise the timeout number, e.g. 30 becomes "30"; Off
                // wins if several flags are set. GetParameter splits the value back into the
                // flags.
                if (objectContainer.ConferenceCloseModOff) con.VarConfig["ConferenceModeratorTimeout"] = "-1";
                else if (objectContainer.ConferenceCloseModOnImmediatly) con.VarConfig["ConferenceModeratorTimeout"] = "0";
                else con.VarConfig["ConferenceModeratorTimeout"] = objectContainer.ConferenceCloseModTimeout.ToString();
                con.VarConfig["ConferenceComfortNoise"] = objectContainer.ConferenceComfortNoise ? "1" : "0";
                con.VarConfig["ConferencePinLength"] = objectContainer.ConferencePinLength.ToString();

                // Only this call persists the changes; until then they exist only on the in-memory
                // line object.
                ConfigVisTelephonyServices.GetTelephonyConfigManager().PBXLineManager.Modify(ref con);
            }
            catch (ATSecurityException secExp)
            {
                // Security exceptions report their text through GetExceptionMessage, all other
                // exceptions through Message.
                return new ATVisualActionResultError(new ATVisualParamObjectError(secExp.GetExceptionMessage())); // Bei Fehler ein Error Objekt anliefern.
            }
            catch (Exception e)
            {
                return new ATVisualActionResultError(new ATVisualParamObjectError(e.Message)); // Bei Fehler ein Error Objekt anliefern.
            }

            // Reached only when no exception occurred in the try block.
            return new ATVisualActionResultOk();
        }

        /// <summary>
        /// Unlike the diagnostic action, no Hidden property is added here.
        /// </summary>
        public override ATVisualActionInfo GetActionInfo(string a_objectID, string a_objectType, object a_objectInfo)
        {
            ATVisualActionInfo actionInfo = new ATVisualActionInfo(ActionID, DisplayName);
            return actionInfo;
        }

        /// <summary>
        /// Liefert die Container für diese Aktion.
        /// </summary>
        /// <param name="a_containerID">ID des Containers.</param>
        /// <param name="a_objectID">Objekt-ID.</param>
        public override IATVisualParamObject GetParameter(string a_containerID, string a_objectID)
        {
            // A new container supplies the defaults; when there is no conferencing line it is
            // returned with those defaults, and otherwise they serve as fallbacks for missing
            // entries.
            CFGConferencingSettings containerConferencing = new CFGConferencingSettings();

            ATTPBXLineObjectSerial conSetting = null;
            if ((conSetting = CALBEREL.Atlas.Config.Base.Telephony.ConferencingLine) != null)
            {
                // The container's current value is passed as the fallback, so a missing entry
                // leaves the default in place.
                containerConferencing.ConferenceAutoAuthEnabled = conSetting.GetVarConfigBool("ConferenceAutoAuthEnabled", containerConferencing.ConferenceAutoAuthEnabled);

                int closeModTimeout = conSetting.GetVarConfigInt("ConferenceModeratorTimeout", containerConferencing.ConferenceCloseModTimeout);
                // A negative timeout means closing is off, zero closing immediately, more the
                // timeout mode.
                containerConferencing.ConferenceCloseModOff = closeModTimeout < 0;
                // For example, a stored "0" sets only this flag, "-1" only Off and "45" only the
                // timeout flag.
                containerConferencing.ConferenceCloseModOnImmediatly = closeModTimeout == 0;
                containerConferencing.ConferenceCloseModOnTimeout = closeModTimeout > 0;
                // The timeout field is overwritten only for positive values; for -1 or 0 it keeps
                // the container's default.
                if (containerConferencing.ConferenceCloseModOnTimeout) containerConferencing.ConferenceCloseModTimeout = closeModTimeout;

                containerConferencing.ConferenceComfortNoise = conSetting.GetVarConfigBool("ConferenceComfortNoise", containerConferencing.ConferenceComfortNoise);
                containerConferencing.ConferencePinLength = conSetting.GetVarConfigInt("ConferencePinLength", containerConferencing.ConferencePinLength);
                containerConferencing.ConferencingEnabled = conSetting.Enabled;

                // These names are left out of the extended table because they have their own
                // fields.
                containerConferencing.ExtendedSettings = ParamObjectFactory.GetCTIParameters(conSetting.VarConfig, new string[]{ "ConferenceAutoAuthEnabled",
                                                                                                                                "ConferenceModeratorTimeout",
                                                                                                                                "ConferencePinLength",
                                                                                                                                "ConferenceComfortNoise"
                });

                // The timestamp is kept in the container so Execute can write it back with the
                // changes.
                containerConferencing.ModifyTimeStamp = conSetting.ModifyTimeStamp;
            }

            #region Setzen von Zustandswerten

            // Each typed field gets a label from the resources; these infos are set whether or not
            // a conferencing line exists.
            containerConferencing.SetParameterInfo(new ATVisualParameterInfo("ConferenceAutoAuthEnabled", ResX.Ids_Conferencing_ConferenceAutoAuthEnabled, true, String.Empty));
            containerConferencing.SetParameterInfo(new ATVisualParameterInfo("ConferenceCloseModOff", ResX.Ids_Conferencing_ConferenceCloseModOff, true, String.Empty));
            containerConferencing.SetParameterInfo(new ATVisualParameterInfo("ConferenceCloseModOnImmediatly", ResX.Ids_Conferencing_ConferenceCloseModOnImmediatly, true, String.Empty));
            containerConferencing.SetParameterInfo(new ATVisualParameterInfo("ConferenceCloseModOnTimeout", ResX.Ids_Conferencing_ConferenceCloseModOnTimeout("\n"), true, String.Empty));
            // The timeout field gets an empty label.
            containerConferencing.SetParameterInfo(new ATVisualParameterInfo("ConferenceCloseModTimeout", String.Empty, true, String.Empty));
            containerConferencing.SetParameterInfo(new ATVisualParameterInfo("ConferenceComfortNoise", ResX.Ids_Conferencing_ConferenceComfortNoise, true, String.Empty));
            containerConferencing.SetParameterInfo(new ATVisualParameterInfo("ConferencePinLength", ResX.Ids_Conferencing_ConferencePinLength, true, String.Empty));
            containerConferencing.SetParameterInfo(new ATVisualParameterInfo("ConferencingEnabled", ResX.Ids_Conferencing_ConferencingEnabled, true, String.Empty));

            #endregion

            // Den Change-Listener anmelden.
            containerConferencing.AddChangeListener();

            // The container is returned with its listener already registered.
            return containerConferencing;
        }

    }
}
