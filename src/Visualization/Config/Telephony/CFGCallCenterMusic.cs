using System;
using CALBEREL.Atlas.TeamDesk;

namespace CALBEREL.Atlas.Visualization.Config.Telephony
{
    /// <summary>
    /// Parameter of a call-center sound: upload, rename and download.
    /// </summary>
    public class CFGCallCenterMusic : ATVisualParamObject
    {
        /// <summary>GUID of the sound.</summary>
        public Guid SoundID { get; set; }
        /// <summary>Content of the sound file (upload only).</summary>
        public byte[] Content { get; set; }
        /// <summary>Description of the sound.</summary>
        public string Description { get; set; }
        /// <summary>File name the sound was uploaded from.</summary>
        public string FileName { get; set; }
        /// <summary>Where the sound is played.</summary>
        public ATCallCenterSoundUsage SoundUsage { get; set; }
        /// <summary>One-time download ticket of the content.</summary>
        public string ContentDataUri { get; set; }
    }
}
