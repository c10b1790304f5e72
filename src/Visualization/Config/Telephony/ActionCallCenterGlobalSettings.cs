/*
 * Exposes the call-center global settings, such as the agent call timeout and the reject, busy and
 * no-answer delays, as an editable container node. GetParameter reads the settings from
 * CallCenter.CCConfigurationManager into a CFGCallCenterGlobalSettings, falling back to four fixed
 * defaults when the module is missing, and then attaches a change listener. Execute takes that
 * object back and writes every setting through AddOrUpdateGlobalSettings if the object or any of
 * its settings reports a change. GetActionInfo hides the node from users who are neither
 * superadmin nor TeamDesk editor.
 */
using CALBEREL.Atlas.Config.Base;
using System;
using System.Collections.Generic;
using System.Linq;
using CALBEREL.Atlas;
using CALBEREL.Atlas.Config;
using CALBEREL.Atlas.Security;
using CALBEREL.Atlas.Visualization;
using SM = CALBEREL.Atlas.Satellite;
using SMC = CALBEREL.Atlas.Satellite.StateMachine;
using Config = CALBEREL.Atlas.Config;
using System.IO.Compression;
using System.Text.RegularExpressions;

namespace CALBEREL.Atlas.Visualization.Config.Telephony
{
    [ATVisualActionType(ActionType = ATVisualActionTypes.ActionGetVarTable, ActionAuthorizationLevel = ATVisualActionAuthorizationLevels.UI, IsContainerAction = true)]
    internal class ActionCallCenterGlobalSettings : ATVisualAction
    {
        /// <summary>
        /// These four names are the setting names given to the fallback settings in GetParameter.
        /// </summary>
        public const string ParamAgentCallTimeout = "agentcalltimeout";
        public const string ParamAgentRejectDelayTime = "AgentRejectDelayTime";
        public const string ParamAgentBusyDelayTime = "AgentBusyDelayTime";
        public const string ParamAgentNoAnswerDelayTime = "AgentNoAnswerDelayTime";

        internal ActionCallCenterGlobalSettings()
        {
        }

        public override string ActionID => "CallCenter.Group.Container.ActionIdExtensions";

        public override string DisplayName => ResX.Ids_ActionCallCenterTeamDeskGlobalSettings;

        /// <summary>
        /// Führt die Aktion aus.
        /// </summary>
        /// <param name="a_containerID">ContainerId, unter der die im Typ gespeicherten Zielobjekte gesucht werden sollen.</param>
        /// <param name="a_objectID">ID des Zielobjekts.</param>
        /// <param name="a_param">Parameter für die auszuführende Aktion.</param>
        /// <returns>Das Ergebnis der Ausführung.</returns>
        public override IATVisualActionResult Execute(string a_containerID, string a_objectID, IATVisualParamObject a_param)
        {
            // With `as`, a parameter of any other type yields null here instead of throwing.
            CFGCallCenterGlobalSettings teamDeskConfig = a_param as CFGCallCenterGlobalSettings;

            // Exceptions from the change checks, the conversion and the manager call are all
            // turned into error results.
            try
            {
                // Mitglieder einzeln auf Änderungen prüfen
                bool? teamdeskSettingsHaveChanges = teamDeskConfig?.GlobalTeamDeskSettings?.Any(x => x.HasChanged());

                // The nullable result above is null when the object or its list is null, so it
                // counts as a change only when it holds true.
                if (teamDeskConfig != null)
                {
                    // wenn die Konfiguration sich geändert hat oder eine TeamDesk Einstellung...
                    if (teamDeskConfig.HasChanged() || (teamdeskSettingsHaveChanges.HasValue && teamdeskSettingsHaveChanges.Value))
                    {
                        //Alle Änderungen speichern
                        List<CFGCallCenterGlobalSetting> teamDeskGlobalSettings = teamDeskConfig.GlobalTeamDeskSettings.ToList();
                        Atlas.TeamDesk.ICCConfigurationManager iccManager = CallCenter.CCConfigurationManager;

                        // Nothing is written when no configuration manager is available, and the
                        // method still ends with the Ok result.
                        if (iccManager != null)
                        {
                            List<Atlas.TeamDesk.CCConfigurationGlobalSetting> metaDataSettings = new List<Atlas.TeamDesk.CCConfigurationGlobalSetting>();
                            // Every setting in the list is converted, not only the changed ones,
                            // so the manager receives the complete set.
                            foreach (var metaDataSetting in teamDeskGlobalSettings)
                            {
                                Atlas.TeamDesk.CCConfigurationGlobalSetting globalSetting = new Atlas.TeamDesk.CCConfigurationGlobalSetting(metaDataSetting.SettingID, metaDataSetting.SettingName, metaDataSetting.SettingValue );
                                metaDataSettings.Add(globalSetting);
                            }

                            // All settings go to the manager in a single call.
                            iccManager.AddOrUpdateGlobalSettings(metaDataSettings);
                        }
                    }
                }
                else
                {
                    // Only a missing parameter produces the error result.
                    if (a_param == null)
                    {
                        return new ATVisualActionResultError(new ATVisualParamObjectError($"Programmierfehler: Für die Aktion {nameof(ActionCallCenterGlobalSettings)} ist nur Parameter vom Type {nameof(CFGCallCenterGlobalSettings)} zulässig!"));
                    }
                }
            }
            catch (ATSecurityException ex)
            {
                // Security exceptions report the text from GetExceptionMessage instead of the
                // plain exception message.
                return new ATVisualActionResultError(new ATVisualParamObjectError(ex.GetExceptionMessage()));
            }
            catch (Exception ex)
            {
                // Any other failure is returned as an error result with its message, so it does
                // not propagate to the caller.
                return new ATVisualActionResultError(new ATVisualParamObjectError(ex.Message));
            }

            return new ATVisualActionResultOk();
        }

