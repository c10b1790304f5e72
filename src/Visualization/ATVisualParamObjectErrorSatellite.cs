namespace CALBEREL.Atlas.Visualization
{
    /// <summary>
    /// Error of a satellite action, naming the satellite's host.
    /// </summary>
    public class ATVisualParamObjectErrorSatellite : ATVisualParamObjectError
    {
        /// <summary>
        /// Error with a message and the satellite's host.
        /// </summary>
        public ATVisualParamObjectErrorSatellite(string a_message, string a_host) : base(a_message)
        {
            Host = a_host;
        }

        /// <summary>
        /// Host of the satellite.
        /// </summary>
        public string Host { get; }
    }
}
