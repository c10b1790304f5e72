using CALBEREL.Atlas.User;

namespace CALBEREL.Atlas.Visualization.Config.User
{
    /// <summary>
    /// The user action manager's services for other modules (ATLoaderServices "ConfigModule", "ActionManager.User").
    /// </summary>
    public interface ICFGActionManagerUser
    {
        /// <summary>
        /// Builds a user serial from the user parameter object of an action, without storing it.
        /// </summary>
        ATUserSerial CreateUserSerialObject(string a_actionID, string a_containerID, string a_objectID, CFGUser a_cfgUser);
    }
}
