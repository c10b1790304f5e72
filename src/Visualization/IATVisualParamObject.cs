namespace CALBEREL.Atlas.Visualization
{
    /// <summary>
    /// Marker of the objects passed to and returned from visual actions.
    /// </summary>
    public interface IATVisualParamObject
    {
    }
}
