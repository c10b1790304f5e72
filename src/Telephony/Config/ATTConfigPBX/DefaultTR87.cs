namespace CALBEREL.Atlas.Telephony.Config.ATTConfigPBX
{
    /// <summary>
    /// Settings of a CSTA (TR/87) PBX.
    /// </summary>
    public class DefaultTR87 : ATTConfigPBXBase
    {
        /// <summary>
        /// Wraps the settings of the PBX.
        /// </summary>
        public DefaultTR87(ATTPBXObjectSerial a_pbx)
            : base(a_pbx)
        {
        }
    }
}
