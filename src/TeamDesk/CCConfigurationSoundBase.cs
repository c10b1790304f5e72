using System;

namespace CALBEREL.Atlas.TeamDesk
{
    /// <summary>
    /// Reference to a sound with the usage it has.
    /// </summary>
    public class CCConfigurationSoundBase
    {
        /// <summary>
        /// Creates a reference to the sound with the given GUID.
        /// </summary>
        public CCConfigurationSoundBase(Guid a_id)
        {
            ID = a_id;
        }

        /// <summary>GUID of the sound.</summary>
        public Guid ID { get; }
        /// <summary>Where the sound is played.</summary>
        public ATCallCenterSoundUsage SoundUsage { get; set; }
    }
}
