using System;
using System.Collections.Generic;
using System.Reflection;
using CALBEREL.Atlas.Config.Base;
using CALBEREL.Atlas.Security;
using CALBEREL.Atlas.Visualization.ATVisualServices;

namespace CALBEREL.Atlas.Visualization
{
    /// <summary>
    /// Base of the action managers: holds the actions and runs them by ActionID.
    /// </summary>
    public abstract class ATVisualActionManager : IATVisualActionManager
    {
        private readonly Func<bool> m_isAdmin;
        private readonly List<ATVisualAction> m_actions = new List<ATVisualAction>();

        /// <summary>
        /// a_isAdmin tells, at each run, whether the caller may run actions that are not ANONYM.
        /// </summary>
        protected ATVisualActionManager(Func<bool> a_isAdmin)
        {
            m_isAdmin = a_isAdmin;
        }

        /// <summary>
        /// Name the client knows the manager by.
        /// </summary>
        public abstract string Name { get; }

        /// <summary>
        /// Module the manager belongs to.
        /// </summary>
        public abstract string ModuleId { get; }

        /// <summary>
        /// The actions of the manager, in the order they were added.
        /// </summary>
        public IReadOnlyList<ATVisualAction> Actions
        {
            get { lock (m_actions) { return m_actions.ToArray(); } }
        }

        /// <summary>
        /// Adds an action.
        /// </summary>
        public void AddNewAction(ATVisualAction a_action)
        {
            lock (m_actions) { m_actions.Add(a_action); }
        }

        /// <summary>
        /// Removes every action.
        /// </summary>
        public void RemoveAllActions()
        {
            lock (m_actions) { m_actions.Clear(); }
        }

        /// <summary>
        /// The action with the given ID, or null.
        /// </summary>
        public ATVisualAction GetAction(string a_actionID)
        {
            lock (m_actions) { return m_actions.Find(a => string.Equals(a.ActionID, a_actionID, StringComparison.Ordinal)); }
        }

        /// <summary>
        /// Runs the action with the given ID. An unknown ID or a caller without the right gives an
        /// error result; exceptions of the action pass through. Runs are logged as the action's (or
        /// else the manager's) ATVisualActionLogging attribute says.
        /// </summary>
        public IATVisualActionResult ExecuteAction(string a_containerID, string a_objectID, string a_objectType, string a_actionID, IATVisualParamObject a_param)
        {
            ATVisualAction l_action = GetAction(a_actionID);
            if (l_action == null)
            {
                return new ATVisualActionResultError(new ATVisualParamObjectError("Unknown action '" + a_actionID + "' in " + Name + "."));
            }
            ATVisualActionTypeAttribute l_type = l_action.GetType().GetCustomAttribute<ATVisualActionTypeAttribute>(true);
            bool l_anonym = l_type != null && l_type.ActionAuthorizationLevel == ATVisualActionAuthorizationLevels.ANONYM;
            if (!l_anonym && m_isAdmin != null && !m_isAdmin())
            {
                return new ATVisualActionResultError(new ATVisualParamObjectError(new ATSecurityException("Access denied: " + a_actionID + " needs a signed-in administrator.").GetExceptionMessage()));
            }
            ATVisualActionLoggingAttribute l_logging = l_action.GetType().GetCustomAttribute<ATVisualActionLoggingAttribute>(true)
                ?? GetType().GetCustomAttribute<ATVisualActionLoggingAttribute>(true);
            bool l_log = l_logging == null || l_logging.LoggingEnabled;
            string l_path = Name + " > " + (string.IsNullOrEmpty(a_objectID) ? a_containerID : a_objectID);
            if (l_log && l_logging != null && l_logging.PrepareLoggingMode == ATVisualActionPrepareLoggingModes.ActionStartStop)
            {
                ATVisualActionLogging.Log(a_actionID, ATAuthenticationServices.ClientIdentity.Fullname, l_action.DisplayName + ": started", l_path, null, Administrator.HasRoleSuperadmin);
            }
            IATVisualActionResult l_result = l_action.Execute(a_containerID, a_objectID, a_param);
            if (l_log)
            {
                string l_kind = l_result == null ? "no result" : l_result.Result.ToString();
                ATVisualActionLogging.Log(a_actionID, ATAuthenticationServices.ClientIdentity.Fullname, l_action.DisplayName + ": " + l_kind, l_path, null, Administrator.HasRoleSuperadmin);
            }
            return l_result;
        }
    }
}
