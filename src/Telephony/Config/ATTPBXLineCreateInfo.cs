namespace CALBEREL.Atlas.Telephony.Config
{
    /// <summary>
    /// A number range of a PBX from which lines are created, with the dial param and line setting
    /// the created lines get.
    /// </summary>
    public class ATTPBXLineCreateInfo
    {
        /// <summary>
        /// Creates the range from its first and last number.
        /// </summary>
        public ATTPBXLineCreateInfo(string a_firstNumber, string a_lastNumber)
        {
            FirstNumber = a_firstNumber ?? string.Empty;
            LastNumber = a_lastNumber ?? string.Empty;
            DialParamGuid = ATGuid.Empty;
            PBXLineVarConfigGuid = ATGuid.Empty;
        }

        /// <summary>First number of the range.</summary>
        public string FirstNumber { get; private set; }

        /// <summary>Last number of the range.</summary>
        public string LastNumber { get; private set; }

        /// <summary>Dial param of the created lines; empty means the PBX's.</summary>
        public ATGuid DialParamGuid { get; set; }

        /// <summary>Line setting of the created lines.</summary>
        public ATGuid PBXLineVarConfigGuid { get; set; }

        internal ATTPBXLineCreateInfo Clone()
        {
            return (ATTPBXLineCreateInfo)MemberwiseClone();
        }
    }
}
