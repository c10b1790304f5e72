namespace CALBEREL.Atlas.Visualization
{
    /// <summary>
    /// Resource container handed to the client.
    /// </summary>
    public class ATVisualTransportContainer : ATVisualResourceContainer
    {
        /// <summary>
        /// Empty container.
        /// </summary>
        public ATVisualTransportContainer()
        {
        }

        /// <summary>
        /// Container over the given resources.
        /// </summary>
        public ATVisualTransportContainer(ATVisualResourceCollection a_resources) : base(a_resources)
        {
        }
    }
}
