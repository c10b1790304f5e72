using System;

namespace CALBEREL.Atlas.Telephony.Config.MXP
{
    /// <summary>
    /// The MXP state of a user on a mobile PBX, a flag word: bit 1 valid, bit 2 can be activated,
    /// the bits from 1048576 up errors.
    /// </summary>
    [Flags]
    public enum ATTMXPUserState
    {
        /// <summary>Not known yet.</summary>
        UNKNOWN = 0,
        /// <summary>Done, or the user already has a valid certificate on the PBX.</summary>
        OK = 1,
        /// <summary>The user can be activated.</summary>
        VALID_FOR_ACTIVATE = 2,
        /// <summary>The user's mobile number is missing or not a phone number.</summary>
        ERROR_MOBILE_NUMBER_INVALID = 1048576,
        /// <summary>Another user's certificate uses the same mobile number.</summary>
        ERROR_MOBILE_NUMBER_USED = 2097152,
        /// <summary>The user's certificate was made for another mobile number.</summary>
        ERROR_MOBILE_NUMBER_DIFFERENT = 4194304,
        /// <summary>The user has no login or the account is locked.</summary>
        ERROR_NO_LOGIN = 33554432,
        /// <summary>No e-mail address to send the TAN to.</summary>
        ERROR_NO_EMAIL = 67108864,
        /// <summary>Failed for another reason.</summary>
        ERROR_UNKNOWN = 268435456,
        /// <summary>The user does not exist.</summary>
        ERROR_UNKNOWN_USER = 536870912
    }
}
