using CALBEREL.Atlas.Visualization.Config.User;

namespace CALBEREL.Atlas.Visualization.Config.Telephony
{
    /// <summary>Parameter object for formatting line names: the lines and, optionally, the user they belong to.</summary>
    public class CFGVirtualLineFormatNameParm : ATVisualParamObject
    {
        /// <summary>User whose names go into the line names; null formats from the lines alone.</summary>
        public CFGUser User { get; set; }
        /// <summary>The lines to format.</summary>
        public CFGVirtualLineCollectionParam VirtualLineCollection { get; set; } = new CFGVirtualLineCollectionParam(null, false);
    }
}
