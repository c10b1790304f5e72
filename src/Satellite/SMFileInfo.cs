using System;

namespace CALBEREL.Atlas.Satellite
{
    /// <summary>
    /// A log file on a satellite.
    /// </summary>
    public class SMFileInfo
    {
        /// <summary>
        /// The satellite component that writes the file.
        /// </summary>
        public string ComponentName { get; set; }

        /// <summary>
        /// The path by which the satellite manager downloads the file.
        /// </summary>
        public string FilePath { get; set; }

        /// <summary>
        /// Local time the file was created.
        /// </summary>
        public DateTime CreationTime { get; set; }
    }
}
