using System;
using System.Data;

namespace CALBEREL.Atlas.Visualization.Config.Telephony
{
    /// <summary>Parameter object of the dial parameter dialogs.</summary>
    public class CFGDialParam : ATVisualParamObject
    {
        private string m_name;
        private string m_countryPreDialNumber;
        private string m_cityPreDialNumber;
        private string m_mainNumber;
        private int m_lenInternalNumber;
        private string m_officePreDialNumber;
        private string m_officePreDialNumberPrivate;
        private bool m_incomingEleminateOfficePreDialNumber;
        private bool m_outcomingEleminateOfficePreDialNumber;

        /// <summary>Dial parameters with all fields and the extended settings.</summary>
        public CFGDialParam(ATGuid a_guid, string a_name, DateTime a_modifyTimeStamp, string a_countryPreDialNumber, string a_cityPreDialNumber,
            string a_mainNumber, int a_lenInternalNumber, string a_officePreDialNumber, string a_officePreDialNumberPrivate,
            bool a_incomingEleminateOfficePreDialNumber, bool a_outcomingEleminateOfficePreDialNumber, DataSet a_extendedSettings)
        {
            Guid = a_guid;
            m_name = a_name;
            ModifyTimeStamp = a_modifyTimeStamp;
            m_countryPreDialNumber = a_countryPreDialNumber;
            m_cityPreDialNumber = a_cityPreDialNumber;
            m_mainNumber = a_mainNumber;
            m_lenInternalNumber = a_lenInternalNumber;
            m_officePreDialNumber = a_officePreDialNumber;
            m_officePreDialNumberPrivate = a_officePreDialNumberPrivate;
            m_incomingEleminateOfficePreDialNumber = a_incomingEleminateOfficePreDialNumber;
            m_outcomingEleminateOfficePreDialNumber = a_outcomingEleminateOfficePreDialNumber;
            ExtendedSettings = a_extendedSettings;
        }

        /// <summary>Guid; empty for new dial parameters.</summary>
        public ATGuid Guid { get; set; }
        /// <summary>Name.</summary>
        public string Name { get => m_name; set => m_name = value; }
        /// <summary>Last modification time.</summary>
        public DateTime ModifyTimeStamp { get; set; }
        /// <summary>Country code.</summary>
        public string CountryPreDialNumber { get => m_countryPreDialNumber; set => m_countryPreDialNumber = value; }
        /// <summary>Area code.</summary>
        public string CityPreDialNumber { get => m_cityPreDialNumber; set => m_cityPreDialNumber = value; }
        /// <summary>Home (main) number; empty for mobile.</summary>
        public string MainNumber { get => m_mainNumber; set => m_mainNumber = value; }
        /// <summary>Length of internal numbers.</summary>
        public int LenInternalNumber { get => m_lenInternalNumber; set => m_lenInternalNumber = value; }
        /// <summary>Trunk access code.</summary>
        public string OfficePreDialNumber { get => m_officePreDialNumber; set => m_officePreDialNumber = value; }
        /// <summary>Trunk access code for private calls.</summary>
        public string OfficePreDialNumberPrivate { get => m_officePreDialNumberPrivate; set => m_officePreDialNumberPrivate = value; }
        /// <summary>True when incoming numbers lose the trunk access code.</summary>
        public bool IncomingEleminateOfficePreDialNumber { get => m_incomingEleminateOfficePreDialNumber; set => m_incomingEleminateOfficePreDialNumber = value; }
        /// <summary>True when outgoing numbers lose the trunk access code.</summary>
        public bool OutcomingEleminateOfficePreDialNumber { get => m_outcomingEleminateOfficePreDialNumber; set => m_outcomingEleminateOfficePreDialNumber = value; }
        /// <summary>Extended settings (table "ExtendedSettings").</summary>
        public DataSet ExtendedSettings { get; set; }
        /// <summary>Directory connector information of the object.</summary>
        public object DCObjectInfo { get; set; }
    }
}
