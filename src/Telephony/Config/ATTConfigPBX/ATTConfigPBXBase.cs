using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text.Json;

namespace CALBEREL.Atlas.Telephony.Config.ATTConfigPBX
{
    /// <summary>
    /// Typed view on a PBX's settings. VarConfig is the PBX's own dictionary; each typed
    /// property is a string-encoded key in it (host and port properties write the PBX's
    /// HostIPAddress and Port). Setting a property writes at once. Detach puts back the typed
    /// keys the PBX had at construction that were neither set nor are still present, so a value
    /// that was not set again (a masked password) survives a refill of VarConfig.
    /// </summary>
    public abstract class ATTConfigPBXBase
    {
        private static readonly JsonSerializerOptions s_json = new JsonSerializerOptions { IncludeFields = true };
        private readonly ATTPBXObjectSerial m_serial;
        private readonly Dictionary<string, string> m_snapshot = new Dictionary<string, string>();
        private readonly HashSet<string> m_written = new HashSet<string>();

        /// <summary>
        /// Wraps the PBX; a_keys are the typed keys of the wrapper.
        /// </summary>
        protected ATTConfigPBXBase(ATTPBXObjectSerial a_serial, params string[] a_keys)
        {
            if (a_serial == null)
            {
                throw new ArgumentNullException("a_serial");
            }
            m_serial = a_serial;
            foreach (string l_key in a_keys)
            {
                if (m_serial.VarConfig.ContainsKey(l_key))
                {
                    m_snapshot[l_key] = m_serial.VarConfig[l_key];
                }
            }
        }

        /// <summary>Settings of the PBX (the PBX's own dictionary).</summary>
        public ATStringDictionary VarConfig
        {
            get { return m_serial.VarConfig; }
        }

        /// <summary>Line settings of the PBX (the PBX's own list).</summary>
        public ATArrayList PBXLineVarConfig
        {
            get { return m_serial.PBXLineVarConfig; }
        }

        /// <summary>Guid of the PBX.</summary>
        public ATGuid Guid
        {
            get { return m_serial.Guid; }
        }

        /// <summary>Name of the PBX.</summary>
        public string Name
        {
            get { return m_serial.Name; }
        }

        /// <summary>False when the PBX is deactivated.</summary>
        public bool Enabled
        {
            get { return m_serial.Enabled; }
        }

        /// <summary>
        /// Puts back the typed keys dropped from VarConfig that were not set again.
        /// </summary>
        public void Detach()
        {
            foreach (KeyValuePair<string, string> l_entry in m_snapshot)
            {
                if (!m_written.Contains(l_entry.Key) && !VarConfig.ContainsKey(l_entry.Key))
                {
                    VarConfig.Add(l_entry.Key, l_entry.Value);
                }
            }
        }

        /// <summary>The PBX's host, written through.</summary>
        protected string SerialHost
        {
            get { return m_serial.HostIPAddress ?? string.Empty; }
            set { m_serial.HostIPAddress = value ?? string.Empty; }
        }

        /// <summary>The PBX's port, written through.</summary>
        protected int SerialPort
        {
            get { return m_serial.Port; }
            set { m_serial.Port = value; }
        }

        /// <summary>Reads a string key; missing gives the default.</summary>
        protected string GetString(string a_key, string a_default = "")
        {
            return VarConfig.ContainsKey(a_key) && VarConfig[a_key] != null ? VarConfig[a_key] : a_default;
        }

        /// <summary>Writes a string key (null as empty).</summary>
        protected void SetString(string a_key, string a_value)
        {
            VarConfig[a_key] = a_value ?? string.Empty;
            m_written.Add(a_key);
        }

        /// <summary>Reads an int key; missing or not a number gives the default.</summary>
        protected int GetInt(string a_key, int a_default = 0)
        {
            return ATTConfigObjectSerial.ReadInt(VarConfig, a_key, a_default);
        }

        /// <summary>Writes an int key.</summary>
        protected void SetInt(string a_key, int a_value)
        {
            SetString(a_key, a_value.ToString(CultureInfo.InvariantCulture));
        }

        /// <summary>Reads a bool key ("1"/"0"); missing gives the default.</summary>
        protected bool GetBool(string a_key, bool a_default = false)
        {
            return ATTConfigObjectSerial.ReadBool(VarConfig, a_key, a_default);
        }

        /// <summary>Writes a bool key as "1" or "0".</summary>
        protected void SetBool(string a_key, bool a_value)
        {
            SetString(a_key, a_value ? "1" : "0");
        }

        /// <summary>Reads a Guid key; missing or malformed gives the empty Guid.</summary>
        protected ATGuid GetGuid(string a_key)
        {
            string l_value = GetString(a_key);
            return ATGuid.IsValidGuid(l_value) ? new ATGuid(l_value) : ATGuid.Empty;
        }

        /// <summary>Writes a Guid key.</summary>
        protected void SetGuid(string a_key, ATGuid a_value)
        {
            SetString(a_key, a_value.ToString());
        }

        /// <summary>Reads a list stored as JSON (tuple items as Item1, Item2...); missing or malformed gives an empty list.</summary>
        protected List<T> GetList<T>(string a_key)
        {
            string l_value = GetString(a_key);
            if (l_value.Length > 0)
            {
                try
                {
                    return JsonSerializer.Deserialize<List<T>>(l_value, s_json) ?? new List<T>();
                }
                catch (JsonException)
                {
                }
            }
            return new List<T>();
        }

        /// <summary>Writes a list as JSON (null as an empty list).</summary>
        protected void SetList<T>(string a_key, List<T> a_value)
        {
            SetString(a_key, JsonSerializer.Serialize(a_value ?? new List<T>(), s_json));
        }
    }
}
