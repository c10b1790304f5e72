/*
 * Provides one shared action manager for the call center group container, created once by the
 * static constructor and reached through Instance. Its constructor passes Administrator.IsAdmin to
 * the base class and registers three container actions: delete several groups, create a group, and
 * global call center settings. RemoveAllActions runs first, so the list holds only these actions.
 */
using CALBEREL.Atlas.Config.Base;
using CALBEREL.Atlas.Visualization;

namespace CALBEREL.Atlas.Visualization.Config.Telephony
{
  internal sealed class ActionManagerCallCenterGroupContainer : ATVisualActionManager
  {
    private static readonly ActionManagerCallCenterGroupContainer instance;

    static ActionManagerCallCenterGroupContainer()
    {
      instance = new ActionManagerCallCenterGroupContainer();
    }

    private ActionManagerCallCenterGroupContainer() : base(Administrator.IsAdmin)
    {
      CollectClientActions();      
    }

    public static ActionManagerCallCenterGroupContainer Instance
    {
      get { return instance; }
    }
    
    public static string ObjectName { get { return "ActionManager.CallCenter.Group.Container"; } }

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

      AddNewAction(new ActionCallCenterGroupDeleteMultiple());
      AddNewAction(new ActionCallCenterGroupNew());
      AddNewAction(new ActionCallCenterGlobalSettings());
    }
  }
}
