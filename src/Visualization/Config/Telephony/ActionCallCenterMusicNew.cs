/*
 * Stores a newly uploaded call center sound. Execute copies content, description, file name and
 * usage from the CFGCallCenterMusic parameter into a new CCConfigurationSound under a fresh Guid
 * and saves it through the configuration manager. It sends the parameter back with the audio bytes
 * cleared and SoundID set to the new Guid. The action is always marked Hidden.
 */
using CALBEREL.Atlas.TeamDesk;
using CALBEREL.Atlas.Visualization;
using System;

namespace CALBEREL.Atlas.Visualization.Config.Telephony
{
    [ATVisualActionType(ActionType = ATVisualActionTypes.New, ActionAuthorizationLevel = ATVisualActionAuthorizationLevels.Public, IsContainerAction = true)]
    internal class ActionCallCenterMusicNew : ActionCallCenterGroupBase
    {
        internal ActionCallCenterMusicNew() { }

        public override string ActionID
        {
            get { return "CallCenter.Music.Container.ActionIdNew"; }
        }

        public override string DisplayName
        {
            get { return string.Empty; }
        }

        public override IATVisualActionResult Execute(string a_containerID, string a_objectID, IATVisualParamObject a_param)
        {
            // Without a music parameter or a configuration manager, nothing is stored and the
            // result is Ok with the parameter as received.
            CFGCallCenterMusic cfgCCMusic = a_param as CFGCallCenterMusic;
            try
            {
                if (cfgCCMusic != null)
                {
                    ICCConfigurationManager configurationManager = CALBEREL.Atlas.Config.Base.CallCenter.CCConfigurationManager;
                    if (configurationManager != null)
                    {
                        // The Guid is kept in a local so the same value that identifies the stored
                        // sound can be written back to the parameter after saving.
                        var soundGuid = Guid.NewGuid();
                        configurationManager.AddOrUpdateSound(new TeamDesk.CCConfigurationSound(soundGuid)
                        {
                            Content = cfgCCMusic.Content,
                            Description = cfgCCMusic.Description,
                            FileName = cfgCCMusic.FileName,
                            SoundUsage = cfgCCMusic.SoundUsage
                        });

                        // Content is nulled only after the new sound has been built from it and
                        // saved, so the returned object no longer carries the audio bytes.
                        cfgCCMusic.Content = null;
                        //don't remove the GUID, we need it for rendering in details inside the table.
                        //we don't get the full object if we click the "New"-Button, to fill the table. We fill up the detail-Page with a Get-Operation then, which directly applies the GUID
                        cfgCCMusic.SoundID = soundGuid;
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
            return new ATVisualActionResultOk(cfgCCMusic);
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
