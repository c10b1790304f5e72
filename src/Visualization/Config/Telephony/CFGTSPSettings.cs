using CALBEREL.Atlas.User;

namespace CALBEREL.Atlas.Visualization.Config.Telephony
{
    /// <summary>
    /// The TSP system account: user name, password and whether it is deactivated.
    /// </summary>
    public class CFGTSPSettings : ATVisualParamObject
    {
        /// <summary>
        /// Creates the settings with the password complexity rule they are checked against.
        /// </summary>
        public CFGTSPSettings(ATUserPasswordComplexity a_complexity)
        {
            Complexity = a_complexity;
        }

        /// <summary>The password complexity rule.</summary>
        public ATUserPasswordComplexity Complexity { get; }

        /// <summary>The account name.</summary>
        public string Username { get; set; } = string.Empty;

        /// <summary>The password; "***************" stands for the unchanged one.</summary>
        public string Password { get; set; } = string.Empty;

        /// <summary>The password again.</summary>
        public string PasswordConfirm { get; set; } = string.Empty;

        /// <summary>True when the account is locked.</summary>
        public bool Deactivated { get; set; }
    }
}
