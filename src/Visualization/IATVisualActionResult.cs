using CALBEREL.Atlas.Visualization.ATVisualServices;

namespace CALBEREL.Atlas.Visualization
{
    /// <summary>
    /// Result of an action run: its kind and the object it carries (or null).
    /// </summary>
    public interface IATVisualActionResult
    {
        /// <summary>
        /// Kind of the result.
        /// </summary>
        EnActionResult Result { get; }

        /// <summary>
        /// Object the result carries: data, an error or null.
        /// </summary>
        IATVisualParamObject Param { get; }
    }
}
