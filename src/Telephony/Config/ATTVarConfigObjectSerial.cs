using System;

namespace CALBEREL.Atlas.Telephony.Config
{
    /// <summary>
    /// A named set of line settings of a PBX (its lines refer to it by Guid).
    /// </summary>
    public class ATTVarConfigObjectSerial : ATTConfigObjectSerial
    {
        /// <summary>
        /// Creates an empty line setting.
        /// </summary>
        public ATTVarConfigObjectSerial(ATGuid a_guid, DateTime a_modifyTimeStamp)
            : base(a_guid, a_modifyTimeStamp)
        {
            Description = string.Empty;
            VarConfig = new ATStringDictionary();
        }

        /// <summary>
        /// Description of the line setting.
        /// </summary>
        public string Description { get; set; }

        /// <summary>
        /// The settings, key to value.
        /// </summary>
        public ATStringDictionary VarConfig { get; private set; }

        internal override ATTConfigObjectSerial Clone()
        {
            ATTVarConfigObjectSerial l_copy = (ATTVarConfigObjectSerial)base.Clone();
            l_copy.VarConfig = CopyVarConfig(VarConfig);
            return l_copy;
        }
    }
}
