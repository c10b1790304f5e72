/*
 * Provides one action manager for network settings, created by the static constructor and read
 * through either Instance or the public instance field. The constructor passes
 * Administrator.IsAdmin to the base class, clears the action list, and registers the network
 * settings and StunTurn status actions.
 */
using CALBEREL.Atlas.Config.Base;
using CALBEREL.Atlas.Visualization;

namespace CALBEREL.Atlas.Visualization.Config.Telephony
{
  internal sealed class ActionManagerNetwork : ATVisualActionManager
  {
    // ReSharper disable once InconsistentNaming
    public static ActionManagerNetwork instance;

    static ActionManagerNetwork()
    {
      instance = new ActionManagerNetwork();
    }

    private ActionManagerNetwork() : base(Administrator.IsAdmin)
    {
      CollectClientActions();      
    }

    public static ActionManagerNetwork Instance
    {
      get { return instance; }
    }

    public static string ObjectName { get { return "ActionManager.Network"; } }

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

      AddNewAction(new ActionNetworkSettings());
      AddNewAction(new ActionStunTurnStatus());
    }
  }
}
