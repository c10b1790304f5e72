using System;
using System.Reflection;
using System.Linq;

using CALBEREL.Atlas.Config;
using CALBEREL.Atlas.Config.Base;
using CALBEREL.Atlas.Config.Telephony.Visualisation;
using CALBEREL.Atlas.Security;
using CALBEREL.Atlas.Telephony.Config;
using CALBEREL.Atlas.Visualization;

namespace CALBEREL.Atlas.Visualization.Config.Telephony
{
	/// <summary>
	/// This class defines a visualisation action for a PBX object. The action creates a new guid but 
	/// does not get a new guid from an object serial of an object. The object serial is initialized with
	/// the default implementation of the logic application.
	/// </summary>
	[ATVisualActionType(ActionType = ATVisualActionTypes.NewAction,
		ActionAuthorizationLevel = ATVisualActionAuthorizationLevels.None,
		IsContainerAction = true)]
	internal class ActionPBXNew : ActionPBXSerialization
	{
		private ATTPBXSystem attPBXSystem;

		#region Construction
		/// <summary>
		/// Constructor.
		/// </summary>
		internal ActionPBXNew(ATTPBXSystem attPBXSystem)
		{
			this.attPBXSystem = attPBXSystem;
		}
		#endregion

		#region override members
		/// <summary>
		/// Id of the action.
		/// </summary>
		public override string ActionID
		{
			get { return "PBX.ActionIdNew"; }
		}

		/// <summary>
		/// Display name of the action.
		/// </summary>
		public override string DisplayName
		{
			get
			{
				// The caption is looked up by reflection as Ids_ActionPBXNew_ followed by the
				// system enum name, ignoring case; the generic caption is used when no such
				// resource exists.
				PropertyInfo dynPropInfo = typeof(ResX).GetProperty("Ids_ActionPBXNew_" + Enum.GetName(typeof(ATTPBXSystem), attPBXSystem), BindingFlags.Public | BindingFlags.Static | BindingFlags.GetProperty | BindingFlags.IgnoreCase);
				if (dynPropInfo != null)
				{
					return (string)dynPropInfo.GetValue(null, null);
				}
				return ResX.Ids_ActionPBXNew;
			}
		}


		/// <summary>
		/// This method should be overriden in an inherited class
		/// and contains the implemetation of the action on the client side.
		/// </summary>
		/// <param name="a_containerID">Guid of the parent object.</param>
		/// <param name="a_objectID">Guid of the object to add.</param>
		/// <param name="a_param">ATVisualParamObject that contains additional parameter for the action method.</param>
		/// <returns>IATVisualActionResult object.</returns>
		public override IATVisualActionResult Execute(string a_containerID, string a_objectID, IATVisualParamObject a_param)
		{
			try
			{
				// A direct cast throws InvalidCastException for a wrong type, which the general
				// catch reports; the null check only covers a null parameter.
				CFGPBXParam param = (CFGPBXParam)a_param;
				if (param == null)
				{
					return new ATVisualActionResultError(new ATVisualParamObjectError(ResX.Ids_ErrActionWrongObjectType));
				}
				// Any is the placeholder set in GetParameter, so a type must be chosen before the
				// object is built.
				if(param.PbxType.Equals((int)ATTPBXType.Any))
				{
					return new ATVisualActionResultError(new ATVisualParamObjectError(ResX.Ids_NoPBXTypeChoosedError));
				}
				ATTPBXObjectSerial pbxObjectSer = GenerateATTPBXObjectSerial(param);
				UpdateRetryCountCreate(pbxObjectSer, param);
				// A connection test builds and validates the object but never stores it.
				if (!param.IsConnectionTest)
				{
					IATTPBXManager pbxManager = ConfigVisTelephonyServices.GetTelephonyConfigManager().PBXManager;
					pbxManager.Create(ref pbxObjectSer);
				}
				return new ATVisualActionResultOk(a_param);
			}
			catch (ATSecurityException ex)
			{
				return new ATVisualActionResultError(new ATVisualParamObjectError(ex.GetExceptionMessage()));
			}
			catch (ATTConfigException ex)
			{
				LogConfig.Generic.LOG_ERROR("ActionPBXNew.Execute.ConfigException", ex);
				CFGPBXParam param = (CFGPBXParam)a_param;

				// Configuration errors carry the placeholders <Host> and <SIP URI>, which are
				// replaced with the field names the user sees; for Innovaphone the host field is
				// labelled as a domain.
				string host = param.PbxType == (int)ATTPBXType.Innovaphone ? ResX.Ids_PBXInnovaphoneDomain : ResX.Ids_PBXHostIP;

				return new ATVisualActionResultError(new ATVisualParamObjectError(ex.Message.Replace("<Host>", host).Replace("<SIP URI>", ResX.Ids_PBXSIPURI)));
			}
			catch (Exception ex)
			{
				LogConfig.Generic.LOG_ERROR("ActionPBXNew.Execute", ex);
				return new ATVisualActionResultError(new ATVisualParamObjectError(ex.Message));
			}
		}

