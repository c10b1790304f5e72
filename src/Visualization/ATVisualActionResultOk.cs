using CALBEREL.Atlas.Visualization.ATVisualServices;

namespace CALBEREL.Atlas.Visualization
{
    /// <summary>
    /// A successful run.
    /// </summary>
    public class ATVisualActionResultOk : IATVisualActionResult
    {
        /// <summary>
        /// Result carrying no object.
        /// </summary>
        public ATVisualActionResultOk()
        {
        }

        /// <summary>
        /// Result carrying the given object.
        /// </summary>
        public ATVisualActionResultOk(IATVisualParamObject a_param)
        {
            Param = a_param;
        }

        /// <summary>
        /// EnActionResult.Ok.
        /// </summary>
        public EnActionResult Result
        {
            get { return EnActionResult.Ok; }
        }

        /// <summary>
        /// The carried object or null.
        /// </summary>
        public IATVisualParamObject Param { get; }
    }
}
