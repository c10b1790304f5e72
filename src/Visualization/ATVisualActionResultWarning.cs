using CALBEREL.Atlas.Visualization.ATVisualServices;

namespace CALBEREL.Atlas.Visualization
{
    /// <summary>
    /// A run that succeeded with a warning.
    /// </summary>
    public class ATVisualActionResultWarning : IATVisualActionResult
    {
        /// <summary>
        /// Result carrying the given object.
        /// </summary>
        public ATVisualActionResultWarning(IATVisualParamObject a_param)
        {
            Param = a_param;
        }

        /// <summary>
        /// EnActionResult.Warning.
        /// </summary>
        public EnActionResult Result
        {
            get { return EnActionResult.Warning; }
        }

        /// <summary>
        /// The carried object or null.
        /// </summary>
        public IATVisualParamObject Param { get; }
    }
}
