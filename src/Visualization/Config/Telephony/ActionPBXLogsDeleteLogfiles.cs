/*
 * Deletes PBX log files through a hidden action with an empty display name. GetParameter hands out
 * an empty CFGPBXLogsDeleteLogfiles for the caller to fill, and Execute passes its PBX GUID and
 * the DeleteActive and DeleteRecent flags to ATTAdmin.DeletePBXLog.
 */
using System;
using CALBEREL.Atlas.Visualization;
using CALBEREL.Atlas.Security;
using CALBEREL.Atlas.Telephony.Config;

namespace CALBEREL.Atlas.Visualization.Config.Telephony
{
	[ATVisualActionTypeAttribute(ActionType=ATVisualActionTypes.Delete, ActionAuthorizationLevel=ATVisualActionAuthorizationLevels.Regular)]	
	internal class ActionPBXLogsDeleteLogfiles : ATVisualAction
	{
		#region ATVisualAction-Members

		internal ActionPBXLogsDeleteLogfiles() {}
		
		public override string ActionID 
		{
			get {return "PBX.ActionIdLogsDeleteLogfiles"; }
		}

		public override string DisplayName
		{
			get {return string.Empty; }
		}

		public override IATVisualActionResult Execute(string a_containerID, string a_objectID , IATVisualParamObject	a_param)
		{
			try
			{
				CFGPBXLogsDeleteLogfiles paramObj = a_param as CFGPBXLogsDeleteLogfiles;
				// A parameter of any other type, or null, skips the delete and still returns
				// success.
				if(paramObj!=null)
				{
					// The using block disposes the ATTAdmin instance even when DeletePBXLog
					// throws, and the exception then reaches the catch clauses below.
					using(ATTAdmin configAccess = new ATTAdmin(ATObjectFactory.Instance.ServerObjects))
					{
						configAccess.DeletePBXLog(paramObj.GuidPBX, paramObj.DeleteActive, paramObj.DeleteRecent);
					}
				}
			}
			catch(ATSecurityException ex)
			{
				return new ATVisualActionResultError(new ATVisualParamObjectError(ex.GetExceptionMessage()));
			}
			catch(Exception ex)
			{
				// Neither catch writes to the error log; both only return the message.
				return new ATVisualActionResultError(new ATVisualParamObjectError(ex.Message));
			}
			return new ATVisualActionResultOk();
		}

		public override ATVisualActionInfo GetActionInfo( string a_objectID, string a_objectType, object a_objectInfo)
		{
			ATVisualActionInfo aInfo = new ATVisualActionInfo(ActionID, DisplayName);
			aInfo.AddProperty((string) ATVisualActionInfoExtensions.PropIDs.Hidden, true);
			return aInfo;
		}

		public override IATVisualParamObject GetParameter(string a_containerID, string a_objectID)
		{
			//create and return param object
			return new CFGPBXLogsDeleteLogfiles();
		}
		#endregion
	}
}
