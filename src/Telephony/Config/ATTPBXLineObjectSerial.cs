using System;

using CALBEREL.Atlas.Directory;

namespace CALBEREL.Atlas.Telephony.Config
{
    /// <summary>
    /// A line of a PBX: its number (DID), dial param, line setting and var-config settings.
    /// </summary>
    public class ATTPBXLineObjectSerial : ATTConfigObjectSerial
    {
        /// <summary>
        /// Creates an empty line object.
        /// </summary>
        public ATTPBXLineObjectSerial(ATGuid a_guid, DateTime a_modifyTimeStamp)
            : base(a_guid, a_modifyTimeStamp)
        {
            LineAddressDID = string.Empty;
            PBXGuid = ATGuid.Empty;
            DialParamGuid = ATGuid.Empty;
            PBXLineVarConfigGuid = ATGuid.Empty;
            Computer = string.Empty;
            Enabled = true;
            VarConfig = new ATStringDictionary();
        }

        /// <summary>Number of the line within its trunk.</summary>
        public string LineAddressDID { get; set; }

        /// <summary>PBX the line belongs to.</summary>
        public ATGuid PBXGuid { get; set; }

        /// <summary>Dial param of the line; empty means the PBX's.</summary>
        public ATGuid DialParamGuid { get; set; }

        /// <summary>Line setting of the PBX the line uses.</summary>
        public ATGuid PBXLineVarConfigGuid { get; set; }

        /// <summary>Computer the line is bound to.</summary>
        public string Computer { get; set; }

        /// <summary>False when the line is deactivated.</summary>
        public bool Enabled { get; set; }

        /// <summary>Settings of the line, key to value.</summary>
        public ATStringDictionary VarConfig { get; private set; }

        /// <summary>Trunk address: the line's dial param, else the PBX's.</summary>
        public string LineAddressTrk
        {
            get { return ATTConfigStore.Instance.GetLineTrunkAddress(DialParamGuid, PBXGuid); }
        }

        /// <summary>Full address: trunk address and DID.</summary>
        public string LineAddress
        {
            get { return ATTConfigStore.Instance.GetLineAddress(DialParamGuid, PBXGuid, LineAddressDID); }
        }

        /// <summary>
        /// Reads a setting as bool ("1"/"0"); a missing value gives the default.
        /// </summary>
        public bool GetVarConfigBool(string a_key, bool a_default)
        {
            return ReadBool(VarConfig, a_key, a_default);
        }

        /// <summary>
        /// Reads a setting as int; a missing or non-numeric value gives the default.
        /// </summary>
        public int GetVarConfigInt(string a_key, int a_default)
        {
            return ReadInt(VarConfig, a_key, a_default);
        }

        /// <summary>
        /// Builds the directory object (class calberelAtlasPBXLine) the line listing reads; the
        /// settings are a flat key/value list.
        /// </summary>
        public override ATDirectoryObject ToDirectoryObject()
        {
            ATDirectoryObject l_object = new ATDirectoryObject("calberelAtlasPBXLine", Guid, ATTConfigStore.LineContainerGuid, Name, LineAddressDID);
            l_object.Properties.Add("calberelAtlasPBXLine_PBXGuid", PBXGuid.ToString());
            l_object.Properties.Add("calberelAtlasPBXLine_DialParamGuid", DialParamGuid.ToString());
            string[] l_values = new string[VarConfig.Count * 2];
            int l_index = 0;
            foreach (string l_key in VarConfig.Keys)
            {
                l_values[l_index++] = l_key;
                l_values[l_index++] = VarConfig[l_key];
            }
            l_object.Properties.Add("calberelAtlasPBXLine_VarConfig", l_values);
            return l_object;
        }

        internal override ATTConfigObjectSerial Clone()
        {
            ATTPBXLineObjectSerial l_copy = (ATTPBXLineObjectSerial)base.Clone();
            l_copy.VarConfig = CopyVarConfig(VarConfig);
            return l_copy;
        }
    }
}
