/*
 * Builds an ATUserSerial from an action's user parameter object without storing it, through one
 * shared instance. The object must be present and its two password entries must match; then the
 * container and object IDs become GUIDs and the account, name, e-mail and phone fields are copied
 * over.
 */
using System;
using CALBEREL.Atlas.User;

namespace CALBEREL.Atlas.Visualization.Config.User
{
    /// <summary>
    /// The user action manager's services for other modules; registered with the loader as
    /// ("ConfigModule", "ActionManager.User").
    /// </summary>
    public class ActionManagerUser : ICFGActionManagerUser
    {
        /// <summary>
        /// The instance the loader hands out.
        /// </summary>
        public static ActionManagerUser Instance { get; } = new ActionManagerUser();

        /// <inheritdoc/>
        public ATUserSerial CreateUserSerialObject(string a_actionID, string a_containerID, string a_objectID, CFGUser a_cfgUser)
        {
            if (a_cfgUser == null)
            {
                throw new ArgumentNullException(nameof(a_cfgUser));
            }
            // The comparison is ordinal and case-sensitive, so "abc" and "ABC" throw here.
            if (!string.Equals(a_cfgUser.Password, a_cfgUser.PasswordConfirm))
            {
                throw new Exception("The passwords differ.");
            }
            // Any ID that IsValidGuid rejects becomes ATGuid.Empty instead of throwing.
            ATGuid l_container = ATGuid.IsValidGuid(a_containerID) ? new ATGuid(a_containerID) : ATGuid.Empty;
            ATGuid l_object = ATGuid.IsValidGuid(a_objectID) ? new ATGuid(a_objectID) : ATGuid.Empty;
            return new ATUserSerial(l_container, l_object)
            {
                AccountName = a_cfgUser.AccountName,
                FirstName = a_cfgUser.FirstName,
                LastName = a_cfgUser.LastName,
                EMail = a_cfgUser.EMail,
                MobileNumber = a_cfgUser.MobileNumber,
                TelephoneNumber = a_cfgUser.TelephoneNumber
            };
        }
    }
}
