using System;

namespace CALBEREL.Atlas
{
    /// <summary>
    /// Flag tests on enum values.
    /// </summary>
    public static class ATFlagServices
    {
        /// <summary>
        /// True when every bit of a_flag is set in a_value (the two may be different enum types).
        /// </summary>
        public static bool IsSet(Enum a_value, Enum a_flag)
        {
            long l_flag = Convert.ToInt64(a_flag);
            return (Convert.ToInt64(a_value) & l_flag) == l_flag;
        }
    }
}
