namespace CALBEREL.Atlas.Net
{
    /// <summary>
    /// A network adapter as the packet trace tool numbers it.
    /// </summary>
    public class ATWinDumpAdapter
    {
        /// <summary>The trace tool's number of the adapter (from 1).</summary>
        public int Index { get; set; }

        /// <summary>The adapter's name.</summary>
        public string Name { get; set; }

        /// <summary>The adapter's description.</summary>
        public string Description { get; set; }

        /// <summary>True for a loopback adapter.</summary>
        public bool IsLoopback { get; set; }

        /// <summary>True when the adapter is up.</summary>
        public bool IsUp { get; set; }

        /// <summary>True when the adapter has a default gateway.</summary>
        public bool HasGateway { get; set; }
    }
}
