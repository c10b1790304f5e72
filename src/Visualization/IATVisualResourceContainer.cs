using System.Collections.Generic;

namespace CALBEREL.Atlas.Visualization
{
    /// <summary>
    /// A container of listed objects.
    /// </summary>
    public interface IATVisualResourceContainer : IEnumerable<IATVisualObject>
    {
        /// <summary>
        /// The contained resources.
        /// </summary>
        ATVisualResourceCollection Resources { get; }
    }
}
