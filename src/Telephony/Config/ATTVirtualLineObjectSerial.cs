using System;

namespace CALBEREL.Atlas.Telephony.Config
{
    /// <summary>
    /// A virtual line of a user: the ChildIndex-th line of its owner (ParentGuid), mapped to a PBX
    /// line (PrimaryLine), with its kind, open mode, flags and conflict rules.
    /// </summary>
    public class ATTVirtualLineObjectSerial : ATTConfigObjectSerial
    {
        /// <summary>
        /// Creates a virtual line object.
        /// </summary>
        public ATTVirtualLineObjectSerial(ATGuid a_guid, DateTime a_modifyTimeStamp)
            : base(a_guid, a_modifyTimeStamp)
        {
            PrimaryLine = ATGuid.Empty;
            ParentGuid = ATGuid.Empty;
            VirtualLineType = enumVirtualLineType.Private;
            OwnerOpenMode = ATTVirtualLineOwnerOpenMode.Fix;
        }

        /// <summary>Position of the line among its owner's lines; 0 is the main line.</summary>
        public int ChildIndex { get; set; }

        /// <summary>PBX line the virtual line is mapped to; empty for none.</summary>
        public ATGuid PrimaryLine { get; set; }

        /// <summary>Owner (user) of the line.</summary>
        public ATGuid ParentGuid { get; set; }

        /// <summary>Line is shown to other users.</summary>
        public bool PublicLine { get; set; }

        /// <summary>Kind of the line.</summary>
        public enumVirtualLineType VirtualLineType { get; set; }

        /// <summary>Who may open the line.</summary>
        public ATTVirtualLineOwnerOpenMode OwnerOpenMode { get; set; }

        /// <summary>Flags of the line.</summary>
        public ATTVirtualLineFlags VirtualLineFlags { get; set; }

        /// <summary>Behaviour when the line is in use.</summary>
        public ATTConflictUsedLines ConflictUsedLines { get; set; }

        /// <summary>Second open by the same user on the same computer.</summary>
        public ATTConflictVirtualLineOpen ConflictOpenLocalSameUser { get; set; }

        /// <summary>Second open by the same user elsewhere.</summary>
        public ATTConflictVirtualLineOpen ConflictOpenSameUser { get; set; }

        /// <summary>Open by another user on the same computer.</summary>
        public ATTConflictVirtualLineOpen ConflictOpenLocalOtherUser { get; set; }

        /// <summary>Open by another user elsewhere.</summary>
        public ATTConflictVirtualLineOpen ConflictOpenOtherUser { get; set; }

        /// <summary>Sets the given flags.</summary>
        public void AddFlags(ATTVirtualLineFlags a_flags)
        {
            VirtualLineFlags |= a_flags;
        }

        /// <summary>Clears the given flags.</summary>
        public void RemoveFlags(ATTVirtualLineFlags a_flags)
        {
            VirtualLineFlags &= ~a_flags;
        }

        /// <summary>True when all given flags are set.</summary>
        public bool HasFlags(ATTVirtualLineFlags a_flags)
        {
            return (VirtualLineFlags & a_flags) == a_flags;
        }
    }
}
