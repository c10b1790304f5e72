namespace CALBEREL.Atlas.Visualization.Config.Telephony
{
    /// <summary>
    /// How the MXP activation runs.
    /// </summary>
    public class CFGMobileControlConfigurationActionParam_ActivationSettings
    {
        /// <summary>
        /// Activation modes.
        /// </summary>
        public enum ActivationModes
        {
            /// <summary>Check only / keep what exists.</summary>
            No,
            /// <summary>Set up anew: always a new TAN.</summary>
            Setup,
            /// <summary>Update: a new TAN only when ForceRenewTAN is set.</summary>
            Update
        }

        /// <summary>
        /// Which password the certificate uses.
        /// </summary>
        public enum PasswordModes
        {
            /// <summary>The user's application password.</summary>
            ApplicationPassword,
            /// <summary>The password given here.</summary>
            UserDefined
        }

        /// <summary>
        /// Where the TAN is sent.
        /// </summary>
        public enum EMailModes
        {
            /// <summary>The e-mail address of the user's login.</summary>
            ATLASLogin,
            /// <summary>The address given here.</summary>
            UserDefined
        }

        /// <summary>The activation mode.</summary>
        public ActivationModes ActivationMode { get; set; }

        /// <summary>In Update mode: make a new TAN.</summary>
        public bool ForceRenewTAN { get; set; }

        /// <summary>The password mode.</summary>
        public PasswordModes PasswordMode { get; set; }

        /// <summary>The password (PasswordMode UserDefined).</summary>
        public string Password { get; set; } = string.Empty;

        /// <summary>The e-mail mode.</summary>
        public EMailModes EMailMode { get; set; }

        /// <summary>The e-mail address (EMailMode UserDefined).</summary>
        public string EMail { get; set; } = string.Empty;

        /// <summary>Days the TAN stays valid.</summary>
        public int ExpirationDays { get; set; } = 7;

        /// <summary>True when the activation mail offers the client download.</summary>
        public bool ClientDownload { get; set; }
    }
}
