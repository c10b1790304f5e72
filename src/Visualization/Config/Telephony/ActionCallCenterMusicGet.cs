/*
 * Returns the details of one stored call center sound for display. Execute looks up the sound by
 * the SoundID in the incoming CFGCallCenterMusic and copies its description and file name into
 * that same object. When a data transfer manager can be resolved, it also puts a one-time download
 * ticket for the audio bytes into ContentDataUri instead of the bytes themselves. The action is
 * always marked Hidden and keeps no log.
 */
using CALBEREL.Atlas.Security;
using CALBEREL.Atlas.TeamDesk;
using CALBEREL.Atlas.Visualization;
using System;

namespace CALBEREL.Atlas.Visualization.Config.Telephony
{
    [ATVisualActionType(ActionType = Visualization.ATVisualActionTypes.ObjectSerialGet, ActionAuthorizationLevel = Visualization.ATVisualActionAuthorizationLevels.Public)]
    [ATVisualActionLogging(LoggingEnabled = false)]
    internal class ActionCallCenterMusicGet : ATVisualAction
    {
        internal ActionCallCenterMusicGet() { }

        public override string ActionID
        {
            get { return "CallCenter.Music.ActionIdGet"; }
        }

        public override string DisplayName
        {
            get { return string.Empty; }
        }

        public override IATVisualActionResult Execute(string a_containerID, string a_objectID, IATVisualParamObject a_param)
        {
            // A missing parameter, a missing manager or a null from GetSound all lead to an Ok
            // result with the parameter returned as received, possibly null.
            CFGCallCenterMusic cfgCCMusic = a_param as CFGCallCenterMusic;
            try
            {
                if (cfgCCMusic != null)
                {
                    ICCConfigurationManager configurationManager = CALBEREL.Atlas.Config.Base.CallCenter.CCConfigurationManager;
                    if (configurationManager != null)
                    {
                        CCConfigurationSound cfgSound = configurationManager.GetSound(cfgCCMusic.SoundID);
                        if (cfgSound != null)
                        {
                            // generates the download URI for content...
                            var dataTransferManager = CALBEREL.Atlas.ATObjectFactory.Instance.Resolve<CALBEREL.Atlas.Connection.DataTransfer.IDataTransferManager>(true).Interface;
                            // Without a data transfer manager, ContentDataUri is left as it was,
                            // but the description and file name below are still copied.
                            if (dataTransferManager != null)
                            {
                                // The ticket wraps the sound's Content bytes, expires five minutes
                                // after creation in UTC, and is issued for the user GUID of the
                                // current client identity.
                                cfgCCMusic.ContentDataUri = dataTransferManager.CreateOneTimeDownloadTicket(new CALBEREL.Atlas.Connection.DataTransfer.DownloadTicketDataByBytes()
                                    {
                                        Data = cfgSound.Content,
                                        ExpirationDateInUtc = DateTime.UtcNow.AddMinutes(5),
                                        UserToAccess = ATAuthenticationServices.ClientIdentity.UserGuid.Guid
                                    });
                            }

                            cfgCCMusic.Description = cfgSound.Description;
                            cfgCCMusic.FileName = cfgSound.FileName;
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
            // Returns null; Execute gets the SoundID through a_param instead.
            return null;
        }
    }
}
