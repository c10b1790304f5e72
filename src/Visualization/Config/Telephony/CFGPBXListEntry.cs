using CALBEREL.Atlas.Telephony.Config;

namespace CALBEREL.Atlas.Visualization.Config.Telephony
{
    /// <summary>PBX in a selection list.</summary>
    public class CFGPBXListEntry
    {
        /// <summary>Entry with name, type and trunk address.</summary>
        public CFGPBXListEntry(string a_name, ATTPBXType a_pbxType, string a_lineAddressTrk)
        {
            Name = a_name;
            PBXType = a_pbxType;
            LineAddressTrk = a_lineAddressTrk;
        }

        /// <summary>Name.</summary>
        public string Name { get; set; }
        /// <summary>PBX type.</summary>
        public ATTPBXType PBXType { get; set; }
        /// <summary>Trunk address.</summary>
        public string LineAddressTrk { get; set; }
    }
}
