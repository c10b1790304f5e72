using System.Collections;

using CALBEREL.Atlas.User;

namespace CALBEREL.Atlas.Telephony.Config
{
    /// <summary>
    /// Virtual lines of users: query, bulk update, name formatting and any-device (FMC) lines.
    /// </summary>
    public interface IATTVirtualLineManager
    {
        /// <summary>Copies of the virtual lines the query selects (ATTVirtualLineObjectSerial items).</summary>
        ArrayList Query(ATTVirtualLineQueryParam a_param, string a_value);

        /// <summary>A new, unsaved virtual line.</summary>
        ATTVirtualLineObjectSerial GetNew();

        /// <summary>
        /// Removes the given lines, then creates (empty Guid) or updates the given ones. One result
        /// per item: the stored line, the removed Guid, or the Exception that item failed with.
        /// </summary>
        ArrayList MultiUpdate(ArrayList a_updates, ATGuidCollection a_removals);

        /// <summary>Binds the line to the user and checks its PBX line.</summary>
        void SyncPrimaryLine(ref ATTVirtualLineObjectSerial a_line, ATUserSerial a_user);

        /// <summary>Sets the line's name from the line alone.</summary>
        void FormatName(ref ATTVirtualLineObjectSerial a_line);

        /// <summary>Sets the line's name from the name templates and the user.</summary>
        void FormatName(ref ATTVirtualLineObjectSerial a_line, ATUserSerial a_user);

        /// <summary>Prepares the user's any-device line on a softswitch gateway (not stored).</summary>
        void CreateFmcLine(ATGuid a_gatewayGuid, ATUserSerial a_user, ref ATTVirtualLineObjectSerial a_line, bool a_optionsStandalone, bool a_sipPreviewEnabled);

        /// <summary>Removes the user's any-device lines.</summary>
        void DeleteFmcLine(ATUserSerial a_user);

        /// <summary>Dry run of CreateFmcLine: true when the user's any-device line is already in place, false when activating would create it.</summary>
        bool TryCreateFmcLine(ATGuid a_gatewayGuid, ATUserSerial a_user);
    }
}
