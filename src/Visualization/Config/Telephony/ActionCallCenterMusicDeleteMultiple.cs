/*
 * Deletes a batch of call center sounds in one request and writes one audit log entry per deleted
 * sound. For each selected GUID it reads the sound first and then removes it. It then logs a
 * readable name built from the description and file name it read before removal. The class
 * attribute switches off automatic action logging in favour of these entries, and GetActionInfo
 * always marks the action Hidden.
 */
using CALBEREL.Atlas.Config.Base;
using CALBEREL.Atlas.Security;
using CALBEREL.Atlas.TeamDesk;
using CALBEREL.Atlas.Visualization;
using System;

namespace CALBEREL.Atlas.Visualization.Config.Telephony
{
    [ATVisualActionType(ActionType = ATVisualActionTypes.Delete, ActionAuthorizationLevel = ATVisualActionAuthorizationLevels.Public)]
    [ATVisualActionLogging(LoggingEnabled = false)]
    internal class ActionCallCenterMusicDeleteMultiple : ATVisualAction
    {
        internal ActionCallCenterMusicDeleteMultiple() { }

        public override string ActionID
        {
            get { return "CallCenter.Music.Container.ActionIdDeleteMultiple"; }
        }

        public override string DisplayName
        {
            get { return string.Empty; }
        }

        public override IATVisualActionResult Execute(string a_containerID, string a_objectID, IATVisualParamObject a_param)
        {
            // Any parameter other than a multi-select, including null, makes Execute return Ok
            // without deleting anything.
            ATVisualParamObjectMultiSelect multiSelectPO = a_param as ATVisualParamObjectMultiSelect;
            try
            {
                if (multiSelectPO != null)
                {
                    ICCConfigurationManager configurationManager = CALBEREL.Atlas.Config.Base.CallCenter.CCConfigurationManager;
                    if (configurationManager != null)
                    {
                        // The executing user's name and superadmin role are read once before the
                        // loop and reused for every log entry.
                        string executerName = CALBEREL.Atlas.Security.ATAuthenticationServices.ClientIdentity.Fullname;
                        bool hasRoleSuperadmin = Administrator.HasRoleSuperadmin;

                        foreach (string guid in multiSelectPO.ObjectGuids)
                        {
                            // A GUID string that doesn't parse throws here, and the outer catch
                            // ends the loop with earlier sounds already removed.
                            Guid soundGuid = new Guid(guid);

                            //a deletion-Log should show the name which was been rendered, before deletion, not the GUID only
                            CCConfigurationSound sound = null;
                            // Lookup errors are swallowed so that a failed read never blocks the
                            // removal; the sound is then simply not logged.
                            try { sound = configurationManager.GetSound(soundGuid); }
                            catch (Exception) { }
                            
                            // RemoveSound runs whether or not the sound could be read first.
                            configurationManager.RemoveSound(soundGuid);

                            // Example of the logged name: with description Intro and file
                            // intro.wav it shows Intro (intro.wav). With only one of them, that
                            // one alone is shown, and with neither, the GUID string. The next
                            // argument is a path of resource strings joined with " > ".
                            if (sound != null)
                                ATVisualActionLogging.Log(ActionID, executerName, ResX.Ids_ActionCallCenterMusicDeleteMultiple(
                                    string.IsNullOrWhiteSpace(sound.Description) ? (string.IsNullOrWhiteSpace(sound.FileName) ? guid : sound.FileName) : (string.IsNullOrWhiteSpace(sound.FileName) ? sound.Description : sound.Description + " (" + sound.FileName + ")")),
                                        ResX.Ids_ConfigurationDisplayName + " > " + ResX.Ids_DisplayNameCTIContainer + " > " + ResX.Ids_CallCenterDisplayName + " > " + ResX.Ids_ActionCallCenterMusicDeleteMultiple_Container, null, hasRoleSuperadmin);
                        }
                    }
                }
            }
            catch (CALBEREL.Atlas.Security.ATSecurityException ex)
            {
                return new ATVisualActionResultError(new ATVisualParamObjectError(ex.GetExceptionMessage()));
            }
            catch (Exception ex)
            {
                return new ATVisualActionResultError(new ATVisualParamObjectError(ex.Message));
            }
            return new ATVisualActionResultOk();
        }

        public override ATVisualActionInfo GetActionInfo(string a_objectID, string a_objectType, object a_objectInfo)
        {
            ATVisualActionInfo vai = new ATVisualActionInfo(ActionID, DisplayName);
            vai.AddProperty("Hidden", true);
            return vai;
        }
        public override IATVisualParamObject GetParameter(string a_containerID, string a_objectID)
        {
            return null;
        }
    }
}
