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
        /// <summary>Complete call number as the line address shows it (see CFGLineDiagnosticParam.JoinCallNumber).</summary>
        public string CallNumberComplete
        {
            get { return CFGLineDiagnosticParam.JoinCallNumber(LineAddressTrk, LineAddressCmp); }
        }
        /// <summary>Users of the line (table "UsersOfLine").</summary>
        public DataSet UserOfLine { get; set; }
    }
}
