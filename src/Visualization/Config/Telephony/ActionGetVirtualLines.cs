/*
 * Builds the virtual lines for the line number given as the object ID, as a
 * CFGVirtualLineCollectionParam keyed by GUID. GetParameter queries the virtual line manager, adds
 * a default entry when no qualifying line exists, converts every queried line, and derives two
 * flags from the lines with ChildIndex 0. Execute and GetActionInfo only return success and the
 * plain info.
 */
using System;
using System.Linq;
using CALBEREL.Atlas;
using CALBEREL.Atlas.Visualization;
using CALBEREL.Atlas.Visualization.Config;
using CALBEREL.Atlas.Config.Base;
using CALBEREL.Atlas.Telephony;
using CALBEREL.Atlas.Telephony.Config;
using CALBEREL.Atlas.Security;

namespace CALBEREL.Atlas.Visualization.Config.Telephony
{
	[ATVisualActionTypeAttribute(ActionType=ATVisualActionTypes.VarConfigQuery, ActionAuthorizationLevel=ATVisualActionAuthorizationLevels.Regular)]
	internal class ActionGetVirtualLines : ATVisualAction
	{
		internal ActionGetVirtualLines() {}

		public override IATVisualParamObject GetParameter(string a_containerID, string a_objectID)
		{
			IATTConfigManager telephonyConfigManager = null;
			try
			{
				telephonyConfigManager=ConfigVisTelephonyServices.GetTelephonyConfigManager();
			}
			catch
			{
				// Any failure getting the configuration manager is rethrown as
				// ATModuleNotFoundException, so the original exception is not passed on.
				throw new ATModuleNotFoundException();
			}

			IATTVirtualLineManager vlineManager = telephonyConfigManager.VirtualLineManager;
			System.Collections.ArrayList vlineObjs = vlineManager.Query(ATTVirtualLineQueryParam.QueryByLineNo, a_objectID);

			System.Collections.Specialized.ListDictionary lstResult = new System.Collections.Specialized.ListDictionary();

			bool isHvdEnabled = false;
			bool isVirtualLine = false;

			// By operator precedence the filter reads: (type is not UserPhone, or
			// BasetypeIsVirtual with ChildIndex 0) and not Appliance; if no queried line passes,
			// the default entry is added, e.g. for a list holding only appliance lines.
			if ((from v in vlineObjs.Cast<ATTVirtualLineObjectSerial>()
			     where ((v.VirtualLineType != enumVirtualLineType.UserPhone || v.HasFlags(ATTVirtualLineFlags.BasetypeIsVirtual) && v.ChildIndex.Equals(0)) && !v.HasFlags(ATTVirtualLineFlags.Appliance))
			     select v).Count().Equals(0))
			{
				//No Extension-Object available (e.g. phone is disconnected) add default-entry
				CFGVirtualLineParm vLine = ParamObjectFactory.CreateVirtualLineParm(null);
				vLine.DisplayInTeamAssistent = true;
				lstResult.Add(vLine.Guid, vLine);
			}

            foreach (ATTVirtualLineObjectSerial vLine in vlineObjs)
			{
                // Over the whole loop, SyncUserNumber ends true only when some ChildIndex-0 line
                // has AppSpecific1 and no ChildIndex-0 line is a UserLine, since a UserLine resets
                // the flag and blocks later lines from setting it.
                if (vLine.ChildIndex == 0 && vLine.HasFlags(ATTVirtualLineFlags.AppSpecific1) && !isVirtualLine)
				{
				    isHvdEnabled = true;
				}

				if (vLine.ChildIndex == 0 && vLine.VirtualLineType == enumVirtualLineType.UserLine)
				{
					isHvdEnabled = false;
					isVirtualLine = true; //Attention maybe not working for additional virtual user lines
				}

				CFGVirtualLineParm retParam;
				retParam = ParamObjectFactory.CreateVirtualLineParm(vLine);
				// ListDictionary.Add throws on a key already present, and GetParameter has no
				// catch here, so that exception reaches the caller.
				lstResult.Add(retParam.Guid,retParam);
			}

			var defaultLine=vlineObjs.Cast<ATTVirtualLineObjectSerial>().FirstOrDefault(v=>v.VirtualLineType==enumVirtualLineType.UserPhone && v.HasFlags(ATTVirtualLineFlags.BasetypeIsVirtual) && v.ChildIndex.Equals(0));
			// The second argument tells whether a UserPhone line with BasetypeIsVirtual at
			// ChildIndex 0 is among the queried lines.
			CFGVirtualLineCollectionParam result=new CFGVirtualLineCollectionParam(lstResult,defaultLine!=null);
			result.SyncUserNumber = isHvdEnabled;
			result.DynamicPrimaryLine = isVirtualLine;
			return result;
		}

		public override ATVisualActionInfo GetActionInfo( string a_objectID, string a_objectType, object a_objectInfo)
		{
			return new ATVisualActionInfo(ActionID, DisplayName);
		}

		public override IATVisualActionResult Execute(string a_containerID, string a_objectID , IATVisualParamObject	a_param)
		{
			return new ATVisualActionResultOk();
		}

		public override string ActionID
		{
			get {return "VirtualLine.ActionGetVirtualLines";}
		}

		public override string DisplayName
		{
			get {return CALBEREL.Atlas.Config.Base.ResX.Ids_ActionGetVirtualLines;}
		}
	}
}
