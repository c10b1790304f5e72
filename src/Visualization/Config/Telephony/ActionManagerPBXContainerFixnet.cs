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
	internal sealed class ActionManagerPBXContainerFixnet : ATVisualActionManager
	{
		#region Class Instance

		/// <summary>
		/// Static readonly singleton: the constructor runs once per process and fixes the action
		/// list, so the admin flag passed to the base is read at that moment only.
		/// </summary>
		private static readonly					ActionManagerPBXContainerFixnet	instance =
			new ActionManagerPBXContainerFixnet();

		#endregion

		#region Constructors

		/// <summary>
		/// Creates an ActionManager without specification of a client and server visual action type
		/// </summary>
		private ActionManagerPBXContainerFixnet()
			: base(Administrator.IsAdmin)
		{
			// Actions are collected in the constructor so the list is complete before Instance is
			// first returned.
			CollectClientActions(); 
		}

		#endregion

		#region Properties

		/// <summary>
		/// Gets the ActionManager instance
		/// </summary>
		public static ActionManagerPBXContainerFixnet Instance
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
				return("ActionManager.TelConfig.PBXContainerFixnet");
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

		private void CollectClientActions()
		{
			// Clearing first keeps the list free of duplicates if the collection step runs again.
			RemoveAllActions();

			// The fixnet container offers only creation of a new PBX of the fixnet system type.
			AddNewAction(new ActionPBXNew(ATTPBXSystem.Fixnet));
		}
		
		#endregion
	}
}
