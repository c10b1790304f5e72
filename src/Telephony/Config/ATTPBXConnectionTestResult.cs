namespace CALBEREL.Atlas.Telephony.Config
{
    /// <summary>
    /// Outcome of a PBX connection test.
    /// </summary>
    public enum ATTPBXConnectionTestResult
    {
        SUCCESS,
        WARNING,
        ERROR,
    }

    /// <summary>
    /// Result of a PBX connection test: outcome, message and the endpoint that was tried.
    /// </summary>
    public class ATTPBXConnectionTestReport
    {
        /// <summary>Outcome of the test.</summary>
        public ATTPBXConnectionTestResult result { get; set; }

        /// <summary>Text for the user.</summary>
        public string Message { get; set; }

        /// <summary>The endpoint that was tried; null when none was.</summary>
        public ATTPBXTestedEndpoint testedEndpoint { get; set; }
    }

    /// <summary>
    /// An endpoint a connection test tried and what happened.
    /// </summary>
    public class ATTPBXTestedEndpoint
    {
        /// <summary>Host that was tried.</summary>
        public string Host { get; set; }

        /// <summary>Port that was tried.</summary>
        public int Port { get; set; }

        /// <summary>True when the connection was accepted.</summary>
        public bool Reachable { get; set; }

        /// <summary>Why the connection failed; empty when it did not.</summary>
        public string Error { get; set; }

        /// <summary>
        /// One line for the user, e.g. "pbx.local:2555 not reachable: connection refused".
        /// </summary>
        public string GetResultString()
        {
            return Host + ":" + Port + (Reachable ? " reachable" : " not reachable" + (string.IsNullOrEmpty(Error) ? string.Empty : ": " + Error));
        }
    }
}
