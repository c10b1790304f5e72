using CALBEREL.Atlas.Visualization.ATVisualServices;

namespace CALBEREL.Atlas.Visualization
{
    /// <summary>
    /// A failed run; carries the error object.
    /// </summary>
    public class ATVisualActionResultError : IATVisualActionResult
    {
        /// <summary>
        /// Result carrying no object.
        /// </summary>
        public ATVisualActionResultError()
        {
        }

        /// <summary>
        /// Result carrying the given object.
        /// </summary>
        public ATVisualActionResultError(IATVisualParamObject a_param)
        {
            Param = a_param;
        }

        /// <summary>
        /// EnActionResult.Error.
        /// </summary>
        public EnActionResult Result
        {
            get { return EnActionResult.Error; }
        }

        /// <summary>
        /// The carried object or null.
        /// </summary>
        public IATVisualParamObject Param { get; }
    }
}
