namespace CALBEREL.Atlas.Visualization.Config.Telephony
{
    /// <summary>
    /// A mobile device (MXP certificate) in the device list.
    /// </summary>
    public class CFGMobileControlDevice : ATVisualParamObject
    {
        /// <summary>
        /// Device states.
        /// </summary>
        public enum States
        {
            /// <summary>Not known.</summary>
            Unknown,
            /// <summary>A device has activated the certificate.</summary>
            Active,
            /// <summary>The TAN or certificate has expired.</summary>
            Expired,
            /// <summary>Activated, no device has connected.</summary>
            Inactive,
            /// <summary>Locked.</summary>
            LockedByLastDevice,
            /// <summary>Waiting for activation.</summary>
            UnknownByLastDevice
        }

        /// <summary>The text shown for the device.</summary>
        public string Info { get; set; } = string.Empty;

        /// <summary>The state.</summary>
        public States State { get; set; }

        /// <summary>The state as text.</summary>
        public string StateVerbose { get; set; } = string.Empty;

        /// <summary>The activation TAN.</summary>
        public string TAN { get; set; }

        /// <summary>The last device's model.</summary>
        public string LastDeviceModelType { get; set; }

        /// <summary>The last device's operating system version.</summary>
        public string LastDeviceOSVer { get; set; }
    }
}
