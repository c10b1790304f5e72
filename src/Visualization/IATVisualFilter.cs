namespace CALBEREL.Atlas.Visualization
{
    /// <summary>
    /// A filter on a container's objects.
    /// </summary>
    public interface IATVisualFilter
    {
        /// <summary>
        /// Object type the filter is for.
        /// </summary>
        string ObjectType { get; }

        /// <summary>
        /// The elements of the filter.
        /// </summary>
        IATVisualFilterElement[] GetFilterElements();
    }
}
