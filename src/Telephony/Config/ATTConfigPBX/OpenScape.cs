namespace CALBEREL.Atlas.Telephony.Config.ATTConfigPBX
{
    /// <summary>
    /// Settings of an OpenScape PBX.
    /// </summary>
    public class OpenScape : ATTConfigPBXBase
    {
        /// <summary>
        /// Wraps the settings of the PBX.
        /// </summary>
        public OpenScape(ATTPBXObjectSerial a_pbx)
            : base(a_pbx)
        {
        }
    }
}
