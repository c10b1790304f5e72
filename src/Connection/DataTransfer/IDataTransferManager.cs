namespace CALBEREL.Atlas.Connection.DataTransfer
{
    /// <summary>
    /// Hands out one-time download tickets for files or bytes.
    /// </summary>
    public interface IDataTransferManager
    {
        /// <summary>
        /// Creates a ticket that its user can redeem once before it expires.
        /// </summary>
        string CreateOneTimeDownloadTicket(DownloadTicketData a_ticketData);
    }
}
