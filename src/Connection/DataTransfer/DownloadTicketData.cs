using System;

namespace CALBEREL.Atlas.Connection.DataTransfer
{
    /// <summary>
    /// What a download ticket hands out, to whom and until when.
    /// </summary>
    public abstract class DownloadTicketData
    {
        /// <summary>
        /// After this time (UTC) the ticket is no longer redeemed.
        /// </summary>
        public DateTime ExpirationDateInUtc { get; set; }

        /// <summary>
        /// The only user who may redeem the ticket.
        /// </summary>
        public Guid UserToAccess { get; set; }
    }

    /// <summary>
    /// A ticket for the content of a file, read when the ticket is redeemed.
    /// </summary>
    public class DownloadTicketDataByFilename : DownloadTicketData
    {
        /// <summary>
        /// Full path of the file.
        /// </summary>
        public string FullFilename { get; set; }
    }

    /// <summary>
    /// A ticket for bytes held in memory.
    /// </summary>
    public class DownloadTicketDataByBytes : DownloadTicketData
    {
        /// <summary>
        /// The bytes handed out.
        /// </summary>
        public byte[] Data { get; set; }
    }
}
