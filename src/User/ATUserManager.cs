/*
 * Keeps an in-memory user directory built once from an XML file: users keyed by GUID, one password
 * hash per user, and one path per config group. Every public method after construction reads or
 * changes these three dictionaries under one lock, and nothing is written back to the file.
 * Lookups hand out clones, while the private Find returns the stored object for in-place changes
 * and throws for unknown GUIDs, so only the constructor adds users. Passwords are kept only as MD5
 * hashes of their UTF-16 bytes.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Xml.Linq;
using CALBEREL.Atlas.Config;

namespace CALBEREL.Atlas.User
{
    /// <summary>
    /// The directory's users, loaded from the shipped users file (setting "UsersFile", default
    /// Atlas.users.xml beside the program); changes are kept in memory for the life of the process.
    /// </summary>
    public class ATUserManager : IATUserManager
    {
        /// <summary>
        /// Minimum length checked by IsComplexityEnough, together with at least three character
        /// kinds.
        /// </summary>
        private const int cMinPasswordLength = 8;

        /// <summary>
        /// Guards all three dictionaries; Find must only be called while it is held.
        /// </summary>
        private readonly object m_lock = new object();
        private readonly Dictionary<ATGuid, ATUserSerial> m_users = new Dictionary<ATGuid, ATUserSerial>();
        /// <summary>
        /// Has a key for each key of m_users, because the constructor fills both and UserSave
        /// cannot add users, so the indexer in UserGetPasswordHash finds the key once Find has
        /// passed.
        /// </summary>
        private readonly Dictionary<ATGuid, byte[]> m_passwordHashes = new Dictionary<ATGuid, byte[]>();
        /// <summary>
        /// Keyed by ConfigGroup GUID, not by user; UserGetConfigGroupPath goes through the user's
        /// ParentObjectGuid.
        /// </summary>
        private readonly Dictionary<ATGuid, string> m_groupPaths = new Dictionary<ATGuid, string>();

        /// <summary>
        /// Loads the users file named by the setting "UsersFile".
        /// </summary>
        public ATUserManager()
            : this(Path.Combine(AppContext.BaseDirectory, ATConfigFile.GetValue("UsersFile", "Atlas.users.xml")))
        {
        }

        /// <summary>
        /// Loads the given users file: ConfigGroup elements (Guid, Path) holding User elements (Guid,
        /// AccountName, FirstName, LastName, EMail, MobileNumber, TelephoneNumber, Password, Interlock).
        /// The user marked System="TSP" gets ATServices.UserXSTSPSystemAccessGuid.
        /// </summary>
        public ATUserManager(string a_fileName)
        {
            // A missing attribute becomes an empty string, a missing Interlock becomes false, and
            // a missing Password is hashed as the empty string.
            foreach (XElement l_group in XDocument.Load(a_fileName).Root.Elements("ConfigGroup"))
            {
                ATGuid l_groupGuid = new ATGuid((string)l_group.Attribute("Guid"));
                m_groupPaths[l_groupGuid] = (string)l_group.Attribute("Path") ?? string.Empty;
                foreach (XElement l_user in l_group.Elements("User"))
                {
                    // The TSP system user gets the fixed service GUID whatever its Guid attribute
                    // says.
                    ATGuid l_guid = (string)l_user.Attribute("System") == "TSP" ? ATServices.UserXSTSPSystemAccessGuid : new ATGuid((string)l_user.Attribute("Guid"));
                    // Add throws on a GUID seen twice, even in another group, which stops loading
                    // the file.
                    m_users.Add(l_guid, new ATUserSerial(l_groupGuid, l_guid)
                    {
                        AccountName = (string)l_user.Attribute("AccountName") ?? string.Empty,
                        FirstName = (string)l_user.Attribute("FirstName") ?? string.Empty,
                        LastName = (string)l_user.Attribute("LastName") ?? string.Empty,
                        EMail = (string)l_user.Attribute("EMail") ?? string.Empty,
                        MobileNumber = (string)l_user.Attribute("MobileNumber") ?? string.Empty,
                        TelephoneNumber = (string)l_user.Attribute("TelephoneNumber") ?? string.Empty,
                        Interlock = (bool?)l_user.Attribute("Interlock") ?? false
                    });
                    m_passwordHashes[l_guid] = Hash((string)l_user.Attribute("Password") ?? string.Empty);
                }
            }
        }

        /// <inheritdoc/>
        public bool UserExists(ATGuid a_userGuid, ATUserIncludeFlag a_include)
        {
            lock (m_lock)
            {
                return m_users.ContainsKey(a_userGuid);
            }
        }

        /// <inheritdoc/>
        public ATUserSerial UserGet(ATGuid a_userGuid, ATUserIncludeFlag a_include)
        {
            return UserGet(a_userGuid, a_include, true, ATUserIncludeFlag.None);
        }

        /// <inheritdoc/>
        public ATUserSerial UserGet(ATGuid a_userGuid, ATUserIncludeFlag a_include, bool a_throwException)
        {
            return UserGet(a_userGuid, a_include, a_throwException, ATUserIncludeFlag.None);
        }

        /// <inheritdoc/>
        public ATUserSerial UserGet(ATGuid a_userGuid, ATUserIncludeFlag a_include, bool a_throwException, ATUserIncludeFlag a_exclude)
        {
            lock (m_lock)
            {
                // The clone is handed out, so changes by the caller reach the directory only
                // through UserSave.
                if (m_users.TryGetValue(a_userGuid, out ATUserSerial l_user))
                {
                    return l_user.Clone();
                }
            }
            // The exception is built and thrown after the lock is released.
            if (a_throwException)
            {
                throw UnknownUser(a_userGuid);
            }
            return null;
        }

        /// <inheritdoc/>
        public void UserSave(ATUserSerial a_user, ATUserSaveFlag a_flag)
        {
            if (a_user == null)
            {
                throw new ArgumentNullException(nameof(a_user));
            }
            if (string.IsNullOrWhiteSpace(a_user.AccountName))
            {
                throw new Exception("The account name must not be empty.");
            }
            lock (m_lock)
            {
                // Throws for a GUID that is not in the directory, so saving never creates a user.
                Find(a_user.ObjectGuid);
                // Uniqueness compares the trimmed name case-insensitively and skips the user
                // itself; for example, " Admin " clashes with an existing "admin".
                if (m_users.Values.Any(u => u.ObjectGuid != a_user.ObjectGuid && string.Equals(u.AccountName, a_user.AccountName.Trim(), StringComparison.OrdinalIgnoreCase)))
                {
                    throw new Exception($"The account name '{a_user.AccountName.Trim()}' is already in use.");
                }
                // The trimmed name is set on the clone, not on a_user.
                ATUserSerial l_copy = a_user.Clone();
                l_copy.AccountName = a_user.AccountName.Trim();
                m_users[a_user.ObjectGuid] = l_copy;
            }
        }

        /// <inheritdoc/>
        public byte[] UserGetPasswordHash(ATGuid a_userGuid, int a_hashType)
        {
            // Only hash type 0, the stored MD5, is served.
            if (a_hashType != 0)
            {
                throw new ArgumentOutOfRangeException(nameof(a_hashType));
            }
            lock (m_lock)
            {
                Find(a_userGuid);
                // The array is copied so callers cannot alter the stored hash.
                return (byte[])m_passwordHashes[a_userGuid].Clone();
            }
        }

        /// <inheritdoc/>
        public void UserResetPassword(ATGuid a_userGuid, string a_password)
        {
            lock (m_lock)
            {
                Find(a_userGuid);
                // A null password is stored as the hash of the empty string; no complexity check
                // is made here.
                m_passwordHashes[a_userGuid] = Hash(a_password ?? string.Empty);
            }
        }

        /// <inheritdoc/>
        public void UserSetInterlock(ATGuid a_userGuid, string a_reason)
        {
            lock (m_lock)
            {
                // Find returns the stored object, so setting the flag changes the directory
                // directly.
                Find(a_userGuid).Interlock = true;
            }
        }

        /// <inheritdoc/>
        public void UserResetInterlock(ATGuid a_userGuid)
        {
            lock (m_lock)
            {
                Find(a_userGuid).Interlock = false;
            }
        }

        /// <inheritdoc/>
        public bool IsComplexityEnough(string a_password, ATUserPasswordComplexity a_complexity, out string a_message)
        {
            string l_password = a_password ?? string.Empty;
            // Counts the kinds present out of four; whitespace and punctuation both count as
            // "other".
            int l_kinds = (l_password.Any(char.IsUpper) ? 1 : 0) + (l_password.Any(char.IsLower) ? 1 : 0)
                + (l_password.Any(char.IsDigit) ? 1 : 0) + (l_password.Any(c => !char.IsLetterOrDigit(c)) ? 1 : 0);
            // Example: "Abcdefg1" has 8 characters and 3 kinds (upper, lower, digit), so it
            // passes; "abcdefgh1" has 2 kinds and fails.
            if (l_password.Length >= cMinPasswordLength && l_kinds >= 3)
            {
                a_message = string.Empty;
                return true;
            }
            a_message = $"The password must have at least {cMinPasswordLength} characters of at least three kinds: upper-case letters, lower-case letters, digits, other characters.";
            return false;
        }

        /// <inheritdoc/>
        public string UserGetConfigGroupPath(ATGuid a_userGuid)
        {
            lock (m_lock)
            {
                // Falls back to empty when the user's parent group is not among the loaded groups,
                // which can happen after UserSave changed the parent.
                return m_groupPaths.TryGetValue(Find(a_userGuid).ParentObjectGuid, out string l_path) ? l_path : string.Empty;
            }
        }

        /// <inheritdoc/>
        public string UserGetName(ATUserSerial a_user, bool withLogin, bool withID)
        {
            // Gives "Last, First", or ", First" when the last name is empty; e.g. LastName "Lee",
            // FirstName "Kim", AccountName "klee" with both options gives "Lee, Kim (klee)
            // {guid}".
            string l_name = ((a_user.LastName ?? string.Empty) + (string.IsNullOrWhiteSpace(a_user.FirstName) ? string.Empty : ", " + a_user.FirstName)).Trim();
            if (withLogin && !string.IsNullOrEmpty(a_user.AccountName))
            {
                l_name += " (" + a_user.AccountName + ")";
            }
            if (withID)
            {
                l_name += " {" + a_user.ObjectGuid.ToString() + "}";
            }
            return l_name;
        }

        /// <summary>
        /// Must be called while m_lock is held; throws for an unknown GUID rather than returning
        /// null.
        /// </summary>
        private ATUserSerial Find(ATGuid a_userGuid)
        {
            return m_users.TryGetValue(a_userGuid, out ATUserSerial l_user) ? l_user : throw UnknownUser(a_userGuid);
        }

        private static Exception UnknownUser(ATGuid a_userGuid)
        {
            return new Exception($"The user {a_userGuid.ToString()} does not exist.");
        }

        /// <summary>
        /// Encoding.Unicode is UTF-16 little-endian, so each character adds two bytes to the
        /// 16-byte MD5 input.
        /// </summary>
        private static byte[] Hash(string a_password)
        {
            return MD5.HashData(Encoding.Unicode.GetBytes(a_password));
        }
    }
}
