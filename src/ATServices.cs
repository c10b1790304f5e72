namespace CALBEREL.Atlas
{
    /// <summary>
    /// Well-known IDs.
    /// </summary>
    public static class ATServices
    {
        /// <summary>
        /// GUID of the built-in system user the telephony service provider signs in with.
        /// </summary>
        public static readonly ATGuid UserXSTSPSystemAccessGuid = new ATGuid("5e0c7a2d-91b4-4c38-a6f1-3d2b8e47c901");
    }
}
