namespace CALBEREL.Atlas.Visualization.Config.Telephony
{
    /// <summary>Data of a listed line.</summary>
    public class CFGLineData
    {
        /// <summary>Entry with address, PBX, dial parameters and console identification.</summary>
        public CFGLineData(string a_lineAddress, string a_pbxName, bool a_isTapi, string a_dialParamName, string a_consoleIdentification)
        {
            LineAddress = a_lineAddress;
            PbxName = a_pbxName;
            IsTapi = a_isTapi;
            DialParamName = a_dialParamName;
            ConsoleIdentification = a_consoleIdentification;
        }

        /// <summary>Complete call number of the line.</summary>
        public string LineAddress { get; set; }
        /// <summary>Name of the PBX.</summary>
        public string PbxName { get; set; }
        /// <summary>True when the PBX is a TAPI PBX.</summary>
        public bool IsTapi { get; set; }
        /// <summary>Name of the dial parameters.</summary>
        public string DialParamName { get; set; }
        /// <summary>Console identification of the line.</summary>
        public string ConsoleIdentification { get; set; }
        /// <summary>Current state; set by the state refresh.</summary>
        public CFGTelLineStateInfo StateInfo { get; set; }
    }
}
