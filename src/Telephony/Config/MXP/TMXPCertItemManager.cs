using System;

namespace CALBEREL.Atlas.Telephony.Config.MXP
{
    /// <summary>
    /// Names of the certificate view filter.
    /// </summary>
    public static class TMXPCertItemManager
    {
        /// <summary>
        /// Filter of the certificate view (values equal to ATTMXPCertInfoFilterFlags).
        /// </summary>
        [Flags]
        public enum TFilterFlags
        {
            /// <summary>The normal view.</summary>
            NONE = 0,
            /// <summary>Only invalid certificates, in detail.</summary>
            DETAIL_INVALID_ONLY = 1,
            /// <summary>Certificates of unknown owners, in detail.</summary>
            DETAIL_NOT_KNOWN = 2
        }
    }
}
