using System.Collections;

namespace CALBEREL.Atlas.Telephony.Config
{
    /// <summary>
    /// PBX lines: query, create, modify, delete.
    /// </summary>
    public interface IATTPBXLineManager
    {
        /// <summary>Copies of the lines the query selects (ATTPBXLineObjectSerial items).</summary>
        ArrayList Query(ATTPBXLineQueryParam a_param, string a_value);

        /// <summary>A new, unsaved line with default values.</summary>
        ATTPBXLineObjectSerial GetNew();

        /// <summary>Stores a new line; a_line gets the stored state back.</summary>
        void Create(ref ATTPBXLineObjectSerial a_line);

        /// <summary>Stores the changes of a line; a_line gets the stored state back.</summary>
        void Modify(ref ATTPBXLineObjectSerial a_line);

        /// <summary>Deletes a line.</summary>
        void Delete(ATGuid a_guid);

        /// <summary>Type of the PBX a line belongs to; Unknown for an unknown line.</summary>
        ATTPBXType GetPBXType(ATGuid a_lineGuid);

        /// <summary>Known settings of a line (ATTVarConfigInfo items).</summary>
        ArrayList GetVarConfigInfo(ATTPBXLineObjectSerial a_line);
    }
}
