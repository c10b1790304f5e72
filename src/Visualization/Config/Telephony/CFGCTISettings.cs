using System.Collections;

namespace CALBEREL.Atlas.Visualization.Config.Telephony
{
    /// <summary>Parameter object of the line name templates; '&lt;' and '&gt;' travel as '§' and '$'.</summary>
    public class CFGCTISettings : ATVisualParamObject
    {
        /// <summary>Settings with the selectable templates (DictionaryEntry of encoded and plain template).</summary>
        public CFGCTISettings(ArrayList a_mainLineTemplates, ArrayList a_otherLineTemplates)
        {
            MainLineTemplates = a_mainLineTemplates;
            OtherLineTemplates = a_otherLineTemplates;
        }

        /// <summary>Selectable templates of the main line.</summary>
        public ArrayList MainLineTemplates { get; set; }
        /// <summary>Selectable templates of the other lines.</summary>
        public ArrayList OtherLineTemplates { get; set; }
        /// <summary>Template of the main line (encoded).</summary>
        public string DefaultPatternMainLine { get; set; } = string.Empty;
        /// <summary>Template of the other lines (encoded).</summary>
        public string DefaultPatternOtherLines { get; set; } = string.Empty;
    }
}
