using System;

namespace CALBEREL.Atlas.Telephony.Config.MXP
{
    /// <summary>
    /// An MXP certificate of a user on a mobile PBX.
    /// </summary>
    public class TMXPCertItem
    {
        /// <summary>
        /// Flags of a certificate (values equal to ATTMXPCertInfoFlags).
        /// </summary>
        [Flags]
        public enum TMXPCertItemFlags
        {
            /// <summary>No flag.</summary>
            NONE = 0,
            /// <summary>Locked.</summary>
            LOCKED = 1
        }

        /// <summary>The certificate's GUID as text.</summary>
        public string Guid
        {
            get { return ATGuid.ToString(); }
        }

        /// <summary>The certificate's GUID.</summary>
        public ATGuid ATGuid { get; set; }

        /// <summary>The owner's GUID as text.</summary>
        public string User
        {
            get { return ATUser.ToString(); }
        }

        /// <summary>The owner.</summary>
        public ATGuid ATUser { get; set; }

        /// <summary>The mobile PBX.</summary>
        public ATGuid ATPBX { get; set; }

        /// <summary>The state.</summary>
        public ATTMXPCertState ATState { get; set; }

        /// <summary>The flags.</summary>
        public ATTMXPCertInfoFlags ATFlags { get; set; }

        /// <summary>The activation TAN.</summary>
        public string TAN { get; set; }

        /// <summary>When the TAN expires (UTC).</summary>
        public DateTime ATTANExpired { get; set; }

        /// <summary>When the certificate expires (UTC).</summary>
        public DateTime ATCertExpired { get; set; }

        /// <summary>When the certificate was made (UTC).</summary>
        public DateTime ATCreated { get; set; }

        /// <summary>The e-mail address the TAN was sent to.</summary>
        public string EMail { get; set; }

        /// <summary>The mobile number the certificate was made for.</summary>
        public string MobileNumber { get; set; }

        /// <summary>True when the activation mail offers the client download.</summary>
        public bool ClientDownload { get; set; }

        /// <summary>True when the certificate uses the user's application password.</summary>
        public bool ApplicationPassword { get; set; }

        /// <summary>The last device session, or null when no device has connected.</summary>
        public TMXPLogItem LastDevice { get; set; }

        /// <summary>
        /// Returns a copy.
        /// </summary>
        public TMXPCertItem Clone()
        {
            return (TMXPCertItem)MemberwiseClone();
        }
    }
}
