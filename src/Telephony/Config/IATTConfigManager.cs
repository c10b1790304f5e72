using CALBEREL.Atlas.Directory;
using CALBEREL.Atlas.Telephony.Config.MXP;

namespace CALBEREL.Atlas.Telephony.Config
{
    /// <summary>
    /// Entry point to the telephony configuration: one manager per kind of object.
    /// </summary>
    public interface IATTConfigManager
    {
        /// <summary>PBX connections.</summary>
        IATTPBXManager PBXManager { get; }

        /// <summary>PBX lines.</summary>
        IATTPBXLineManager PBXLineManager { get; }

        /// <summary>Dial params.</summary>
        IATTDialParamManager DialParamManager { get; }

        /// <summary>Virtual lines of users.</summary>
        IATTVirtualLineManager VirtualLineManager { get; }

        /// <summary>Mobile (MXP) certificates and users.</summary>
        IATTMXPSettingsManager MXPSettingsManager { get; }

        /// <summary>General telephony settings.</summary>
        IATTGeneralSettingsManager GeneralSettingsManager { get; }

        /// <summary>The container the CTI logs are listed in.</summary>
        ATDirectoryObject TelephonyLogContainer { get; }
    }
}
