/*
 * Provides one shared action manager for the call center music container, built once by the static
 * constructor and exposed through Instance. The constructor gives Administrator.IsAdmin to the
 * base class. It then clears the action list and adds the actions that create a music entry and
 * delete several at once, in that order.
 */
using CALBEREL.Atlas.Config.Base;
using CALBEREL.Atlas.Visualization;

namespace CALBEREL.Atlas.Visualization.Config.Telephony
{
  internal sealed class ActionManagerCallCenterMusicContainer : ATVisualActionManager
  {
    private static readonly ActionManagerCallCenterMusicContainer instance;

    static ActionManagerCallCenterMusicContainer()
    {
      instance = new ActionManagerCallCenterMusicContainer();
    }

    private ActionManagerCallCenterMusicContainer() : base(Administrator.IsAdmin)
    {
      CollectClientActions();      
    }

    public static ActionManagerCallCenterMusicContainer Instance
    {
      get { return instance; }
    }
    
    public static string ObjectName { get { return "ActionManager.CallCenter.Music.Container"; } }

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

      AddNewAction(new ActionCallCenterMusicNew());
      AddNewAction(new ActionCallCenterMusicDeleteMultiple());
    }
  }
}
