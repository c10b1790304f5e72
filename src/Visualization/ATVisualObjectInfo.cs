namespace CALBEREL.Atlas.Visualization
{
    /// <summary>
    /// One selected object of a multi-selection: its ID and its container's ID.
    /// </summary>
    public class ATVisualObjectInfo
    {
        /// <summary>
        /// Info of one selected object.
        /// </summary>
        public ATVisualObjectInfo(string a_id, string a_parentID)
        {
            ID = a_id;
            ParentID = a_parentID;
        }

        /// <summary>
        /// ID of the object.
        /// </summary>
        public string ID { get; }

        /// <summary>
        /// ID of the object's container.
        /// </summary>
        public string ParentID { get; }
    }
}
