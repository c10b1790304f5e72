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
	internal class ActionManagerPBXContainerMobile : ATVisualActionManager
	{
		#region Class Instance

		/// <summary>
		/// Static readonly singleton: built once per process, with the admin flag read when the
		/// type is first initialised.
		/// </summary>
		private static readonly					ActionManagerPBXContainerMobile	instance =
			new ActionManagerPBXContainerMobile();

		#endregion

		#region Constructors

		/// <summary>
		/// Creates an ActionManager without specification of a client and server visual action type
		/// </summary>
		private ActionManagerPBXContainerMobile()
			: base(Administrator.IsAdmin)
		{
			// The action list is filled here, so Instance always returns a populated manager.
			CollectClientActions(); 
		}

		#endregion

		#region Properties

		/// <summary>
		/// Gets the ActionManager instance
		/// </summary>
		public static ActionManagerPBXContainerMobile Instance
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
				return("ActionManager.TelConfig.PBXContainerMobile");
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
			// Clearing first prevents duplicate actions if this protected method is called again
			// by a derived class.
			RemoveAllActions();

			// The mobile container offers only creation of a new PBX of the mobile system type.
			AddNewAction(new ActionPBXNew(ATTPBXSystem.Mobile));
		}
		
		#endregion
	}
}
