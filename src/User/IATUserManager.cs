namespace CALBEREL.Atlas.User
{
    /// <summary>
    /// The directory's users.
    /// </summary>
    public interface IATUserManager
    {
        /// <summary>
        /// True when the directory holds the user.
        /// </summary>
        bool UserExists(ATGuid a_userGuid, ATUserIncludeFlag a_include);

        /// <summary>
        /// A copy of the user; throws for an unknown user.
        /// </summary>
        ATUserSerial UserGet(ATGuid a_userGuid, ATUserIncludeFlag a_include);

        /// <summary>
        /// A copy of the user; for an unknown user throws when a_throwException is set, else gives null.
        /// </summary>
        ATUserSerial UserGet(ATGuid a_userGuid, ATUserIncludeFlag a_include, bool a_throwException);

        /// <summary>
        /// A copy of the user; for an unknown user throws when a_throwException is set, else gives null.
        /// </summary>
        ATUserSerial UserGet(ATGuid a_userGuid, ATUserIncludeFlag a_include, bool a_throwException, ATUserIncludeFlag a_exclude);

        /// <summary>
        /// Stores the user's data (account name unique and not empty).
        /// </summary>
        void UserSave(ATUserSerial a_user, ATUserSaveFlag a_flag);

        /// <summary>
        /// The stored password hash: MD5 of the password's UTF-16LE bytes (a_hashType 0).
        /// </summary>
        byte[] UserGetPasswordHash(ATGuid a_userGuid, int a_hashType);

        /// <summary>
        /// Sets a new password.
        /// </summary>
        void UserResetPassword(ATGuid a_userGuid, string a_password);

        /// <summary>
        /// Locks the account.
        /// </summary>
        void UserSetInterlock(ATGuid a_userGuid, string a_reason);

        /// <summary>
        /// Unlocks the account.
        /// </summary>
        void UserResetInterlock(ATGuid a_userGuid);

        /// <summary>
        /// True when the password meets the complexity rule; else a_message says the rule.
        /// </summary>
        bool IsComplexityEnough(string a_password, ATUserPasswordComplexity a_complexity, out string a_message);

        /// <summary>
        /// The path of the user's configuration group, e.g. "Headquarters > Sales".
        /// </summary>
        string UserGetConfigGroupPath(ATGuid a_userGuid);

        /// <summary>
        /// "Last, First", with the login and the GUID in brackets when asked for.
        /// </summary>
        string UserGetName(ATUserSerial a_user, bool withLogin, bool withID);
    }
}
