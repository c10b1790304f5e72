using System.Collections.Generic;

namespace CALBEREL.Atlas.Visualization
{
    /// <summary>
    /// A list of resources.
    /// </summary>
    public class ATVisualResourceCollection : List<ATVisualResource>
    {
    }
}
