namespace CALBEREL.Atlas.Visualization.Config.Telephony
{
    /// <summary>Result object carrying a list (a DataSet or a dictionary).</summary>
    public class CFGResourceListResultParm : ATVisualParamObject
    {
        /// <summary>Result with the given list.</summary>
        public CFGResourceListResultParm(object a_resourceList)
        {
            ResourceList = a_resourceList;
        }

        /// <summary>The list.</summary>
        public object ResourceList { get; set; }
    }
}
