using System;

using CALBEREL.Atlas.Directory;

namespace CALBEREL.Atlas.Telephony.Config
{
    /// <summary>
    /// Base of every stored telephony configuration object: Guid, name and time of the last change.
    /// </summary>
    public class ATTConfigObjectSerial
    {
        /// <summary>
        /// Creates the object; an empty Guid marks an object that is not stored yet.
        /// </summary>
        public ATTConfigObjectSerial(ATGuid a_guid, DateTime a_modifyTimeStamp)
        {
            Guid = a_guid;
            ModifyTimeStamp = a_modifyTimeStamp;
            Name = string.Empty;
        }

        /// <summary>
        /// Guid of the object; the store assigns it on create.
        /// </summary>
        public ATGuid Guid { get; internal set; }

        /// <summary>
        /// Display name.
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// Time of the last change; the store sets it on create and modify.
        /// </summary>
        public DateTime ModifyTimeStamp { get; set; }

        /// <summary>
        /// Builds the directory object the listing code reads for this object.
        /// </summary>
        public virtual ATDirectoryObject ToDirectoryObject()
        {
            return new ATDirectoryObject("calberelAtlasConfigObject", Guid, ATGuid.Empty, Name, string.Empty);
        }

        /// <summary>
        /// Returns an independent copy; the derived classes copy their collections.
        /// </summary>
        internal virtual ATTConfigObjectSerial Clone()
        {
            return (ATTConfigObjectSerial)MemberwiseClone();
        }

        /// <summary>
        /// Copies a var-config dictionary.
        /// </summary>
        internal static ATStringDictionary CopyVarConfig(ATStringDictionary a_source)
        {
            ATStringDictionary l_copy = new ATStringDictionary();
            if (a_source != null)
            {
                foreach (string l_key in a_source.Keys)
                {
                    l_copy.Add(l_key, a_source[l_key]);
                }
            }
            return l_copy;
        }

        /// <summary>
        /// Reads a var-config value as int; a missing or non-numeric value gives the default.
        /// </summary>
        internal static int ReadInt(ATStringDictionary a_varConfig, string a_key, int a_default)
        {
            int l_value;
            if (a_varConfig != null && a_varConfig.ContainsKey(a_key) && int.TryParse(a_varConfig[a_key], System.Globalization.NumberStyles.Integer, System.Globalization.CultureInfo.InvariantCulture, out l_value))
            {
                return l_value;
            }
            return a_default;
        }

        /// <summary>
        /// Reads a var-config value as bool ("1"/"0" or "true"/"false"); anything else gives the
        /// default.
        /// </summary>
        internal static bool ReadBool(ATStringDictionary a_varConfig, string a_key, bool a_default)
        {
            if (a_varConfig == null || !a_varConfig.ContainsKey(a_key) || a_varConfig[a_key] == null)
            {
                return a_default;
            }
            string l_value = a_varConfig[a_key].Trim();
            if (l_value == "1" || l_value.Equals("true", StringComparison.OrdinalIgnoreCase))
            {
                return true;
            }
            if (l_value == "0" || l_value.Equals("false", StringComparison.OrdinalIgnoreCase))
            {
                return false;
            }
            return a_default;
        }
    }
}
