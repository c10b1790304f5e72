namespace CALBEREL.Atlas.Visualization
{
    /// <summary>
    /// Filter vocabulary.
    /// </summary>
    public static class ATVisualFilterService
    {
        /// <summary>
        /// How a filter element compares.
        /// </summary>
        public enum Operators
        {
            Equals,
            FullTextSearch
        }
    }
}
