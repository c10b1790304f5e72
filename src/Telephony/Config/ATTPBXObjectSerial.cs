using System;
using System.Collections.Generic;

using CALBEREL.Atlas.Directory;

namespace CALBEREL.Atlas.Telephony.Config
{
    /// <summary>
    /// A PBX connection: type, address, dial param, log settings, its var-config settings, the
    /// line settings of its lines and the number ranges lines are created from.
    /// </summary>
    public class ATTPBXObjectSerial : ATTConfigObjectSerial
    {
        /// <summary>
        /// Creates an empty PBX object.
        /// </summary>
        public ATTPBXObjectSerial(ATGuid a_guid, DateTime a_modifyTimeStamp)
            : base(a_guid, a_modifyTimeStamp)
        {
            Description = string.Empty;
            DialParamGuid = ATGuid.Empty;
            Enabled = true;
            LogMode = ATTPBXLogMode.Off;
            LogPath = string.Empty;
            PBXType = ATTPBXType.Any;
            HostIPAddress = string.Empty;
            VarConfig = new ATStringDictionary();
            PBXLineVarConfig = new ATArrayList();
            PBXLineCreateInfo = new List<ATTPBXLineCreateInfo>();
        }

        /// <summary>Description of the PBX.</summary>
        public string Description { get; set; }

        /// <summary>Dial param of the PBX; empty for none.</summary>
        public ATGuid DialParamGuid { get; set; }

        /// <summary>False when the PBX is deactivated.</summary>
        public bool Enabled { get; set; }

        /// <summary>CTI log level.</summary>
        public ATTPBXLogMode LogMode { get; set; }

        /// <summary>CTI log folder of this PBX; empty for the general one.</summary>
        public string LogPath { get; set; }

        /// <summary>Type of the PBX.</summary>
        public ATTPBXType PBXType { get; set; }

        /// <summary>Host (or SIP URI) the PBX is reached at.</summary>
        public string HostIPAddress { get; set; }

        /// <summary>Port the PBX is reached at.</summary>
        public int Port { get; set; }

        /// <summary>Settings of the PBX, key to value.</summary>
        public ATStringDictionary VarConfig { get; private set; }

        /// <summary>Line settings (ATTVarConfigObjectSerial items); edited in place.</summary>
        public ATArrayList PBXLineVarConfig { get; private set; }

        /// <summary>Number ranges lines are created from.</summary>
        public List<ATTPBXLineCreateInfo> PBXLineCreateInfo { get; private set; }

        /// <summary>Trunk address taken from the PBX's dial param.</summary>
        public string LineAddressTrk
        {
            get { return ATTConfigStore.Instance.GetTrunkAddress(DialParamGuid); }
        }

        /// <summary>
        /// Reads a setting as int; a missing or non-numeric value gives the default.
        /// </summary>
        public int GetVarConfigInt(string a_key, int a_default)
        {
            return ReadInt(VarConfig, a_key, a_default);
        }

        /// <summary>
        /// Builds the directory object (class calberelAtlasPBX) the PBX listing reads.
        /// </summary>
        public override ATDirectoryObject ToDirectoryObject()
        {
            ATDirectoryObject l_object = new ATDirectoryObject("calberelAtlasPBX", Guid, ATTConfigStore.PBXContainerGuid, Name, Description);
            l_object.Properties.Add("calberelAtlasPBX_DialParamGuid", DialParamGuid.ToString());
            l_object.Properties.Add("calberelAtlasPBX_PBXType", ((int)PBXType).ToString());
            return l_object;
        }

        internal override ATTConfigObjectSerial Clone()
        {
            ATTPBXObjectSerial l_copy = (ATTPBXObjectSerial)base.Clone();
            l_copy.VarConfig = CopyVarConfig(VarConfig);
            l_copy.PBXLineVarConfig = new ATArrayList();
            foreach (ATTVarConfigObjectSerial l_setting in PBXLineVarConfig)
            {
                l_copy.PBXLineVarConfig.Add(l_setting.Clone());
            }
            l_copy.PBXLineCreateInfo = new List<ATTPBXLineCreateInfo>();
            foreach (ATTPBXLineCreateInfo l_range in PBXLineCreateInfo)
            {
                l_copy.PBXLineCreateInfo.Add(l_range.Clone());
            }
            return l_copy;
        }
    }
}