        /// <summary>
        /// Liefert die verfügbaren Informationen zu dieser Aktion
        /// in Abhängigkeit vom Objekt und dem 
        /// Betriebszustand (z.B. Aktion visible / invisible) der Aktion.
        /// </summary>
        /// <param name="a_objectID">Zielobjekt der Aktion (canid)</param>
        /// <param name="a_objectType">Typ des Zielobjekts</param>
        /// <param name="a_objectInfo">Weitere Informationen der aufrufenden Ebene</param>
        /// <returns>Informationen zu der Aktion über eine Aufrufhierarchie hin weg basierend
        /// auf den bisher verfügbaren Informationsobjektn.
        /// Die Informationen werden mit den bisher gelieferten Informationen zusammengefasst und
        /// per Information-Objekt an die im Visualisierungsbaum weiter oben liegenden Ebenen 
        /// zurückgegeben.</returns>
        public override ATVisualActionInfo GetActionInfo(string a_objectID, string a_objectType, object a_objectInfo)
        {
            ATVisualActionInfo actionInfo = new ATVisualActionInfo(this.ActionID, DisplayName);
            // The container content is rendered in the HTML display style.
            actionInfo.AddProperty("DisplayStyle", ATVisualServices.EnDisplayStyle.HTML);

            // Den Container-Knoten nur anzeigen, wenn der Nutzer die notwendigen Rechte hat
            if (!Administrator.HasRoleSuperadmin && !Administrator.HasRoleTeamDeskEditor)
            {
                // The node is hidden only when the user has neither the superadmin role nor the
                // TeamDesk editor role.
                actionInfo.AddProperty("Hidden", true);
            }

            return actionInfo;
        }

        /// <summary>
        /// Builds the object that Execute later receives, from stored settings or from fallback
        /// defaults.
        /// </summary>
        public override IATVisualParamObject GetParameter(string a_containerID, string a_objectID)
        {
            CFGCallCenterGlobalSettings configAgentMetaData = new CFGCallCenterGlobalSettings();
            try
            {
                // Only a missing module is caught below, so any other exception from this call
                // propagates out of GetParameter.
                List<Atlas.TeamDesk.CCConfigurationGlobalSetting> settings = CallCenter.CCConfigurationManager.GetTeamDeskGlobalSettings();

                foreach (var setting in settings)
                {
                    configAgentMetaData.GlobalTeamDeskSettings.Add(new CFGCallCenterGlobalSetting() { SettingID = setting.ID, SettingName = setting.SettingName, SettingValue = setting.SettingValue });
                }
            }
            // Fallback falls Meta-Module fehlt
            catch (CALBEREL.Atlas.ATModuleNotFoundException ex)
            {
                // A new object replaces the one being filled, so settings added before the
                // exception are dropped and only the four defaults remain.
                configAgentMetaData = new CFGCallCenterGlobalSettings(new List<CFGCallCenterGlobalSetting>());
                // Each default gets a fixed ID; the values are 15 for the call timeout, 10 for
                // reject and busy delay, and 3 for the no-answer delay.
                configAgentMetaData.GlobalTeamDeskSettings.Add(new CFGCallCenterGlobalSetting() { SettingID = Guid.Parse("00000000-0000-0000-0000-000000000001"), SettingName = ParamAgentCallTimeout, SettingValue = 15 });
                configAgentMetaData.GlobalTeamDeskSettings.Add(new CFGCallCenterGlobalSetting() { SettingID = Guid.Parse("00000000-0000-0000-0000-000000000002"), SettingName = ParamAgentRejectDelayTime, SettingValue = 10 });
                configAgentMetaData.GlobalTeamDeskSettings.Add(new CFGCallCenterGlobalSetting() { SettingID = Guid.Parse("00000000-0000-0000-0000-000000000003"), SettingName = ParamAgentBusyDelayTime, SettingValue = 10});
                configAgentMetaData.GlobalTeamDeskSettings.Add(new CFGCallCenterGlobalSetting() { SettingID = Guid.Parse("00000000-0000-0000-0000-000000000004"), SettingName = ParamAgentNoAnswerDelayTime, SettingValue = 3 });
            }

            // The listener is attached only after all loaded or default settings have been added.
            configAgentMetaData.AddChangeListener();
            return configAgentMetaData;
        }
    }
}
