namespace CALBEREL.Atlas.Visualization
{
    /// <summary>
    /// An object the client lists: its ID, type and data.
    /// </summary>
    public interface IATVisualObject
    {
        /// <summary>
        /// ID of the object.
        /// </summary>
        string ID { get; }

        /// <summary>
        /// Type string of the object.
        /// </summary>
        string ObjectType { get; }

        /// <summary>
        /// Data the client shows for the object.
        /// </summary>
        object ObjectData { get; }
    }
}
