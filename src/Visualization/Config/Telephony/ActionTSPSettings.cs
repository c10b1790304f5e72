/*
 * Shows and edits the account stored under ATServices.UserXSTSPSystemAccessGuid: its account name,
 * password and deactivated state. GetParameter loads the user and puts a fixed mask of asterisks
 * into both password fields when a password is set, and Execute treats that mask as "password
 * unchanged". Execute checks the input, then saves a new name, resets the password and sets or
 * clears the interlock, each only if the value differs. Any exception becomes an error result.
 */
using System;
using System.Text;
using System.Security.Cryptography;
using System.Linq;
using CALBEREL.Atlas.User;
using CALBEREL.Atlas.Visualization;
using CALBEREL.Atlas.Config.Base;
using CALBEREL.Atlas.Config;
using CALBEREL.Atlas.Security;


namespace CALBEREL.Atlas.Visualization.Config.Telephony
{
	/// <summary>
	/// UC_006 - Visualize telephony settings
	/// </summary>
	[ATVisualActionTypeAttribute(ActionType = ATVisualActionTypes.Collabel, ActionAuthorizationLevel = ATVisualActionAuthorizationLevels.ConfigView, IsContainerAction = true )]
	internal class ActionTSPSettings : ATVisualAction
	{
		internal ActionTSPSettings()
		{
		}

		public override string ActionID
		{
			get { return "TSP.Settings.ActionTSPSettings"; }
		}

		public override string DisplayName
		{
			get { return String.Empty; }
		}

		public override IATVisualActionResult Execute( string a_containerID, string a_objectID, IATVisualParamObject a_param )
		{
			// A parameter of another type leaves p null, and the first member access inside the
			// try then ends in the general catch.
			CFGTSPSettings p = a_param as CFGTSPSettings;

			try
			{
				IATUserManager userManager = CALBEREL.Atlas.Config.Base.User.UserManager;

				// Check parameters
				if ( !p.Password.Equals( "***************" ) && !p.Password.Equals( p.PasswordConfirm ) )
				{
					throw new Exception( ResX.Ids_ErrWrongPwdConfirm );
				}

				string username = null;

				if ( !p.Password.Equals( "***************" ) && !userManager.IsComplexityEnough( p.Password, ATUserPasswordComplexity.Normal, out username ) )
				{
					// The out value filled by IsComplexityEnough is thrown as the message text.
					throw new Exception( username );
				}

				ATUserSerial user = userManager.UserGet( ATServices.UserXSTSPSystemAccessGuid, ATUserIncludeFlag.Extended, false );

				// 2) Change Username
				if ( !p.Username.Equals( user.AccountName, StringComparison.InvariantCultureIgnoreCase ) )
				{
					user.AccountName = p.Username;
					userManager.UserSave( user, ATUserSaveFlag.UpdateAssignments );
				}

				// 3) Change Password
				if ( !p.Password.Equals( "***************" ) && !userManager.UserGetPasswordHash( ATServices.UserXSTSPSystemAccessGuid, 0 ).SequenceEqual(
					MD5.Create().ComputeHash( Encoding.Unicode.GetBytes( p.Password ) ) ) )
				{
					userManager.UserResetPassword( ATServices.UserXSTSPSystemAccessGuid, p.Password );
				}

				// 4) Activate/Deactivate User
				if ( !p.Deactivated.Equals( user.Interlock ) )
				{
					// Deactivated maps to the user's Interlock flag, and setting it passes an
					// empty second argument.
					if ( p.Deactivated )
					{
						userManager.UserSetInterlock( ATServices.UserXSTSPSystemAccessGuid, "" );
					}
					else
					{
						userManager.UserResetInterlock( ATServices.UserXSTSPSystemAccessGuid );
					}
				}
			}
			catch ( ATSecurityException ex )
			{
				return new ATVisualActionResultError( new ATVisualParamObjectError( ex.GetExceptionMessage() ) );
			}
			catch ( Exception ex )
			{
				return new ATVisualActionResultError( new ATVisualParamObjectError( ex.Message ) );
			}

			return new ATVisualActionResultOk();
		}



		public override ATVisualActionInfo GetActionInfo( string a_objectID, string a_objectType, object a_objectInfo )
		{
			return new ATVisualActionInfo( ActionID, DisplayName );
		}

		public override IATVisualParamObject GetParameter( string a_containerID, string a_objectID )
		{
			// GET USERNAME, PASSWORD
			IATUserManager userManager = CALBEREL.Atlas.Config.Base.User.UserManager;
			ATUserSerial user = userManager.UserGet( ATServices.UserXSTSPSystemAccessGuid, ATUserIncludeFlag.Extended, false );

			CFGTSPSettings cfgUser = new CFGTSPSettings( ATUserPasswordComplexity.Normal );

			cfgUser.Username = user.AccountName;
			// The mask is shown only when the stored hash differs from the hash of an empty
			// password; otherwise both fields keep their constructor values.
			if ( !userManager.UserGetPasswordHash( ATServices.UserXSTSPSystemAccessGuid, 0 ).SequenceEqual(
				MD5.Create().ComputeHash( Encoding.Unicode.GetBytes( "" ) ) ) )
			{
				cfgUser.Password = "***************";
				cfgUser.PasswordConfirm = "***************";
			}
			cfgUser.Deactivated = user.Interlock;


			cfgUser.SetParameterInfo( new ATVisualParameterInfo( "Deactivated", ResX.Ids_Deactivated, true, String.Empty ) );
			cfgUser.SetParameterInfo( new ATVisualParameterInfo( "Password", ResX.Ids_Password, true, String.Empty ) );
			cfgUser.SetParameterInfo( new ATVisualParameterInfo( "PasswordConfirm", ResX.Ids_PasswordConfirm, true, String.Empty ) );
			cfgUser.SetParameterInfo( new ATVisualParameterInfo( "Username", ResX.Ids_AccountName, true, String.Empty ) );

			// Change listening is enabled only after all four labels are set, in the same order as
			// the log settings action.
			cfgUser.AddChangeListener();
			return cfgUser;
		}
	}
}
