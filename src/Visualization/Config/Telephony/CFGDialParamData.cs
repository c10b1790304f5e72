namespace CALBEREL.Atlas.Visualization.Config.Telephony
{
    /// <summary>Data of listed dial parameters.</summary>
    public class CFGDialParamData
    {
        /// <summary>Entry with computer, line address, home number, internal number length and strip rules.</summary>
        public CFGDialParamData(string a_computer, string a_lineAddress, string a_homeNumber, int a_internalNumberLength, string a_stripTrkAccessCode)
        {
            Computer = a_computer;
            LineAddress = a_lineAddress;
            HomeNumber = a_homeNumber;
            InternalNumberLength = a_internalNumberLength;
            StripTrkAccessCode = a_stripTrkAccessCode;
        }

        /// <summary>Computer.</summary>
        public string Computer { get; set; }
        /// <summary>Line address.</summary>
        public string LineAddress { get; set; }
        /// <summary>Home number.</summary>
        public string HomeNumber { get; set; }
        /// <summary>Length of internal numbers.</summary>
        public int InternalNumberLength { get; set; }
        /// <summary>Where the trunk access code is stripped, as text.</summary>
        public string StripTrkAccessCode { get; set; }
    }
}
