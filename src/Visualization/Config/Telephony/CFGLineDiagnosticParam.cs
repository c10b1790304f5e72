namespace CALBEREL.Atlas.Visualization.Config.Telephony
{
    /// <summary>Parameter object of the line diagnostic: state, refresh, reopen and test.</summary>
    public class CFGLineDiagnosticParam : ATVisualParamObject
    {
        /// <summary>Diagnostic with state name, trunk address, extension and state description.</summary>
        public CFGLineDiagnosticParam(string a_stateName, string a_lineAddressTrk, string a_lineAddressCmp, string a_statusDescription)
        {
            StateName = a_stateName;
            LineAddressTrk = a_lineAddressTrk;
            LineAddressCmp = a_lineAddressCmp;
            StatusDescription = a_statusDescription;
        }

        /// <summary>Name reported with the state.</summary>
        public string StateName { get; set; }
        /// <summary>Trunk address.</summary>
        public string LineAddressTrk { get; set; }
        /// <summary>Extension (DID).</summary>
        public string LineAddressCmp { get; set; }
        /// <summary>Complete call number as the line address shows it (see JoinCallNumber).</summary>
        public string CallNumberComplete
        {
            get { return JoinCallNumber(LineAddressTrk, LineAddressCmp); }
        }
        /// <summary>State description.</summary>
        public string StatusDescription { get; set; }
        /// <summary>True asks for a fresh state.</summary>
        public bool RefreshStatusInfo { get; set; }
        /// <summary>True asks to reopen the line.</summary>
        public bool ReopenLine { get; set; }
        /// <summary>True asks to test the line.</summary>
        public bool TestLine { get; set; }
        /// <summary>True while a reopen or test runs.</summary>
        public bool ActionRunning { get; set; }

        /// <summary>
        /// Complete call number as the line address shows it: trunk address and extension joined by "-", by a
        /// blank after a mobile trunk (ending in the area code's parenthesis), e.g. "+49 (89) 1234-100".
        /// </summary>
        internal static string JoinCallNumber(string a_lineAddressTrk, string a_lineAddressCmp)
        {
            string l_trk = a_lineAddressTrk ?? string.Empty, l_cmp = a_lineAddressCmp ?? string.Empty;
            return l_trk.Length == 0 || l_cmp.Length == 0 ? l_trk + l_cmp : l_trk + (l_trk.EndsWith(")") ? " " : "-") + l_cmp;
        }
    }
}
