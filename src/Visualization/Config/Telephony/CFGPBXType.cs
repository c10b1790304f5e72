namespace CALBEREL.Atlas.Visualization.Config.Telephony
{
    /// <summary>Type information of a listed PBX.</summary>
    public class CFGPBXType
    {
        /// <summary>Display name of the PBX type.</summary>
        public string Name { get; set; }
        /// <summary>True for a FreeSwitch PBX.</summary>
        public bool IsFreeSwitch { get; set; }
        /// <summary>True for a FreeSwitch gateway.</summary>
        public bool IsFreeSwitchGateway { get; set; }
        /// <summary>True for an MXP PBX.</summary>
        public bool IsMXP { get; set; }
        /// <summary>True for a TAPI PBX.</summary>
        public bool IsTapi { get; set; }
    }
}
