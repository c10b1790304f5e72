using System;

namespace CALBEREL.Atlas.Telephony.Config.MXP
{
    /// <summary>
    /// One session of a mobile client with a certificate.
    /// </summary>
    public class TMXPLogItem
    {
        /// <summary>Start of the session (UTC).</summary>
        public DateTime ATStart { get; set; }

        /// <summary>End of the session (UTC); DateTime.MinValue while it is open.</summary>
        public DateTime ATEnd { get; set; } = DateTime.MinValue;

        /// <summary>Length of the session; zero when it was interrupted.</summary>
        public TimeSpan ATSessionTime { get; set; }

        /// <summary>The user's GUID as text.</summary>
        public string User
        {
            get { return ATUser.ToString(); }
        }

        /// <summary>The user who was signed in.</summary>
        public ATGuid ATUser { get; set; }

        /// <summary>The line used.</summary>
        public ATGuid ATLine { get; set; }

        /// <summary>Why the session ended: "type;info".</summary>
        public string EndReason { get; set; }

        /// <summary>The device's IMEI.</summary>
        public string IMEI { get; set; }

        /// <summary>The device model.</summary>
        public string ModelType { get; set; }

        /// <summary>The device's operating system version.</summary>
        public string OSVer { get; set; }

        /// <summary>The client version.</summary>
        public string MXPVer { get; set; }

        /// <summary>The mobile network.</summary>
        public string Network { get; set; }

        /// <summary>The SIM.</summary>
        public string SIM { get; set; }

        /// <summary>Bytes received; -1 when not known.</summary>
        public long Received { get; set; } = -1;

        /// <summary>Bytes sent; -1 when not known.</summary>
        public long Sent { get; set; } = -1;

        /// <summary>True when EndReason is known.</summary>
        public bool IsValidEndReason
        {
            get { return !string.IsNullOrEmpty(EndReason); }
        }

        /// <summary>True when Network is known.</summary>
        public bool IsValidNetwork
        {
            get { return !string.IsNullOrEmpty(Network); }
        }

        /// <summary>True when Received is known.</summary>
        public bool IsValidReceived
        {
            get { return Received >= 0; }
        }

        /// <summary>True when Sent is known.</summary>
        public bool IsValidSent
        {
            get { return Sent >= 0; }
        }

        /// <summary>True when SIM is known.</summary>
        public bool IsValidSIM
        {
            get { return !string.IsNullOrEmpty(SIM); }
        }
    }
}
