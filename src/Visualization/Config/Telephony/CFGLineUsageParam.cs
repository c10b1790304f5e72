using System.Data;

namespace CALBEREL.Atlas.Visualization.Config.Telephony
{
    /// <summary>Parameter object of the line usage: the line's addresses and its users.</summary>
    public class CFGLineUsageParam : ATVisualParamObject
    {
        /// <summary>Usage with line address, trunk address, extension and the users table.</summary>
        public CFGLineUsageParam(string a_lineAddress, string a_lineAddressTrk, string a_lineAddressCmp, DataSet a_userOfLine)
        {
            LineAddress = a_lineAddress;
            LineAddressTrk = a_lineAddressTrk;
            LineAddressCmp = a_lineAddressCmp;
            UserOfLine = a_userOfLine;
        }

        /// <summary>Line address.</summary>
        public string LineAddress { get; set; }
        /// <summary>Trunk address.</summary>
        public string LineAddressTrk { get; set; }
        /// <summary>Extension (DID).</summary>
        public string LineAddressCmp { get; set; }
        /// <summary>
        /// Complete call number as the line address shows it: trunk address and extension joined by "-", by a
        /// blank after a mobile trunk (ending in the area code's parenthesis), e.g. "+49 (89) 1234-100".
        /// </summary>
        public string CallNumberComplete
        {
            get
            {
                string l_trk = LineAddressTrk ?? string.Empty, l_cmp = LineAddressCmp ?? string.Empty;
                return l_trk.Length == 0 || l_cmp.Length == 0 ? l_trk + l_cmp : l_trk + (l_trk.EndsWith(")") ? " " : "-") + l_cmp;
            }
        }
        /// <summary>Users of the line (table "UsersOfLine").</summary>
        public DataSet UserOfLine { get; set; }
    }
}
