namespace CALBEREL.Atlas.Visualization.Config.Log
{
    /// <summary>Access to the PBX (CTI context) entries of the log explorer.</summary>
    public interface ICFGCTILogExplorer
    {
        /// <summary>All PBX entries the log explorer shows.</summary>
        IATVisualResourceContainer GetPBXContextList();
    }
}
