namespace CALBEREL.Atlas.Visualization.Config.Telephony
{
    /// <summary>Services of the virtual line action manager for other modules.</summary>
    public interface ICFGActionManagerVirtualLine
    {
        /// <summary>Deletes every virtual line of the container (user) with this Guid.</summary>
        void RemoveLines(ATGuid a_guid);
    }
}
