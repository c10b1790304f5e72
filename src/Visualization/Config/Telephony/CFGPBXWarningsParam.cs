namespace CALBEREL.Atlas.Visualization.Config.Telephony
{
    /// <summary>Warning flags of the PBX families.</summary>
    public class CFGPBXWarningsParam : ATVisualParamObject
    {
        /// <summary>True when a FreeSwitch PBX is offline or lost its extension state.</summary>
        public bool FreeSwitchWarningsExist { get; set; }
        /// <summary>True when a mobile PBX is offline.</summary>
        public bool MobileWarningsExist { get; set; }
        /// <summary>True when another PBX is offline.</summary>
        public bool FixnetWarningsExist { get; set; }
    }
}
