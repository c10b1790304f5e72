using System;
using System.Collections.Generic;
using System.IO;

namespace CALBEREL.Atlas.Connection.DataTransfer
{
    /// <summary>
    /// Keeps one-time download tickets in memory; each is redeemed at most once, before it
    /// expires and only by the user it names.
    /// </summary>
    public class DataTransferManager : IDataTransferManager
    {
        private readonly Dictionary<string, DownloadTicketData> m_tickets = new Dictionary<string, DownloadTicketData>();
        private readonly object m_sync = new object();

        /// <summary>
        /// Creates a ticket for the given data.
        /// </summary>
        public string CreateOneTimeDownloadTicket(DownloadTicketData a_ticketData)
        {
            if (a_ticketData == null)
            {
                throw new ArgumentNullException(nameof(a_ticketData));
            }

            var l_ticket = Guid.NewGuid().ToString("N");
            lock (m_sync)
            {
                RemoveExpired();
                m_tickets.Add(l_ticket, a_ticketData);
            }
            return l_ticket;
        }

        /// <summary>
        /// Redeems a ticket for <paramref name="a_user"/> and writes what it hands out to
        /// <paramref name="a_targetFile"/>. Throws when the ticket is unknown, used, expired or
        /// belongs to another user.
        /// </summary>
        public void Download(string a_ticket, Guid a_user, string a_targetFile)
        {
            DownloadTicketData l_data;
            lock (m_sync)
            {
                RemoveExpired();
                if (a_ticket == null || !m_tickets.TryGetValue(a_ticket, out l_data))
                {
                    throw new InvalidOperationException($"The ticket '{a_ticket}' is unknown, used or expired.");
                }
                if (l_data.UserToAccess != a_user)
                {
                    throw new InvalidOperationException($"The ticket '{a_ticket}' belongs to another user.");
                }
                m_tickets.Remove(a_ticket);
            }

            switch (l_data)
            {
                case DownloadTicketDataByFilename l_byFile:
                    File.Copy(l_byFile.FullFilename, a_targetFile, true);
                    break;
                case DownloadTicketDataByBytes l_byBytes:
                    File.WriteAllBytes(a_targetFile, l_byBytes.Data ?? Array.Empty<byte>());
                    break;
                default:
                    throw new NotSupportedException(l_data.GetType().Name);
            }
        }

        private void RemoveExpired()
        {
            var l_now = DateTime.UtcNow;
            var l_expired = new List<string>();
            foreach (var l_entry in m_tickets)
            {
                if (l_entry.Value.ExpirationDateInUtc <= l_now)
                {
                    l_expired.Add(l_entry.Key);
                }
            }
            l_expired.ForEach(l_key => m_tickets.Remove(l_key));
        }
    }
}
