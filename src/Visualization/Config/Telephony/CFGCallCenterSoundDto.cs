using CALBEREL.Atlas.TeamDesk;

namespace CALBEREL.Atlas.Visualization.Config.Telephony
{
    /// <summary>
    /// A sound offered in the group editor.
    /// </summary>
    public class CFGCallCenterSoundDto : ATVisualParamObject
    {
        /// <summary>GUID of the sound.</summary>
        public string SoundId { get; set; }
        /// <summary>Description of the sound.</summary>
        public string Description { get; set; }
        /// <summary>Language of the sound.</summary>
        public ATCallCenterSoundLanguage SoundLanguage { get; set; }
    }
}
