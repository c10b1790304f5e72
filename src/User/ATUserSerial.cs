namespace CALBEREL.Atlas.User
{
    /// <summary>
    /// A directory user as the user manager hands it out: a copy, changed only by UserSave.
    /// </summary>
    public class ATUserSerial
    {
        /// <summary>
        /// Creates a user serial with the GUID of its configuration group and its own GUID.
        /// </summary>
        public ATUserSerial(ATGuid a_parentObjectGuid, ATGuid a_objectGuid)
        {
            ParentObjectGuid = a_parentObjectGuid;
            ObjectGuid = a_objectGuid;
        }

        /// <summary>
        /// The user's GUID.
        /// </summary>
        public ATGuid ObjectGuid { get; set; }

        /// <summary>
        /// The GUID of the user's configuration group.
        /// </summary>
        public ATGuid ParentObjectGuid { get; set; }

        /// <summary>
        /// The login name.
        /// </summary>
        public string AccountName { get; set; }

        /// <summary>
        /// The first name.
        /// </summary>
        public string FirstName { get; set; }

        /// <summary>
        /// The last name.
        /// </summary>
        public string LastName { get; set; }

        /// <summary>
        /// The e-mail address.
        /// </summary>
        public string EMail { get; set; }

        /// <summary>
        /// The mobile phone number.
        /// </summary>
        public string MobileNumber { get; set; }

        /// <summary>
        /// The business phone number.
        /// </summary>
        public string TelephoneNumber { get; set; }

        /// <summary>
        /// True when the account is locked (deactivated).
        /// </summary>
        public bool Interlock { get; set; }

        /// <summary>
        /// Returns a copy of this user.
        /// </summary>
        public ATUserSerial Clone()
        {
            return (ATUserSerial)MemberwiseClone();
        }
    }
}
