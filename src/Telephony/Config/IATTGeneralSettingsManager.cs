using System.Collections;

namespace CALBEREL.Atlas.Telephony.Config
{
    /// <summary>
    /// General telephony settings: CTI log folder and retention, line name templates.
    /// </summary>
    public interface IATTGeneralSettingsManager
    {
        /// <summary>Folder PBX (CTI) logs are written to.</summary>
        string PBXLogFolder { get; set; }

        /// <summary>Days after which PBX logs are deleted; 0 keeps them.</summary>
        int PBXLogAutoDeleteAfterDays { get; set; }

        /// <summary>Folder used when no PBX log folder is set.</summary>
        string DefaultPBXLogFolder { get; }

        /// <summary>Name template of a user's further lines.</summary>
        string UserLineFormatTemplate { get; set; }

        /// <summary>Name template of a user's main line.</summary>
        string UserMasterLineFormatTemplate { get; set; }

        /// <summary>The offered name templates (strings).</summary>
        ArrayList UserLineFormatTemplates { get; }
    }
}
