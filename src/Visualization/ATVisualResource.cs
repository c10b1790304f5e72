namespace CALBEREL.Atlas.Visualization
{
    /// <summary>
    /// A listed object with its texts, container, type, action manager and data.
    /// </summary>
    public class ATVisualResource : IATVisualObject
    {
        /// <summary>
        /// Resource with its data.
        /// </summary>
        public ATVisualResource(string a_displayName, string a_description, string a_parentID, string a_id, string a_objectType, IATVisualActionManager a_actionManager, object a_objectData = null)
        {
            DisplayName = a_displayName;
            Description = a_description;
            ParentID = a_parentID;
            ID = a_id;
            ObjectType = a_objectType;
            ActionManager = a_actionManager;
            ObjectData = a_objectData;
        }

        /// <summary>
        /// Text of the object.
        /// </summary>
        public string DisplayName { get; set; }

        /// <summary>
        /// Description of the object.
        /// </summary>
        public string Description { get; set; }

        /// <summary>
        /// ID of the object's container.
        /// </summary>
        public string ParentID { get; set; }

        /// <summary>
        /// ID of the object.
        /// </summary>
        public string ID { get; set; }

        /// <summary>
        /// Type string of the object.
        /// </summary>
        public string ObjectType { get; set; }

        /// <summary>
        /// Manager of the actions on the object.
        /// </summary>
        public IATVisualActionManager ActionManager { get; set; }

        /// <summary>
        /// Data the client shows for the object.
        /// </summary>
        public object ObjectData { get; set; }

        /// <summary>
        /// A copy of the resource (the data object is shared).
        /// </summary>
        public ATVisualResource Clone()
        {
            return (ATVisualResource)MemberwiseClone();
        }
    }
}
