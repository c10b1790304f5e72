using CALBEREL.Atlas.User;

namespace CALBEREL.Atlas.Config.Base
{
    /// <summary>
    /// User server objects, set at start.
    /// </summary>
    public static class User
    {
        /// <summary>
        /// The user manager.
        /// </summary>
        public static IATUserManager UserManager { get; set; }
    }
}
