/*
 * Shared helpers for telephony line actions that turn configuration collections into name-sorted
 * lookup lists for the editor. Each helper takes a raw collection or a PBX GUID and yields entries
 * keyed by GUID. Dial parameters and line settings come back as ListDictionary; PBXs come back as
 * a list of DictionaryEntry with string keys.
 */
using System;
using System.Collections;
using System.Collections.Specialized;
using System.Linq;

using CALBEREL.Atlas;
using CALBEREL.Atlas.Config;
using CALBEREL.Atlas.Loader;
using CALBEREL.Atlas.Telephony;
using CALBEREL.Atlas.Telephony.Config;
using CALBEREL.Atlas.Visualization;
using CALBEREL.Atlas.Visualization.Config;
using CALBEREL.Atlas.Visualization.Config.User;

namespace CALBEREL.Atlas.Visualization.Config.Telephony
{
    internal abstract class ActionTelConfigLineBaseClass: ATVisualAction
    {
        public ActionTelConfigLineBaseClass()
        {
            // nothing to do
        }

        /// <summary>
        /// A null collection gives an empty dictionary. Entries are sorted by Name and keyed by
        /// Guid, and ListDictionary.Add throws if the same Guid appears twice.
        /// </summary>
        protected ListDictionary CreateDialParamNameList(ArrayList a_collection)
        {
            ListDictionary dialParamList = new ListDictionary();
            if (a_collection != null)
            {
                a_collection.Cast<ATTDialParamObjectSerial>()
                    .OrderBy( i => i.Name )
                    .ForEach(i => dialParamList.Add( i.Guid, new CFGDialParamListEntry(i.Name, i.LineAddressTrk)));
            }
            return dialParamList;
        } // CreateDialParamNameList

        protected ListDictionary CreateLineSettingList(IATTPBXManager a_pbxManager, ATGuid a_pbxGuid)
        {
            // Only the first PBX matching the GUID is used. No match, or a PBX with no line
            // variable config, gives an empty dictionary.
            ArrayList pbxObject = a_pbxManager.Query(ATTPBXQueryParam.Guid, a_pbxGuid.ToString());
            ATTPBXObjectSerial pbxSerial = null;
            if (pbxObject.Count > 0)
            {
                pbxSerial = (ATTPBXObjectSerial)pbxObject[0];
            }
            else
            {
                return new ListDictionary();
            }
            ListDictionary lineSettingList = new ListDictionary();
            if(pbxSerial.PBXLineVarConfig != null)
            {
                pbxSerial.PBXLineVarConfig.Cast<ATTVarConfigObjectSerial>()
                    .OrderBy(l => l.Name)
                    .ForEach(l => lineSettingList.Add(l.Guid, l.Name));
            }
            return lineSettingList;
        } // CreateLineSettingList

        protected ArrayList CreatePBXNameList(ArrayList a_collection)
        {
            // MA_CLIENT PBXs are listed only when mobile control configuration is enabled, and
            // TCM_PAP PBXs are never listed. For example, with mobile control off an MA_CLIENT PBX
            // makes both sides of the '|' false and is skipped.
            bool MobileControl = ATConfigFile.MobileControlConfigurationEnabled;
            ArrayList pbxList = new ArrayList();
            if (a_collection != null)
            {
                foreach (ATTPBXObjectSerial i in a_collection.Cast<ATTPBXObjectSerial>().OrderBy(p => p.Name).ToArray())
                {
                    if ((i.PBXType != ATTPBXType.TCM_PAP) && ((i.PBXType != ATTPBXType.MA_CLIENT) | MobileControl))
                    {
                        pbxList.Add(new DictionaryEntry(i.Guid.ToString(), new CFGPBXListEntry(i.Name, i.PBXType, i.LineAddressTrk)));
                    }
                }
            }
            return pbxList;
        } // CreatePBXNameList

    }
} // namespace
