namespace CALBEREL.Atlas.Satellite
{
    /// <summary>
    /// Constants shared by the satellite parts.
    /// </summary>
    public static class SatelliteConstants
    {
        /// <summary>
        /// Object type of a satellite in the visual resource tree.
        /// </summary>
        public const string ObjectTypeString = "Satellite.ObjectType";
    }
}
