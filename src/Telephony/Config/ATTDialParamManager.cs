using System;
using System.Collections;
using System.Linq;

using CALBEREL.Atlas.Telephony.Config.Queue;

namespace CALBEREL.Atlas.Telephony.Config
{
    /// <summary>
    /// Dial params in the process-wide store.
    /// </summary>
    public class ATTDialParamManager : IATTDialParamManager
    {
        private readonly ATTConfigStore m_store;

        internal ATTDialParamManager(ATTConfigStore a_store)
        {
            m_store = a_store;
        }

        /// <summary>
        /// Copies of the selected dial params, sorted by name: all for an empty argument, the one
        /// dial param for a Guid.
        /// </summary>
        public ArrayList Query(ATTDialParamQueryParam a_param, string a_value)
        {
            return m_store.QueryObjects(m_store.m_dialParams, a_value);
        }

        /// <summary>
        /// A new dial param: empty Guid (unsaved), no numbers, internal numbers of 3 digits.
        /// </summary>
        public ATTDialParamObjectSerial GetNew()
        {
            ATTDialParamObjectSerial l_dialParam = new ATTDialParamObjectSerial(ATGuid.Empty, DateTime.Now);
            l_dialParam.InternalCnoLength = 3;
            return l_dialParam;
        }

        /// <summary>
        /// Validates and stores a new dial param under a new Guid (or its own unused one).
        /// </summary>
        public void Create(ref ATTDialParamObjectSerial a_dialParam)
        {
            m_store.CreateObject(ref a_dialParam, m_store.m_dialParams, ATTConfigObject.DialParam, "dial param", Validate);
        }

        /// <summary>
        /// Validates and stores the changes of an existing dial param.
        /// </summary>
        public void Modify(ref ATTDialParamObjectSerial a_dialParam)
        {
            m_store.ModifyObject(ref a_dialParam, m_store.m_dialParams, ATTConfigObject.DialParam, "dial param", Validate);
        }

        /// <summary>
        /// Deletes a dial param. PBXs, their number ranges and lines that use it have no dial param afterwards.
        /// </summary>
        public void Delete(ATGuid a_guid)
        {
            m_store.DeleteObject(a_guid, m_store.m_dialParams, ATTConfigObject.DialParam, "dial param", ClearReferences);
        }

        private void ClearReferences(ATGuid a_guid)
        {
            lock (m_store.m_sync)
            {
                foreach (ATTPBXObjectSerial l_pbx in m_store.m_pbxs.Values.Where(p => p.DialParamGuid.Equals(a_guid)))
                {
                    l_pbx.DialParamGuid = ATGuid.Empty;
                }
                foreach (ATTPBXLineCreateInfo l_range in m_store.m_pbxs.Values.SelectMany(p => p.PBXLineCreateInfo).Where(r => r.DialParamGuid.Equals(a_guid)))
                {
                    l_range.DialParamGuid = ATGuid.Empty;
                }
                foreach (ATTPBXLineObjectSerial l_line in m_store.m_lines.Values.Where(l => l.DialParamGuid.Equals(a_guid)))
                {
                    l_line.DialParamGuid = ATGuid.Empty;
                }
            }
        }

        /// <summary>
        /// Name set and unique; country code (a leading + is dropped), area and home number and
        /// access codes digits only;
        /// internal number length from 0 to 20.
        /// </summary>
        private void Validate(ATTDialParamObjectSerial a_dialParam)
        {
            if (string.IsNullOrWhiteSpace(a_dialParam.Name))
            {
                throw new ATTConfigException("The dial param name must not be empty.");
            }
            a_dialParam.Name = a_dialParam.Name.Trim();
            if (m_store.m_dialParams.Values.Any(d => !d.Guid.Equals(a_dialParam.Guid) && string.Equals(d.Name, a_dialParam.Name, StringComparison.CurrentCultureIgnoreCase)))
            {
                throw new ATTConfigException("A dial param named \"" + a_dialParam.Name + "\" already exists.");
            }
            a_dialParam.CountryCode = CheckDigits((a_dialParam.CountryCode ?? string.Empty).Trim().TrimStart('+'), "country code");
            a_dialParam.AreaCode = CheckDigits(a_dialParam.AreaCode, "area code");
            a_dialParam.HomeNumber = CheckDigits(a_dialParam.HomeNumber, "main number");
            a_dialParam.TrkAccessCode = CheckDigits(a_dialParam.TrkAccessCode, "trunk access code");
            a_dialParam.TrkAccessCodePrivate = CheckDigits(a_dialParam.TrkAccessCodePrivate, "private trunk access code");
            if (a_dialParam.InternalCnoLength < 0 || a_dialParam.InternalCnoLength > 20)
            {
                throw new ATTConfigException("The length of internal numbers must be between 0 and 20.");
            }
        }

        private static string CheckDigits(string a_value, string a_field)
        {
            string l_value = (a_value ?? string.Empty).Trim();
            if (!l_value.All(char.IsDigit))
            {
                throw new ATTConfigException("The " + a_field + " may contain digits only: " + l_value);
            }
            return l_value;
        }

        /// <summary>
        /// Dial param Guid to name.
        /// </summary>
        public Hashtable QueryNames()
        {
            return m_store.MapObjects(m_store.m_dialParams, d => d.Name);
        }

        /// <summary>
        /// Known settings of a dial param.
        /// </summary>
        public ArrayList GetVarConfigInfo(ATTDialParamObjectSerial a_dialParam)
        {
            return new ArrayList
            {
                new ATTVarConfigInfo("InternationalPrefix", "Prefix dialled before a country code", "00", "Digits"),
                new ATTVarConfigInfo("NationalPrefix", "Prefix dialled before an area code", "0", "Digits"),
            };
        }
    }
}
