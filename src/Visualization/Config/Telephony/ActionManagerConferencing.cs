using System;

using CALBEREL.Atlas;
using CALBEREL.Atlas.Visualization;
using CALBEREL.Atlas.Config;
using CALBEREL.Atlas.Config.Base;


namespace CALBEREL.Atlas.Visualization.Config.Telephony
{
	/// <summary>
	/// Action Manager for conferencing
	/// </summary>
	/// <threadsafety instance="true"/>
	internal sealed class ActionManagerConferencing : ATVisualActionManager
	{
		#region Class Instance

		/// <summary>
		/// This field is public and not readonly, so it can be reassigned from outside; Instance
		/// returns its current value.
		/// </summary>
		public static	ActionManagerConferencing	instance = new ActionManagerConferencing();

		#endregion

		#region Constructors

		/// <summary>
		/// Creates an ActionManager without specification of a client and server visual action type
		/// </summary>
		private ActionManagerConferencing() : base(Administrator.IsAdmin)
		{
			// Diagnostic and settings actions are registered once, when the type is first
			// initialised.
			CollectClientActions(); 
		}

		#endregion

		#region Properties

		/// <summary>
		/// Gets the ActionManager instance
		/// </summary>
		public static ActionManagerConferencing Instance
		{
			get { return(instance); }
		}

		/// <summary>
		/// Gets the name of this ActionManager.
		/// </summary>
		public static string ObjectName
		{
			get{ return("ActionManager.Conferencing"); }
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
			// Clearing first keeps repeated collection from adding the same actions twice.
			RemoveAllActions();

			AddNewAction(new ActionConferencingDiagnostic());
			AddNewAction(new ActionConferencingSettings());
		}
		
		#endregion
	}
}
