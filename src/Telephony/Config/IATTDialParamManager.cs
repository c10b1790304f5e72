using System.Collections;

namespace CALBEREL.Atlas.Telephony.Config
{
    /// <summary>
    /// Dial params: query, create, modify, delete.
    /// </summary>
    public interface IATTDialParamManager
    {
        /// <summary>Copies of the dial params the query selects (ATTDialParamObjectSerial items).</summary>
        ArrayList Query(ATTDialParamQueryParam a_param, string a_value);

        /// <summary>A new, unsaved dial param with default values.</summary>
        ATTDialParamObjectSerial GetNew();

        /// <summary>Stores a new dial param; a_dialParam gets the stored state back.</summary>
        void Create(ref ATTDialParamObjectSerial a_dialParam);

        /// <summary>Stores the changes of a dial param; a_dialParam gets the stored state back.</summary>
        void Modify(ref ATTDialParamObjectSerial a_dialParam);

        /// <summary>Deletes a dial param.</summary>
        void Delete(ATGuid a_guid);

        /// <summary>Dial param Guid to name.</summary>
        Hashtable QueryNames();

        /// <summary>Known settings of a dial param (ATTVarConfigInfo items).</summary>
        ArrayList GetVarConfigInfo(ATTDialParamObjectSerial a_dialParam);
    }
}
