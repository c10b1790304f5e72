using System;

namespace CALBEREL.Atlas.Visualization.Config.Telephony
{
    /// <summary>
    /// The details of a mobile device: dates, owner, last device and statistics of the last 30 days.
    /// </summary>
    public class CFGMobileControlDeviceParam : CFGMobileControlDevice
    {
        /// <summary>When the certificate expires.</summary>
        public DateTime CertExpired { get; set; }

        /// <summary>When the TAN expires.</summary>
        public DateTime TANExpired { get; set; }

        /// <summary>The owner's configuration group.</summary>
        public string UserConfigGroup { get; set; }

        /// <summary>The owner's full name.</summary>
        public string UserFullName { get; set; }

        /// <summary>The owner's GUID.</summary>
        public string UserGuid { get; set; }

        /// <summary>The owner's configuration group GUID.</summary>
        public string UserParentObjectGuid { get; set; }

        /// <summary>True while the last session is open.</summary>
        public bool LastDeviceActive { get; set; }

        /// <summary>Start of the last session.</summary>
        public DateTime LastDeviceStart { get; set; }

        /// <summary>End of the last session.</summary>
        public DateTime LastDeviceEnd { get; set; }

        /// <summary>Why the last session ended.</summary>
        public string LastDeviceEndReason { get; set; }

        /// <summary>The last device's IMEI.</summary>
        public string LastDeviceIMEI { get; set; }

        /// <summary>The line of the last session.</summary>
        public string LastDeviceLine { get; set; }

        /// <summary>The last device's client version.</summary>
        public string LastDeviceMXPVer { get; set; }

        /// <summary>The last device's mobile network.</summary>
        public string LastDeviceNetwork { get; set; }

        /// <summary>Bytes received in the last session.</summary>
        public long LastDeviceReceived { get; set; }

        /// <summary>Bytes sent in the last session.</summary>
        public long LastDeviceSent { get; set; }

        /// <summary>The last device's SIM.</summary>
        public string LastDeviceSIM { get; set; }

        /// <summary>Bytes received in all sessions.</summary>
        public long StatReceived { get; set; }

        /// <summary>Bytes sent in all sessions.</summary>
        public long StatSent { get; set; }

        /// <summary>Number of sessions that were not interrupted.</summary>
        public int StatSessionCount { get; set; }

        /// <summary>Number of days with sessions.</summary>
        public int StatSessionDays { get; set; }

        /// <summary>Total session time.</summary>
        public TimeSpan StatSessionTime { get; set; }

        /// <summary>How often the signed-in user changed.</summary>
        public int StatUserChanges { get; set; }
    }
}
