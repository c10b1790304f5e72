using System;
using System.Collections;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace CALBEREL.Atlas.Telephony.Config
{
    /// <summary>
    /// PBX connections: query, create, modify, delete, type catalogue and connection test.
    /// </summary>
    public interface IATTPBXManager
    {
        /// <summary>Copies of the PBXs the query selects (ATTPBXObjectSerial items).</summary>
        ArrayList Query(ATTPBXQueryParam a_param, string a_value);

        /// <summary>A new, unsaved PBX with default values.</summary>
        ATTPBXObjectSerial GetNew();

        /// <summary>Stores a new PBX; a_pbx gets the stored state back.</summary>
        void Create(ref ATTPBXObjectSerial a_pbx);

        /// <summary>Stores the changes of a PBX; a_pbx gets the stored state back.</summary>
        void Modify(ref ATTPBXObjectSerial a_pbx);

        /// <summary>Deletes a PBX.</summary>
        void Delete(ATGuid a_guid);

        /// <summary>Configuration family of a PBX type.</summary>
        ATTPBXConfig PBXTypeToPBXConfig(ATTPBXType a_type);

        /// <summary>True when PBXs of the type can be connection-tested.</summary>
        bool IsConnectionTestSupported(ATTPBXType a_type);

        /// <summary>Every PBX type once: type, display name, licensed.</summary>
        List<Tuple<ATTPBXType, string, bool>> PBXTypeInfo();

        /// <summary>The TAPI-based PBX types: display name, licensed.</summary>
        List<Tuple<string, bool>> PBXTypeInfoTAPI();

        /// <summary>PBX type (boxed ATTPBXType) to display name; a_types gets the types in order.</summary>
        Hashtable PBXTypeList(out ArrayList a_types);

        /// <summary>PBX Guid to boxed ATTPBXType.</summary>
        Hashtable QueryTypes();

        /// <summary>PBX Guid to name.</summary>
        Hashtable QueryNames();

        /// <summary>Kinds of system a softswitch gateway connects to, with display names.</summary>
        Dictionary<ATTSipGwType, string> SipGatewayTypeList();

        /// <summary>Known settings of a PBX (ATTVarConfigInfo items).</summary>
        ArrayList GetVarConfigInfo(ATTPBXObjectSerial a_pbx);

        /// <summary>Known line settings of a PBX (ATTVarConfigInfo items).</summary>
        ArrayList GetPBXLineVarConfigInfo(ATTPBXObjectSerial a_pbx);

        /// <summary>Tests that the PBX answers at its configured host and port.</summary>
        Task<ATTPBXConnectionTestReport> ExecuteConnectionTestAsync(ATTPBXObjectSerial a_pbx, bool a_force);

        /// <summary>Log mode (boxed ATTPBXLogMode) to display name; a_order gets the modes in order.</summary>
        Hashtable PBXLogModeList(ref ArrayList a_order);
    }
}
