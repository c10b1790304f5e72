namespace CALBEREL.Atlas.Telephony.Config.ATTConfigPBX
{
    /// <summary>
    /// Settings of an OpenScape Office PBX.
    /// </summary>
    public class OpenScapeOffice : ATTConfigPBXBase
    {
        /// <summary>
        /// Wraps the settings of the PBX.
        /// </summary>
        public OpenScapeOffice(ATTPBXObjectSerial a_pbx)
            : base(a_pbx)
        {
        }
    }
}
