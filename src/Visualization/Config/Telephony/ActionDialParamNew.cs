/*
 * Creates a new dial parameter record in two steps. GetParameter asks the dial parameter manager
 * for a fresh object and converts it into the edit parameter object, with an empty GUID and CTI
 * parameters built from null inputs. Execute takes the edited object back, copies its fields onto
 * another fresh object from GetNew, rebuilds the extended settings from the edited data table, and
 * creates the record. Failures become error results, and only non-security ones are logged.
 */
using System;
using System.Data;
using CALBEREL.Atlas;
using CALBEREL.Atlas.Visualization;
using CALBEREL.Atlas.Visualization.Config;
using CALBEREL.Atlas.Config.Base;
using CALBEREL.Atlas.Telephony;
using CALBEREL.Atlas.Telephony.Config;
using CALBEREL.Atlas.Telephony.Client;
using CALBEREL.Atlas.ExtensionMethods.Data;
using CALBEREL.Atlas.Security;

namespace CALBEREL.Atlas.Visualization.Config.Telephony
{
	[ATVisualActionTypeAttribute(ActionType=ATVisualActionTypes.New, ActionAuthorizationLevel=ATVisualActionAuthorizationLevels.Regular, IsContainerAction=true)]
	internal class ActionDialParamNew : ATVisualAction
	{
		internal ActionDialParamNew() {}

		public override IATVisualParamObject GetParameter(string a_containerID, string a_objectID)
		{
			IATTConfigManager telephonyConfigManager = ConfigVisTelephonyServices.GetTelephonyConfigManager();
			IATTDialParamManager dialParam = telephonyConfigManager.DialParamManager;

			ATTDialParamObjectSerial paramSerial = (ATTDialParamObjectSerial)dialParam.GetNew();
			// An empty GUID is passed because no record exists yet; the other values are whatever
			// GetNew supplied.
			return ParamObjectFactory.CreateDialParam(ATGuid.EmptyGuid(),
                paramSerial.Name,
				paramSerial.ModifyTimeStamp,
				paramSerial.CountryCode,
				paramSerial.AreaCode,
				paramSerial.HomeNumber,
				paramSerial.InternalCnoLength,
				paramSerial.TrkAccessCode,
				paramSerial.TrkAccessCodePrivate,
				paramSerial.StripTrkAccessCodeInc,
				paramSerial.StripTrkAccessCodeOut,
				ParamObjectFactory.GetCTIParameters(null, null)
				);
		}

		public override ATVisualActionInfo GetActionInfo( string a_objectID, string a_objectType, object a_objectInfo)
		{
			ATVisualActionInfo aInfo = new ATVisualActionInfo(ActionID, DisplayName);
			aInfo.AddProperty((string)ATVisualActionInfoExtensions.PropIDs.DisplayStyle, ATVisualServices.EnDisplayStyle.Button);

			return aInfo;
		}

		public override IATVisualActionResult Execute(string a_containerID, string a_objectID , IATVisualParamObject	a_param)
		{
			try
			{
				// This is a direct cast, so a parameter of another type throws
				// InvalidCastException, and a null parameter fails on the first field access; both
				// land in the general catch and come back as an error result.
				CFGDialParam dialParam= (CFGDialParam)a_param;
				IATTConfigManager telephonyConfigManager = ConfigVisTelephonyServices.GetTelephonyConfigManager();
				IATTDialParamManager dialParamManager = telephonyConfigManager.DialParamManager;

				// Because this starts from GetNew, any field not copied below keeps whatever value
				// GetNew supplied.
				ATTDialParamObjectSerial paramSerial = (ATTDialParamObjectSerial)dialParamManager.GetNew();
				paramSerial.Name = dialParam.Name;
                paramSerial.ModifyTimeStamp = dialParam.ModifyTimeStamp;
				// Field names differ between the two sides, e.g. CountryPreDialNumber feeds
				// CountryCode and MainNumber feeds HomeNumber; keep this mapping in step with the
				// fields passed to CreateDialParam in GetParameter.
				paramSerial.CountryCode	= dialParam.CountryPreDialNumber;
				paramSerial.AreaCode	= dialParam.CityPreDialNumber;
				paramSerial.HomeNumber	= dialParam.MainNumber;
				paramSerial.InternalCnoLength = dialParam.LenInternalNumber;
				paramSerial.TrkAccessCode	= dialParam.OfficePreDialNumber;
				paramSerial.TrkAccessCodePrivate	= dialParam.OfficePreDialNumberPrivate;
				paramSerial.StripTrkAccessCodeInc =  dialParam.IncomingEleminateOfficePreDialNumber;
				paramSerial.StripTrkAccessCodeOut = dialParam.OutcomingEleminateOfficePreDialNumber;

				//Extended Setings:
				ATStringDictionary varConfig = paramSerial.VarConfig;
				// Clearing first makes the stored extended settings exactly the rows read below,
				// and with no such rows VarConfig ends up empty.
				varConfig.Clear();
				// Only the first table of the extended settings is read, and only the rows
				// returned by Undeleted are copied, each as a name and value pair converted with
				// ToString.
				DataRow[] T = dialParam.ExtendedSettings.Tables[0].Undeleted();
				foreach (DataRow row in T)
				{
					varConfig.Add(row[ATExtendedSettings.Cols.Name].ToString(), row[ATExtendedSettings.Cols.Value].ToString());
				}

				//Save new
				dialParamManager.Create(ref paramSerial); 
			}
			catch (ATSecurityException ex)
			{
				return new ATVisualActionResultError(new ATVisualParamObjectError(ex.GetExceptionMessage()));
			}
			catch(Exception ex)
			{
				CALBEREL.Atlas.Config.LogConfig.Generic.LOG_ERROR("ActionDialParamNew.Execute", ex);
				return new ATVisualActionResultError(new ATVisualParamObjectError(ex.Message));
			}
			return new ATVisualActionResultOk();
		}

        #region Properties Members

		public override string ActionID
		{
			get{return "DialParam.ActionIdNew";}
		}

		public override string DisplayName
		{
			get{return CALBEREL.Atlas.Config.Base.ResX.Ids_ActionDialParamNew;}
		}

		#endregion
	}
}
