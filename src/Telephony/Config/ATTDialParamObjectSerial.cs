using System;

using CALBEREL.Atlas.Directory;

namespace CALBEREL.Atlas.Telephony.Config
{
    /// <summary>
    /// Dialling rules of a trunk: country, area and home number, trunk access codes and the length
    /// of internal numbers. An empty home number marks a mobile dial param.
    /// </summary>
    public class ATTDialParamObjectSerial : ATTConfigObjectSerial
    {
        /// <summary>
        /// Creates an empty dial param.
        /// </summary>
        public ATTDialParamObjectSerial(ATGuid a_guid, DateTime a_modifyTimeStamp)
            : base(a_guid, a_modifyTimeStamp)
        {
            CountryCode = string.Empty;
            AreaCode = string.Empty;
            HomeNumber = string.Empty;
            TrkAccessCode = string.Empty;
            TrkAccessCodePrivate = string.Empty;
            VarConfig = new ATStringDictionary();
        }

        /// <summary>Country code without prefix, e.g. "49".</summary>
        public string CountryCode { get; set; }

        /// <summary>Area code without the national prefix.</summary>
        public string AreaCode { get; set; }

        /// <summary>Main number of the trunk; empty for mobile.</summary>
        public string HomeNumber { get; set; }

        /// <summary>Code dialled to reach the public network.</summary>
        public string TrkAccessCode { get; set; }

        /// <summary>Code dialled to reach the public network for private calls.</summary>
        public string TrkAccessCodePrivate { get; set; }

        /// <summary>Number of digits of internal numbers.</summary>
        public int InternalCnoLength { get; set; }

        /// <summary>Strip the trunk access code from incoming numbers.</summary>
        public bool StripTrkAccessCodeInc { get; set; }

        /// <summary>Strip the trunk access code from outgoing numbers.</summary>
        public bool StripTrkAccessCodeOut { get; set; }

        /// <summary>Further settings, key to value.</summary>
        public ATStringDictionary VarConfig { get; private set; }

        /// <summary>Trunk address in canonical form, e.g. "+49 (89) 1234".</summary>
        public string LineAddressTrk
        {
            get { return ATTConfigStore.FormatTrunkAddress(this); }
        }

        /// <summary>
        /// Builds the directory object (class calberelAtlasDialParam) the dial param listing reads.
        /// </summary>
        public override ATDirectoryObject ToDirectoryObject()
        {
            ATDirectoryObject l_object = new ATDirectoryObject("calberelAtlasDialParam", Guid, ATTConfigStore.DialParamContainerGuid, Name, string.Empty);
            l_object.Properties.Add("calberelAtlasDialParam_Computer", string.Empty);
            l_object.Properties.Add("calberelAtlasDialParam_LineAddress", LineAddressTrk);
            l_object.Properties.Add("calberelAtlasDialParam_HomeNumber", HomeNumber);
            return l_object;
        }

        internal override ATTConfigObjectSerial Clone()
        {
            ATTDialParamObjectSerial l_copy = (ATTDialParamObjectSerial)base.Clone();
            l_copy.VarConfig = CopyVarConfig(VarConfig);
            return l_copy;
        }
    }
}
