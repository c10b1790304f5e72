/*
 * Prepares a PBX log for download as a hidden, client-only action. Execute acts only on a
 * CFGPBXLogsDownloadLogfiles parameter. ATTAdmin writes the requested log to a file, and when that
 * file exists the parameter gets its path and a one-time download link. The same parameter object
 * is then returned with the Ok result, and any other parameter type yields Ok with nothing
 * changed.
 */
using System;
using System.IO;
using CALBEREL.Atlas.Config;
using CALBEREL.Atlas.Config.Base;
using CALBEREL.Atlas.Connection.DataTransfer;
using CALBEREL.Atlas.Security;
using CALBEREL.Atlas.Telephony.Config;
using CALBEREL.Atlas.Visualization;

namespace CALBEREL.Atlas.Visualization.Config.Telephony
{
  [ATVisualActionType(ActionType = ATVisualActionTypes.ClientOnly,
       ActionAuthorizationLevel = ATVisualActionAuthorizationLevels.client)]
  [ATVisualActionLogging(LoggingEnabled = false)]
  internal class ActionPBXLogsDownloadLogfiles : ATVisualAction
  {
    internal ActionPBXLogsDownloadLogfiles() { }

    public override string ActionID
    {
      get { return "PBX.ActionIdLogsDownloadLogfiles"; }
    }

    public override string DisplayName
    {
      get { return string.Empty; }
    }

    public override IATVisualActionResult Execute(string a_containerID, string a_objectID,
                                                  IATVisualParamObject a_param)
    {
      try
      {
        if (a_param is CFGPBXLogsDownloadLogfiles param)
        {
          // The ATTAdmin is disposed at the end of the using block, after the file path has been
          // read.
          using (var admin = new ATTAdmin(ATObjectFactory.Instance.ServerObjects))
          {
            string path = admin.DownloadPBXLog(param.GuidPBX, param.CreationDate, param.WholeDay, param.AddConfig, param.AddDialparams);
              
            if (File.Exists(path))
            {
              param.DataPath = path;
                        
              var managerReference = ATObjectFactory.Instance.Resolve<IDataTransferManager>(true);
              var manager = managerReference.Interface;
                        
              // If no IDataTransferManager resolves, DataPath is set but DataUri keeps the value
              // it arrived with.
              if (manager != null)
              {
                // The ticket is bound to the current user's guid and expires five minutes after
                // the moment it is created, measured in UTC.
                param.DataUri = manager.CreateOneTimeDownloadTicket(new DownloadTicketDataByFilename()
                {
                  ExpirationDateInUtc =  DateTime.UtcNow.AddMinutes(5),
                  FullFilename = path,
                  UserToAccess = ATAuthenticationServices.ClientIdentity.UserGuid.Guid
                });
              }
            }
            else
            {
              // Both are cleared so that no earlier path or link stays on the returned parameter.
              param.DataPath = null;
              param.DataUri = null;
            }
          }
        }
      }
      catch (ATSecurityException secEx)
      {
        return new ATVisualActionResultError(new ATVisualParamObjectError(secEx.GetExceptionMessage()));
      }      
      catch (Exception ex)
      {
        return new ATVisualActionResultError(new ATVisualParamObjectError(ex.Message));
      }

      return new ATVisualActionResultOk(a_param);
    }

    public override ATVisualActionInfo GetActionInfo(string a_objectID, string a_objectType, object a_objectInfo)
    {
      var info = new ATVisualActionInfo(ActionID, DisplayName);
      info.AddProperty("Hidden", true);
      return info;
    }

    public override IATVisualParamObject GetParameter(string a_containerID, string a_objectID)
    {
      return null;
    }
  }
}
