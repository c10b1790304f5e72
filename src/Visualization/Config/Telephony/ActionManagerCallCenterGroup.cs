/*
 * Provides one shared action manager for a single call center group, built once in the static
 * constructor and exposed through Instance. The constructor hands Administrator.IsAdmin to the
 * base class and then fills the list with the properties and delete actions. Name returns the same
 * string as ObjectName.
 */
using CALBEREL.Atlas.Config.Base;
using CALBEREL.Atlas.Visualization;

namespace CALBEREL.Atlas.Visualization.Config.Telephony
{
  internal sealed class ActionManagerCallCenterGroup : ATVisualActionManager
  {
    private static readonly ActionManagerCallCenterGroup instance;

    static ActionManagerCallCenterGroup()
    {
      instance = new ActionManagerCallCenterGroup();
    }

    private ActionManagerCallCenterGroup() : base(Administrator.IsAdmin)
    {
      CollectClientActions();      
    }

    public static ActionManagerCallCenterGroup Instance
    {
      get { return instance; }
    }
    
    public static string ObjectName { get { return "ActionManager.CallCenter.Group"; } }

    public override string ModuleId
    {
      get { return "ConfigModule"; }
    }

    public override string Name
    {
      get { return ObjectName; }
    }

    private void CollectClientActions()
    {
      RemoveAllActions();

      AddNewAction(new ActionCallCenterGroupProperties());
      AddNewAction(new ActionCallCenterGroupDelete());
    }
  }
}
