/*
 * Provides one shared action manager for a single call center music entry, created once in the
 * static constructor and returned by Instance. The constructor passes Administrator.IsAdmin to the
 * base class, clears the action list and registers the get and rename actions. Name returns
 * ObjectName.
 */
using CALBEREL.Atlas.Config.Base;
using CALBEREL.Atlas.Visualization;

namespace CALBEREL.Atlas.Visualization.Config.Telephony
{
  internal sealed class ActionManagerCallCenterMusic : ATVisualActionManager
  {
    private static readonly ActionManagerCallCenterMusic instance;

    static ActionManagerCallCenterMusic()
    {
      instance = new ActionManagerCallCenterMusic();
    }

    private ActionManagerCallCenterMusic() : base(Administrator.IsAdmin)
    {
      CollectClientActions();      
    }

    public static ActionManagerCallCenterMusic Instance
    {
      get { return instance; }
    }
    
    public static string ObjectName { get { return "ActionManager.CallCenter.Music"; } }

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

      AddNewAction(new ActionCallCenterMusicGet());
      AddNewAction(new ActionCallCenterMusicRename());
    }
  }
}
