/*
 * Exposes the two default CTI line-name patterns as an editable container parameter and writes
 * edited values back. GetParameter reads the telephony general settings manager, encodes the
 * current patterns and the template list, and returns a CFGCTISettings with parameter infos and a
 * change listener attached. Execute takes that object back, decodes the two patterns and assigns
 * them to the same manager. Encoding and decoding must stay paired, so that the text the editor
 * sees maps back to the stored form.
 */
using CALBEREL.Atlas.Config;
using CALBEREL.Atlas.Config.Base;
using CALBEREL.Atlas.Telephony.Config;
using CALBEREL.Atlas.Visualization;
using System;
using System.Collections;

namespace CALBEREL.Atlas.Visualization.Config.Telephony
{
    /// <summary>
    /// Container-ACTION to modify the CTI settings.
    /// </summary>
    [ATVisualActionType(
        ActionType = ATVisualActionTypes.Container,
        ActionAuthorizationLevel = ATVisualActionAuthorizationLevels.Standard,
        IsContainerAction = true
    )]
    internal class ActionCTISettings : ATVisualAction
    {
        internal ActionCTISettings()   // - must have internal ctor due to internal class
        {
        }

        public override string ActionID    // - You have to return a unique string identifier in that function.
        {
            get
            {
                return "ContainerCTI.Settings.ActionCTISettings";
            }
        } // Get ActionID

        public override string DisplayName    // - You have to return a nice string for displaying the action in the ATCapiSetup.
        {
            get
            {
                return ResX.Ids_ActionCTISettings;
            }
        } // Get DisplayName

        /// <summary>
        /// Builds a list of DictionaryEntry items, each keyed by the encoded template with the raw
        /// template as value. For example, "&lt;Name&gt;" gives key "§Name$" and value
        /// "&lt;Name&gt;". An empty source yields an empty list, and a non-string item throws on
        /// the cast in the foreach.
        /// </summary>
        private ArrayList ConvertToArrayListOfDictionaryEntries(ArrayList a_list)
        {
            ArrayList ret = new ArrayList();
            foreach (string item in a_list)
            {
                ret.Add(new DictionaryEntry(EncodeTemplateValue(item), item));
            }
            return ret;
        }

        /// <summary>
        /// Reverses EncodeTemplateValue: '$' becomes '&gt;' and '§' becomes '&lt;', so "§Name$"
        /// turns back into "&lt;Name&gt;" before it is stored in the manager.
        /// </summary>
        private string DecodeTemplateValue(string a_value)
        {
            return a_value.Replace("$", ">").Replace("§", "<");
        }

        /// <summary>
        /// Replaces '&gt;' with '$' and '&lt;' with '§'; this is the form in which patterns are
        /// handed to the editor, and the form Execute expects to get back.
        /// </summary>
        private string EncodeTemplateValue(string a_value)
        {
            return a_value.Replace(">", "$").Replace("<", "§"); 
        }

        public override IATVisualActionResult Execute(
         string a_containerID,
         string a_objectID,
         IATVisualParamObject a_param)
        {
            CFGCTISettings config_serial = a_param as CFGCTISettings;
            // A parameter of any other type is rejected before the settings manager is touched.
            if (config_serial == null)
                return new ATVisualActionResultError(new ATVisualParamObjectError(ResX.Ids_ErrActionWrongObjectType));

            try
            {
                // Any failure here, including a missing telephony module, is logged and returned
                // as an error result with the exception message. The other-lines pattern is
                // written before the main-line one, so a failure on the second leaves the first
                // already applied.
                IATTGeneralSettingsManager general = ConfigVisTelephonyServices.GetTelephonyConfigManager().GeneralSettingsManager;
                general.UserLineFormatTemplate = DecodeTemplateValue(config_serial.DefaultPatternOtherLines);
                general.UserMasterLineFormatTemplate = DecodeTemplateValue(config_serial.DefaultPatternMainLine);
            }
            catch (Exception ex)
            {
                LogConfig.Generic.LOG_ERROR("ActionCTISettings.Execute", ex);
                return new ATVisualActionResultError(new ATVisualParamObjectError(ex.Message));
            }
            return new ATVisualActionResultOk();
        } // Execute


        public override ATVisualActionInfo GetActionInfo(
         string a_objectID,
         string a_objectType,
         object a_objectInfo)
        {
            return new ATVisualActionInfo(ActionID, DisplayName);
        } // GetActionInfo

        public override IATVisualParamObject GetParameter(string a_containerID, string a_objectID)
        {
            CFGCTISettings cfgSetting = null;
            try
            {
                IATTGeneralSettingsManager generalManager = ConfigVisTelephonyServices.GetTelephonyConfigManager().GeneralSettingsManager;
                // Template strings become encoded-key entries for the editor's choice lists.
                ArrayList mainLines = ConvertToArrayListOfDictionaryEntries(generalManager.UserLineFormatTemplates);
                ArrayList otherLines = ConvertToArrayListOfDictionaryEntries(generalManager.UserLineFormatTemplates);
                cfgSetting = new CFGCTISettings(mainLines, otherLines);
                cfgSetting.DefaultPatternMainLine = EncodeTemplateValue(generalManager.UserMasterLineFormatTemplate);
                cfgSetting.DefaultPatternOtherLines = EncodeTemplateValue(generalManager.UserLineFormatTemplate);

            }
            catch (ATModuleNotFoundException)
            {
                cfgSetting = new CFGCTISettings(new ArrayList(), new ArrayList());
                // if the module is not present just use an empty collection.
            }
            // These infos are set on both paths, so the empty fallback object still describes the
            // two pattern fields. Exceptions other than a missing module propagate out of
            // GetParameter.
            cfgSetting.SetParameterInfo(new ATVisualParameterInfo("DefaultPatternMainLine", ResX.Ids_DefaultPatternMainLine, false, string.Empty));
            cfgSetting.SetParameterInfo(new ATVisualParameterInfo("DefaultPatternOtherLines", ResX.Ids_DefaultPatternOtherLines, false, string.Empty));
            cfgSetting.AddChangeListener();
            return cfgSetting;
        } // GetParameter
    } // ActionCTISettings
} // namespace
