/*
 * Implements the list command. It takes the named container's items from the telephony config
 * manager or the visualisation services, keeps those whose display name or description match the
 * filter, and prints each with its object data. Lines, pbxs and dialparams are read with an All
 * query, turned into directory objects and wrapped as visual resources by FromStore. Lines and
 * pbxs then pass through their state update. The other containers come ready built from
 * ConfigVisTelephonyServices, and all output is written through Program.Dump.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using CALBEREL.Atlas.Directory;
using CALBEREL.Atlas.Telephony.Config;
using CALBEREL.Atlas.Visualization;
using CALBEREL.Atlas.Visualization.Config.Telephony;

namespace CALBEREL.Atlas.Loader
{
    /// <summary>
    /// The shell's list command: a container's contents as the admin client gets them.
    /// </summary>
    public static class Listing
    {
        /// <summary>
        /// Prints the contents of lines, pbxs, dialparams, satellites, mobiledevices or ctilogs.
        /// </summary>
        public static void List(StringBuilder a_out, string a_what, string a_filter)
        {
            IATTConfigManager l_config = ConfigVisTelephonyServices.GetTelephonyConfigManager();
            IEnumerable<IATVisualObject> l_items;
            switch (a_what)
            {
                case "lines":
                    var l_lines = FromStore(l_config.PBXLineManager.Query(ATTPBXLineQueryParam.All, null), "Line.Object");
                    // Passed by ref, so the update may hand back a different container, and that
                    // one is what gets listed.
                    ConfigVisTelephonyServices.UpdateLineState(ref l_lines);
                    l_items = l_lines;
                    break;
                case "pbxs":
                    var l_pbxs = FromStore(l_config.PBXManager.Query(ATTPBXQueryParam.All, null), "PBX.Object");
                    ConfigVisTelephonyServices.UpdatePBXState(ref l_pbxs);
                    l_items = l_pbxs;
                    break;
                case "dialparams":
                    l_items = FromStore(l_config.DialParamManager.Query(ATTDialParamQueryParam.All, null), "DialParam.Object");
                    break;
                case "satellites":
                    l_items = ConfigVisTelephonyServices.CreateSatellitesContainerResources();
                    break;
                case "mobiledevices":
                    IATVisualFilter l_filter = ConfigVisTelephonyServices.CreateMobileControlDeviceContainerFilter();
                    // The filter text goes into the first element of the device container's own
                    // filter. a_filter is then cleared before the shared text search below.
                    l_filter.GetFilterElements()[0].FilterValue = a_filter;
                    l_items = ConfigVisTelephonyServices.CreateMobileControlDeviceContainerResources("MobileControlDeviceContainer", l_filter);
                    a_filter = null;
                    break;
                case "ctilogs":
                    l_items = ConfigVisTelephonyServices.GetCTILogExplorer().GetPBXContextList();
                    break;
                default:
                    // An unknown container name only prints this message and returns; Run does not
                    // treat it as an error.
                    a_out.AppendLine("unknown container: " + a_what);
                    return;
            }
            var l_search = new ATSearchString(a_filter);
            // Every item must be an ATVisualResource, or the cast throws and Run reports the error
            // text. The search is checked against display name and description only.
            foreach (ATVisualResource l_item in l_items.Cast<ATVisualResource>().Where(r => l_search.Check(new[] { r.DisplayName, r.Description }, null)))
            {
                a_out.AppendLine($"{l_item.ObjectType} {l_item.ID} \"{l_item.DisplayName}\" {l_item.Description}");
                // Each item's data is dumped one level below its header line, with its own visited
                // set. Objects shared between items are therefore printed in full each time.
                Program.Dump(a_out, "data", l_item.ObjectData, 1, new HashSet<object>());
            }
        }

        private static ATVisualTransportContainer FromStore(ArrayList a_serials, string a_objectType)
        {
            var l_container = new ATVisualTransportContainer();
            // Each ArrayList entry is cast to ATTConfigObjectSerial. The directory object's class,
            // name, description and guids (as text) feed the visual resource, tagged with
            // a_objectType.
            foreach (ATTConfigObjectSerial l_serial in a_serials)
            {
                ATDirectoryObject l_object = l_serial.ToDirectoryObject();
                ATVisualResource l_resource = ConfigVisTelephonyServices.CreateVisualResource(l_object.ClassName, l_object, l_object.Name, l_object.Description,
                    l_object.ParentGuid.ToString(), l_object.ObjectGuid.ToString(), a_objectType);
                // A null from CreateVisualResource is left out of the container rather than added.
                if (l_resource != null)
                {
                    l_container.AddChildResource(l_resource);
                }
            }
            return l_container;
        }
    }
}
