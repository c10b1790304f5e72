using System;

using CALBEREL.Atlas;
using CALBEREL.Atlas.Visualization;
using CALBEREL.Atlas.Config;
using CALBEREL.Atlas.Config.Base;


namespace CALBEREL.Atlas.Visualization.Config.Telephony
{
	/// <summary>
	/// Action Manager for FMC configuration
	/// </summary>
	/// <threadsafety instance="true"/>
	internal sealed class ActionManagerFMCConfiguration : ATVisualActionManager
	{
		#region Class Instance

		/// <summary>
		/// Singleton whose constructor registers all three hidden FMC actions, so they can be found
		/// by action ID.
		/// </summary>
		private static readonly	ActionManagerFMCConfiguration	instance	= new ActionManagerFMCConfiguration();

		#endregion

		#region Constructors

		/// <summary>
		/// Creates an ActionManager without specification of a client and server visual action type
		/// </summary>
		private ActionManagerFMCConfiguration() : base(Administrator.IsAdmin)
		{
			CollectClientActions(); 
		}

		#endregion

		#region Properties

		/// <summary>
		/// Gets the ActionManager instance
		/// </summary>
		public static ActionManagerFMCConfiguration Instance
		{
			get { return(instance); }
		}

		/// <summary>
		/// Gets the name of this ActionManager.
		/// </summary>
		public static string ObjectName
		{
			get{ return("ActionManager.FMCConfiguration"); }
		}
		
		/// <summary>
		/// Gets the ID of the Module using this action manager
		/// </summary>
		public override string ModuleId
		{
			get { return("ConfigModule"); }
		}

		/// <summary>
		/// Gets the Name of this Action Manager. Implements IATVisualActionManager's Name.
		/// </summary>
		public override string Name
		{
			get { return(ObjectName); }
		}

		#endregion

		#region Methods

		private void CollectClientActions()
		{
			RemoveAllActions();

			// Order matters only for listing; all three share the one base loop.
			AddNewAction(new ActionFMCConfigurationActivateFMC());
			AddNewAction(new ActionFMCConfigurationClearFMC());
			AddNewAction(new ActionFMCConfigurationGetUserState());
		}
		
		#endregion
	}
}
