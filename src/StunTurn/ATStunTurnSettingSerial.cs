using System;
using System.Collections.Generic;
using CALBEREL.Atlas.Config;

namespace CALBEREL.Atlas.StunTurn
{
    /// <summary>
    /// One STUN/TURN server entry.
    /// </summary>
    public class ATStunTurnSettingSerial
    {
        private Dictionary<string, string> m_settings = new Dictionary<string, string>();

        /// <summary>
        /// Creates an entry of the given kind; a null or empty GUID makes a new entry.
        /// </summary>
        public ATStunTurnSettingSerial(ATStunTurnType a_type, ATGuid? a_guid)
        {
            Type = a_type;
            Guid = a_guid ?? ATGuid.Empty;
        }

        /// <summary>
        /// The provider relays' service addresses (setting "StunTurn.ItccProviderApi").
        /// </summary>
        public static IReadOnlyDictionary<ATStunTurnType, Tuple<string>> ProviderApis
        {
            get
            {
                return new Dictionary<ATStunTurnType, Tuple<string>>
                {
                    { ATStunTurnType.Itcc, Tuple.Create(ATConfigFile.GetValue("StunTurn.ItccProviderApi", string.Empty)) }
                };
            }
        }

        /// <summary>The entry's GUID.</summary>
        public ATGuid Guid { get; internal set; }

        /// <summary>The kind of server.</summary>
        public ATStunTurnType Type { get; }

        /// <summary>The name.</summary>
        public string Name { get; set; }

        /// <summary>True when the server is used.</summary>
        public bool Enabled { get; set; }

        /// <summary>Remarks.</summary>
        public string Description { get; set; }

        /// <summary>The user name (the ident for provider relays).</summary>
        public string UserName { get; set; }

        /// <summary>The password (the secret token for provider relays).</summary>
        public string Password { get; set; }

        /// <summary>The server URI (STUN and TURN servers).</summary>
        public string Uri { get; set; }

        /// <summary>
        /// Sets a provider-specific setting.
        /// </summary>
        public void SetSetting(string a_key, string a_value)
        {
            m_settings[a_key] = a_value;
        }

        /// <summary>
        /// A provider-specific setting, or a_default when it is not set.
        /// </summary>
        public string GetSetting(string a_key, string a_default)
        {
            return m_settings.TryGetValue(a_key, out string l_value) ? l_value : a_default;
        }

        /// <summary>
        /// The server URI parsed, or null when it is none.
        /// </summary>
        public ATUri ToStunTurnUri()
        {
            return ATUri.TryParse(Uri, out ATUri l_uri) ? l_uri : null;
        }

        /// <summary>
        /// Returns a copy.
        /// </summary>
        public ATStunTurnSettingSerial Clone()
        {
            var l_copy = (ATStunTurnSettingSerial)MemberwiseClone();
            l_copy.m_settings = new Dictionary<string, string>(m_settings);
            return l_copy;
        }
    }
}
