/*
 * Renames a stored call center sound by replacing only its description. Execute fetches the sound
 * by the SoundID in the CFGCallCenterMusic parameter, overwrites Description and saves the same
 * object back. File name, content and usage stay as loaded. Unlike the other sound actions shown,
 * it keeps action logging enabled; it is always marked Hidden.
 */
using CALBEREL.Atlas.TeamDesk;
using CALBEREL.Atlas.Visualization;
using System;

namespace CALBEREL.Atlas.Visualization.Config.Telephony
{
    [ATVisualActionType(ActionType = ATVisualActionTypes.ObjectSerialProperties, ActionAuthorizationLevel = ATVisualActionAuthorizationLevels.Public)]
    [ATVisualActionLogging(LoggingEnabled = true)]
    internal class ActionCallCenterMusicRename : ATVisualAction
    {
        internal ActionCallCenterMusicRename() { }

        public override string ActionID
        {
            get { return "CallCenter.Music.ActionIdRename"; }
        }

        public override string DisplayName
        {
            get { return string.Empty; }
        }

        public override IATVisualActionResult Execute(string a_containerID, string a_objectID, IATVisualParamObject a_param)
        {
            CFGCallCenterMusic cfgCCMusic = a_param as CFGCallCenterMusic;
            try
            {
                if (cfgCCMusic != null)
                {
                    ICCConfigurationManager configurationManager = CALBEREL.Atlas.Config.Base.CallCenter.CCConfigurationManager;
                    if (configurationManager != null)
                    {
                        CCConfigurationSound cfgSound = configurationManager.GetSound(cfgCCMusic.SoundID);
                        // An unknown sound, or a missing parameter or manager, changes nothing,
                        // yet Execute still returns Ok.
                        if (cfgSound != null)
                        {
                            // The description is copied as is, including null or empty values.
                            cfgSound.Description = cfgCCMusic.Description;
                            configurationManager.AddOrUpdateSound(cfgSound);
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
            // The Ok result carries no parameter object, unlike the Get and New actions.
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