		/// <summary>
		/// Returns additional information about the action.
		/// </summary>
		/// <param name="a_objectID">Guid of the object for which the action runs.</param>
		/// <param name="a_objectType">Type of the object for which the action runs</param>
		/// <returns>ATVisualActionInfo object.</returns>
		public override ATVisualActionInfo GetActionInfo(string a_objectID, string a_objectType, object a_objectInfo)
		{
			ATVisualActionInfo actionInfo = new ATVisualActionInfo(ActionID, DisplayName);
			actionInfo.AddProperty("DisplayStyle", ATVisualServices.EnDisplayStyle.Button);

			return actionInfo;
		}

		private string GetIPAddress(string a_ipPort)
		{
			return a_ipPort.Split(':')[0];
		}

		/// <summary>
		/// Returns a prepared parameter object to the client.
		/// All action logic information are available in this object.
		/// Attention: Objects need to be serializable !
		/// </summary>
		/// <param name="a_containerID">Guid of the parent object.</param>
		/// <param name="a_objectID">Guid of the object to add.</param>
		/// <returns>ATVisualParamObject object.</returns>
		public override IATVisualParamObject GetParameter(string a_containerID, string a_objectID)
		{
			IATTConfigManager configManager = ConfigVisTelephonyServices.GetTelephonyConfigManager();
			IATTPBXManager pbxManager = configManager.PBXManager;
			ATTPBXObjectSerial pbxObjectSer = pbxManager.GetNew();
			pbxObjectSer.PBXType = ATTPBXType.Any;
			// These fixed object IDs select a preset connection type; any other ID leaves the type
			// as Any, so the user has to pick one.
			if (a_objectID.Equals("00000000-0000-0000-0000-000000000712"))
			{
				pbxObjectSer.PBXType = ATTPBXType.Mobile;
			}
			else if (a_objectID.Equals("00000000-0000-0000-0000-000000000715"))
			{
				pbxObjectSer.PBXType = ATTPBXType.FreeSwitchGateway;
				pbxObjectSer.VarConfig["XccGatewayInPrefix"] = string.Empty;
				// This pattern captures the number, with an optional plus sign, from a tel or sip
				// URI in the diversion header.
				pbxObjectSer.VarConfig["XccDiversionPattern"] = @"^[^<]*<(?:tel|sip):([+]?\d+)\D+.*$";
			}
			CFGPBXParam param = ParamObjectFactory.CreatePBXParam(pbxObjectSer);
			if(param.PbxType == (int)ATTPBXType.FreeSwitchGateway)
			{
				param.SatelliteGuid = GetSatelliteGuidFromXcc();
			}
			return param;
		}

		private int GetPort(string a_ipPort)
		{
			string[] parts = a_ipPort.Split(':');
			if (parts.Length > 1)
			{
				int port = 0;
				// For example, "host:5060" gives 5060; a missing or non-numeric port gives 0.
				if (int.TryParse(parts[1], out port))
				{
					return port;
				}
			}
			return 0;
		}
		#endregion
	}
}
