namespace CALBEREL.Atlas.Visualization.Config.User
{
    /// <summary>
    /// The user parameter object of the user actions.
    /// </summary>
    public class CFGUser : ATVisualParamObject
    {
        /// <summary>
        /// The login name.
        /// </summary>
        public string AccountName { get; set; } = string.Empty;

        /// <summary>
        /// The first name.
        /// </summary>
        public string FirstName { get; set; } = string.Empty;

        /// <summary>
        /// The last name.
        /// </summary>
        public string LastName { get; set; } = string.Empty;

        /// <summary>
        /// The password.
        /// </summary>
        public string Password { get; set; } = string.Empty;

        /// <summary>
        /// The password again.
        /// </summary>
        public string PasswordConfirm { get; set; } = string.Empty;

        /// <summary>
        /// The e-mail address.
        /// </summary>
        public string EMail { get; set; } = string.Empty;

        /// <summary>
        /// The mobile phone number.
        /// </summary>
        public string MobileNumber { get; set; } = string.Empty;

        /// <summary>
        /// The business phone number.
        /// </summary>
        public string TelephoneNumber { get; set; } = string.Empty;
    }
}
