namespace CALBEREL.Atlas.Visualization.Config.Log
{
    /// <summary>Access to the PBX (CTI context) entries of the log explorer.</summary>
    public interface ICFGCTILogExplorer
    {
        /// <summary>All PBX entries the log explorer shows.</summary>
        IATVisualResourceContainer GetPBXContextList();

        /// <summary>The entry of one PBX ("Log.PBX"), or null.</summary>
        IATVisualObject GetResource(string a_objectID, string a_objectType);
    }
}
