using System.Collections.Specialized;
using System.Linq;

namespace CALBEREL.Atlas.Visualization.Config.Telephony
{
    /// <summary>Parameter object with the virtual lines of a user and the lines to remove.</summary>
    public class CFGVirtualLineCollectionParam : ATVisualParamObject
    {
        /// <summary>Collection of the given lines (Guid to CFGVirtualLineParm).</summary>
        public CFGVirtualLineCollectionParam(ListDictionary a_virtualLines, bool a_hasDefaultLine)
        {
            VirtualLines = a_virtualLines ?? new ListDictionary();
            HasDefaultLine = a_hasDefaultLine;
        }

        /// <summary>The lines (Guid to CFGVirtualLineParm).</summary>
        public ListDictionary VirtualLines { get; set; }
        /// <summary>Lines to remove (Guid to CFGVirtualLineParm).</summary>
        public ListDictionary RemovedLines { get; set; } = new ListDictionary();
        /// <summary>True when a virtual-based user phone is the first child.</summary>
        public bool HasDefaultLine { get; set; }
        /// <summary>True when the primary line follows the user's number.</summary>
        public bool SyncUserNumber { get; set; }
        /// <summary>True when the primary line is a user line and may be dynamic.</summary>
        public bool DynamicPrimaryLine { get; set; }
        /// <summary>True when the number of the primary line was changed.</summary>
        public bool PrimaryLineNumberChanged { get; set; }
        /// <summary>True when the primary line was picked from the list.</summary>
        public bool PrimaryLineChooseOverList { get; set; }

        /// <summary>The line with the lowest ChildIndex (the primary line), or null.</summary>
        public CFGVirtualLineParm GetPrimaryVirtualLine()
        {
            return VirtualLines.Values.Cast<CFGVirtualLineParm>().OrderBy(l => l.ChildIndex).FirstOrDefault();
        }

        /// <summary>Sets the line under its Guid; a line without Guid is added under a key of its own.</summary>
        public void SetVirtualLine(CFGVirtualLineParm a_line)
        {
            VirtualLines[a_line.Guid.IsEmptyGuid ? ATGuid.NewGuid() : a_line.Guid] = a_line;
        }
    }
}
