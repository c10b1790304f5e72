using System;

namespace CALBEREL.Atlas.DirectoryConnector
{
    /// <summary>
    /// Directory connector service: tells whether an object is synchronised from an outside
    /// directory. This program has no connector sources, so every object is maintained here.
    /// </summary>
    public class DCService
    {
        private static readonly DCService s_instance = new DCService();

        private DCService()
        {
        }

        /// <summary>The process-wide service.</summary>
        public static DCService Instance
        {
            get { return s_instance; }
        }

        /// <summary>
        /// Text about the connector an object comes from; empty when it is maintained locally.
        /// </summary>
        public string GetObjectInfo(ATGuid a_objectGuid)
        {
            return string.Empty;
        }
    }
}
