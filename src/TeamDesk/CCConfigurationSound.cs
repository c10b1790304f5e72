using System;

namespace CALBEREL.Atlas.TeamDesk
{
    /// <summary>
    /// A stored sound with its description and content.
    /// </summary>
    public class CCConfigurationSound : CCConfigurationSoundBase
    {
        /// <summary>
        /// Creates a sound with the given GUID.
        /// </summary>
        public CCConfigurationSound(Guid a_id) : base(a_id)
        {
        }

        /// <summary>Description of the sound.</summary>
        public string Description { get; set; }
        /// <summary>File name the sound was uploaded from.</summary>
        public string FileName { get; set; }
        /// <summary>Language of the sound.</summary>
        public ATCallCenterSoundLanguage SoundLanguage { get; set; }
        /// <summary>Content of the sound file; null when not loaded.</summary>
        public byte[] Content { get; set; }
    }
}
