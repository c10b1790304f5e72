using System;

using CALBEREL.Atlas;
using CALBEREL.Atlas.Visualization;
using CALBEREL.Atlas.Config;
using CALBEREL.Atlas.Config.Base;
using CALBEREL.Atlas.Telephony.Config;


namespace CALBEREL.Atlas.Visualization.Config.Telephony
{
	/// <summary>
	/// Action Manager for PBX container
	/// </summary>
	/// <threadsafety instance="true"/>
	internal class ActionManagerPBXContainerFreeSwitchGateway : ATVisualActionManager
	{
		#region Class Instance

		/// <summary>
		/// Static readonly singleton, created on first use of the type; the admin flag is fixed at
		/// that point.
		/// </summary>
		private static readonly					ActionManagerPBXContainerFreeSwitchGateway	instance =
			new ActionManagerPBXContainerFreeSwitchGateway();

		#endregion

		#region Constructors

		/// <summary>
		/// Creates an ActionManager without specification of a client and server visual action type
		/// </summary>
		private ActionManagerPBXContainerFreeSwitchGateway()
			: base(Administrator.IsAdmin)
		{
			// The action list is filled before the instance becomes reachable through Instance.
			CollectClientActions(); 
		}

		#endregion

		#region Properties

		/// <summary>
		/// Gets the ActionManager instance
		/// </summary>
		public static ActionManagerPBXContainerFreeSwitchGateway Instance
		{
			get
			{
				return(instance); 
			}
		}

		/// <summary>
		/// Gets the name of this ActionManager.
		/// </summary>
		public static string ObjectName
		{
			get
			{
				// This name differs from the class name; lookups must use this exact string, not
				// the class name.
				return("ActionManager.TelConfig.PBXContainerFreeSwitch");
			}
		}
		
		/// <summary>
		/// Gets the ID of the Module using this action manager
		/// </summary>
		public override string ModuleId
		{
			get
			{
				return("ConfigModule");
			}
		}

		/// <summary>
		/// Gets the Name of this Action Manager. Implements IATVisualActionManager's Name.
		/// </summary>
		public override string Name
		{
			get
			{
				return(ObjectName);
			}
		}

		#endregion

		#region Methods

		protected void CollectClientActions()
		{
			// Clearing first keeps repeated calls from adding the same action twice.
			RemoveAllActions();

			// This container offers only creation of a new PBX of the FreeSwitch system type.
			AddNewAction(new ActionPBXNew(ATTPBXSystem.FreeSwitch));
		}
		
		#endregion
	}
}
