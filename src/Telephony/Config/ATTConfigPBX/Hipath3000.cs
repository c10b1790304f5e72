namespace CALBEREL.Atlas.Telephony.Config.ATTConfigPBX
{
    /// <summary>
    /// Settings of an OpenStage (Hipath 3000) PBX.
    /// </summary>
    public class Hipath3000 : ATTConfigPBXBase
    {
        /// <summary>
        /// Wraps the settings of the PBX.
        /// </summary>
        public Hipath3000(ATTPBXObjectSerial a_pbx)
            : base(a_pbx)
        {
        }
    }
}
