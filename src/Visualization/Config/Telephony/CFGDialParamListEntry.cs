namespace CALBEREL.Atlas.Visualization.Config.Telephony
{
    /// <summary>Dial parameters in a selection list.</summary>
    public class CFGDialParamListEntry
    {
        /// <summary>Entry with name and trunk address.</summary>
        public CFGDialParamListEntry(string a_name, string a_lineAddressTrk)
        {
            Name = a_name;
            LineAddressTrk = a_lineAddressTrk;
        }

        /// <summary>Name.</summary>
        public string Name { get; set; }
        /// <summary>Trunk address.</summary>
        public string LineAddressTrk { get; set; }
    }
}
