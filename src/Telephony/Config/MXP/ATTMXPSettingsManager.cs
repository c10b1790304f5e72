/*
 * Keeps MXP certificates and the sessions recorded against them in two in-process collections, and
 * guards every read and write with one lock. ActivateUserV2 runs Check, which validates the user,
 * mobile PBX, e-mail and mobile number and ages the user's certificates, then creates or renews a
 * certificate with a new TAN. AddSession later moves an Initializing certificate to Created and
 * clears its TAN. Expire turns an Initializing certificate whose TAN is overdue, or any
 * certificate past its expiry, into Expired. Callers get the result of Clone rather than the
 * stored items.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using CALBEREL.Atlas.Config;
using CALBEREL.Atlas.User;

namespace CALBEREL.Atlas.Telephony.Config.MXP
{
    /// <summary>
    /// The MXP certificate store, in memory: certificates per user and mobile PBX with a TAN,
    /// their states and expiry, lock, reset and the sessions of the mobile clients.
    /// </summary>
    public class ATTMXPSettingsManager : IATTMXPSettingsManager
    {
        /// <summary>
        /// Every member that touches m_certs, m_logs or a stored item takes this lock first, so
        /// checks and the changes that follow them happen as one step.
        /// </summary>
        private readonly object m_lock = new object();
        private readonly List<TMXPCertItem> m_certs = new List<TMXPCertItem>();
        /// <summary>
        /// Sessions keyed by certificate Guid; Remove drops a certificate's entry together with the
        /// certificate.
        /// </summary>
        private readonly Dictionary<ATGuid, List<TMXPLogItem>> m_logs = new Dictionary<ATGuid, List<TMXPLogItem>>();

        /// <summary>
        /// The process-wide store.
        /// </summary>
        public static ATTMXPSettingsManager Instance { get; } = new ATTMXPSettingsManager();

        /// <inheritdoc/>
        public ATTMXPCertInfoFilterFlags FilterFlags { get; set; }

        /// <summary>
        /// Removes all certificates and sessions and sets the view filter back to the normal view.
        /// </summary>
        public void Clear()
        {
            // Certificates, sessions and the filter are reset under one lock, so no other call
            // sees a partly cleared store.
            lock (m_lock)
            {
                m_certs.Clear();
                m_logs.Clear();
                FilterFlags = ATTMXPCertInfoFilterFlags.None;
            }
        }

        /// <inheritdoc/>
        public ATTMXPUserState ActivateUserV2(ATUserSerial a_user, ATGuid? a_pbx, string a_password, string a_email, bool? a_forceRenewTAN, int a_expirationDays, bool a_clientDownload, out TMXPCertItem a_cert)
        {
            a_cert = null;
            // Rejects zero or negative days before locking; 1 gives a TAN that expires 24 hours
            // after activation.
            if (a_expirationDays < 1)
            {
                throw new ArgumentOutOfRangeException(nameof(a_expirationDays), "The TAN must be valid for at least one day.");
            }
            lock (m_lock)
            {
                ATTMXPUserState l_state = Check(a_user, a_pbx, a_email, out TMXPCertItem l_cert);
                // The state is returned as is, and no certificate is created or changed, unless
                // one of its two lowest bits is set.
                if (((int)l_state & 3) == 0)
                {
                    return l_state;
                }
                DateTime l_now = DateTime.UtcNow;
                // A TAN is issued for a new certificate or when a_forceRenewTAN is true; null and
                // false keep an existing certificate's TAN and states.
                bool l_newTAN = l_cert == null || a_forceRenewTAN == true;
                if (l_cert == null)
                {
                    // a_pbx.Value is safe here because Check has already thrown for a null or
                    // empty PBX; the certificate expiry comes from MXP.CertExpirationDays, default
                    // 365.
                    l_cert = new TMXPCertItem
                    {
                        ATGuid = ATGuid.NewGuid(),
                        ATUser = a_user.ObjectGuid,
                        ATPBX = a_pbx.Value,
                        ATCreated = l_now,
                        ATCertExpired = l_now.AddDays(ATConfigFile.GetInt("MXP.CertExpirationDays", 365))
                    };
                    m_certs.Add(l_cert);
                }
                // The e-mail is refreshed on every call, even when the TAN is kept.
                l_cert.EMail = a_email ?? a_user.EMail;
                if (l_newTAN)
                {
                    l_cert.ATState = ATTMXPCertState.Initializing;
                    l_cert.TAN = NewTAN();
                    l_cert.ATTANExpired = l_now.AddDays(a_expirationDays);
                    // True when no password was passed.
                    l_cert.ApplicationPassword = a_password == null;
                    l_cert.ClientDownload = a_clientDownload;
                    l_cert.MobileNumber = a_user.MobileNumber;
                }
                a_cert = l_cert.Clone();
                return ATTMXPUserState.OK;
            }
        }

        /// <inheritdoc/>
        public ATTMXPUserState GetUserState(ATUserSerial a_user, ATGuid? a_pbx)
        {
            lock (m_lock)
            {
                return Check(a_user, a_pbx, null, out _);
            }
        }

        /// <inheritdoc/>
        public void ClearUser(ATGuid a_user)
        {
            lock (m_lock)
            {
                // ToList takes a snapshot first, because Remove changes m_certs while it is being
                // walked.
                foreach (TMXPCertItem l_cert in m_certs.Where(c => c.ATUser == a_user).ToList())
                {
                    Remove(l_cert);
                }
            }
        }

        /// <inheritdoc/>
        public void ResetMXPClient(ATGuid? a_user, ATGuid? a_pbx)
        {
            lock (m_lock)
            {
                foreach (TMXPCertItem l_cert in Match(a_user, a_pbx))
                {
                    // Only sets the flag; matching certificates in any state are marked, and null
                    // for either argument matches every value.
                    l_cert.ATFlags |= ATTMXPCertInfoFlags.ResetPending;
                }
            }
        }

        /// <inheritdoc/>
        public bool ClearCert(ATGuidCollection a_certs)
        {
            bool l_all = true;
            lock (m_lock)
            {
                // Missing Guids do not stop the loop, so every certificate that exists is removed
                // even when the result is false.
                foreach (ATGuid l_guid in a_certs)
                {
                    TMXPCertItem l_cert = m_certs.FirstOrDefault(c => c.ATGuid == l_guid);
                    if (l_cert == null)
                    {
                        l_all = false;
                    }
                    else
                    {
                        Remove(l_cert);
                    }
                }
            }
            return l_all;
        }

        /// <inheritdoc/>
        public void ClearCert(ATGuid a_cert, bool a_throwException)
        {
            ClearCert(new ATGuidCollection(new[] { a_cert }), a_throwException);
        }

        /// <inheritdoc/>
        public void ClearCert(ATGuidCollection a_certs, bool a_throwException)
        {
            // The existing certificates are already removed when this throws.
            if (!ClearCert(a_certs) && a_throwException)
            {
                throw new Exception("A certificate to remove does not exist.");
            }
        }

        /// <inheritdoc/>
        public void SetCertLock(ATGuid a_cert, bool a_locked)
        {
            SetCertLock(new ATGuidCollection(new[] { a_cert }), a_locked);
        }

        /// <inheritdoc/>
        public void SetCertLock(ATGuidCollection a_certs, bool a_locked)
        {
            lock (m_lock)
            {
                // Every Guid is looked up before any flag changes, so one unknown Guid makes Find
                // throw and leaves all certificates untouched.
                List<TMXPCertItem> l_certs = a_certs.Cast<ATGuid>().Select(Find).ToList();
                foreach (TMXPCertItem l_cert in l_certs)
                {
                    l_cert.ATFlags = a_locked ? l_cert.ATFlags | ATTMXPCertInfoFlags.Locked : l_cert.ATFlags & ~ATTMXPCertInfoFlags.Locked;
                }
            }
        }

        /// <inheritdoc/>
        public TMXPCertItem GetCertInfo(ATGuid a_cert)
        {
            lock (m_lock)
            {
                // Find throws for an unknown Guid rather than returning null.
                return Find(a_cert).Clone();
            }
        }

        /// <inheritdoc/>
        public List<TMXPCertItem> QueryCertInfoByOwner(ATGuid? a_user, ATGuid? a_pbx, ATTMXPCertState? a_state)
        {
            lock (m_lock)
            {
                // A null a_state keeps certificates in every state; Match and the state filter
                // combine with AND.
                return Match(a_user, a_pbx).Where(c => a_state == null || c.ATState == a_state.Value).Select(c => c.Clone()).ToList();
            }
        }

        /// <inheritdoc/>
        public void UpdateCertStatus(ATGuid? a_user, ATGuid? a_pbx)
        {
            lock (m_lock)
            {
                // Ages the matching certificates in place.
                Match(a_user, a_pbx).ForEach(Expire);
            }
        }

        /// <inheritdoc/>
        public void UpdateCertStatus(List<TMXPCertItem> a_certs)
        {
            lock (m_lock)
            {
                foreach (TMXPCertItem l_item in a_certs)
                {
                    // Items whose Guid is not stored are left unchanged.
                    TMXPCertItem l_cert = m_certs.FirstOrDefault(c => c.ATGuid == l_item.ATGuid);
                    if (l_cert != null)
                    {
                        Expire(l_cert);
                        // The caller's items get the aged state, flags and last device of the
                        // stored certificates.
                        l_item.ATState = l_cert.ATState;
                        l_item.ATFlags = l_cert.ATFlags;
                        l_item.LastDevice = l_cert.LastDevice;
                    }
                }
            }
        }

        /// <inheritdoc/>
        public List<TMXPLogItem> QueryLogDataByCert(ATGuid a_cert, TimeSpan a_back)
        {
            // Example: a_back of one day keeps sessions that started or ended within the last 24
            // hours, plus any session still open.
            DateTime l_from = DateTime.UtcNow - a_back;
            lock (m_lock)
            {
                // Called only to throw for an unknown certificate; a known certificate with no
                // sessions yields an empty list.
                Find(a_cert);
                // An ATEnd of DateTime.MinValue marks a session with no end, which is kept
                // whatever its start.
                return m_logs.TryGetValue(a_cert, out List<TMXPLogItem> l_items)
                    ? l_items.Where(l => l.ATStart >= l_from || l.ATEnd == DateTime.MinValue || l.ATEnd >= l_from).OrderBy(l => l.ATStart).ToList()
                    : new List<TMXPLogItem>();
            }
        }

        /// <inheritdoc/>
        public Version GetCertServerVersion(bool a_throwException)
        {
            // Proxy settings come from the configuration file; missing keys give an empty host,
            // port 0 and no authentication.
            return GetCertServerVersion(a_throwException, ATConfigFile.GetValue("WebProxy.Host", string.Empty), ATConfigFile.GetInt("WebProxy.Port", 0),
                ATConfigFile.GetBool("WebProxy.AuthenticationEnabled", false), ATConfigFile.GetValue("WebProxy.AuthenticationMode", string.Empty),
                ATConfigFile.GetValue("WebProxy.AuthenticationUsername", string.Empty), ATConfigFile.GetValue("WebProxy.AuthenticationPassword", string.Empty));
        }

        /// <inheritdoc/>
        public Version GetCertServerVersion(bool a_throwException, string a_proxyHost, int a_proxyPort, bool a_authenticationEnabled, string a_authenticationMode, string a_authenticationUser, string a_authenticationPassword)
        {
            try
            {
                return MXPCertificateServer.GetVersion(a_proxyHost, a_proxyPort, a_authenticationEnabled, a_authenticationMode, a_authenticationUser, a_authenticationPassword);
            }
            catch (Exception) when (!a_throwException)
            {
                // The filter means exceptions are swallowed only when a_throwException is false;
                // otherwise they reach the caller.
                return null;
            }
        }

        /// <summary>
        /// Records a session of a mobile client with the certificate: the first one activates it
        /// (the TAN is used up), and it becomes the certificate's last device.
        /// </summary>
        public void AddSession(ATGuid a_cert, TMXPLogItem a_session)
        {
            lock (m_lock)
            {
                TMXPCertItem l_cert = Find(a_cert);
                if (!m_logs.TryGetValue(a_cert, out List<TMXPLogItem> l_items))
                {
                    m_logs[a_cert] = l_items = new List<TMXPLogItem>();
                }
                l_items.Add(a_session);
                // The last device is the session with the latest start, which need not be the one
                // just added.
                l_cert.LastDevice = l_items.OrderBy(l => l.ATStart).Last();
                // Only the first session after a TAN is issued moves the certificate to Created;
                // the TAN is cleared so it cannot be used twice.
                if (l_cert.ATState == ATTMXPCertState.Initializing)
                {
                    l_cert.ATState = ATTMXPCertState.Created;
                    l_cert.TAN = null;
                }
            }
        }

        private ATTMXPUserState Check(ATUserSerial a_user, ATGuid? a_pbx, string a_email, out TMXPCertItem a_cert)
        {
            a_cert = null;
            // The user-store lookup runs only when a user manager is configured; without one any
            // non-null user passes.
            if (a_user == null || (CALBEREL.Atlas.Config.Base.User.UserManager != null && !CALBEREL.Atlas.Config.Base.User.UserManager.UserExists(a_user.ObjectGuid, ATUserIncludeFlag.None)))
            {
                return ATTMXPUserState.ERROR_UNKNOWN_USER;
            }
            // Throws rather than returning a state, so a bad PBX aborts ActivateUserV2 before
            // anything changes.
            CheckMobilePBX(a_pbx);
            // The user's certificates are aged first, so expired ones neither block nor count as
            // the live certificate found below.
            Match(a_user.ObjectGuid, null).ForEach(Expire);
            // Errors are OR-ed into this value, so one call can report several problems at once.
            ATTMXPUserState l_state = ATTMXPUserState.UNKNOWN;
            if (string.IsNullOrWhiteSpace(a_user.AccountName) || a_user.Interlock)
            {
                l_state |= ATTMXPUserState.ERROR_NO_LOGIN;
            }
            string l_email = a_email ?? a_user.EMail;
            // Rejects a missing '@', one at position 0 such as "@host", and a trailing one such as
            // "name@"; "a@b" passes.
            if (string.IsNullOrWhiteSpace(l_email) || l_email.IndexOf('@') < 1 || l_email.Trim().EndsWith("@"))
            {
                l_state |= ATTMXPUserState.ERROR_NO_EMAIL;
            }
            string l_mobile = Digits(a_user.MobileNumber);
            // Example: "+1 (555) 010-0199" keeps 11 digits and uses only allowed separators, so it
            // passes; letters or fewer than 5 or more than 15 digits fail.
            if (l_mobile.Length < 5 || l_mobile.Length > 15 || (a_user.MobileNumber ?? string.Empty).Any(c => !char.IsDigit(c) && "+ ()/-.".IndexOf(c) < 0))
            {
                l_state |= ATTMXPUserState.ERROR_MOBILE_NUMBER_INVALID;
            }
            else if (m_certs.Any(c => c.ATUser != a_user.ObjectGuid && c.ATState != ATTMXPCertState.Expired && Digits(c.MobileNumber) == l_mobile))
            {
                l_state |= ATTMXPUserState.ERROR_MOBILE_NUMBER_USED;
            }
            // The live certificate is per user and PBX; expired ones are ignored so a new one can
            // be issued.
            a_cert = m_certs.FirstOrDefault(c => c.ATUser == a_user.ObjectGuid && c.ATPBX == a_pbx.Value && c.ATState != ATTMXPCertState.Expired);
            if (a_cert != null && Digits(a_cert.MobileNumber) != l_mobile)
            {
                l_state |= ATTMXPUserState.ERROR_MOBILE_NUMBER_DIFFERENT;
            }
            if (l_state != ATTMXPUserState.UNKNOWN)
            {
                return l_state;
            }
            // When no check added a flag, an existing live certificate gives OK and none gives
            // VALID_FOR_ACTIVATE.
            return a_cert != null ? ATTMXPUserState.OK : ATTMXPUserState.VALID_FOR_ACTIVATE;
        }

        private static void CheckMobilePBX(ATGuid? a_pbx)
        {
            if (a_pbx == null || a_pbx.Value.IsEmptyGuid)
            {
                throw new ArgumentException("No mobile PBX given.");
            }
            IATTConfigManager l_store = CALBEREL.Atlas.Config.Base.Telephony.ATTConfigManager;
            if (l_store != null)
            {
                // Checked only when a telephony configuration store is available; the PBX must
                // exist and be of type Mobile or MXP.
                ATTPBXObjectSerial l_pbx = l_store.PBXManager.Query(ATTPBXQueryParam.PBXGuid, a_pbx.Value.ToString()).Cast<ATTPBXObjectSerial>().FirstOrDefault(p => p.Guid == a_pbx.Value);
                if (l_pbx == null || (l_pbx.PBXType != ATTPBXType.Mobile && l_pbx.PBXType != ATTPBXType.MXP))
                {
                    throw new ArgumentException($"The PBX {a_pbx.Value.ToString()} is not a mobile PBX.");
                }
            }
        }

        private List<TMXPCertItem> Match(ATGuid? a_user, ATGuid? a_pbx)
        {
            // A null user or PBX matches every certificate; the result is a new list, so callers
            // may remove or change items while walking it.
            return m_certs.Where(c => (a_user == null || c.ATUser == a_user.Value) && (a_pbx == null || c.ATPBX == a_pbx.Value)).ToList();
        }

        private TMXPCertItem Find(ATGuid a_cert)
        {
            return m_certs.FirstOrDefault(c => c.ATGuid == a_cert) ?? throw new Exception($"The certificate {a_cert.ToString()} does not exist.");
        }

        private void Remove(TMXPCertItem a_cert)
        {
            m_certs.Remove(a_cert);
            m_logs.Remove(a_cert.ATGuid);
        }

        private static void Expire(TMXPCertItem a_cert)
        {
            DateTime l_now = DateTime.UtcNow;
            // Times are UTC; an Initializing certificate expires when its TAN or its certificate
            // expires, a Created one only when the certificate does.
            if ((a_cert.ATState == ATTMXPCertState.Initializing && a_cert.ATTANExpired < l_now) || (a_cert.ATState != ATTMXPCertState.Expired && a_cert.ATCertExpired < l_now))
            {
                a_cert.ATState = ATTMXPCertState.Expired;
            }
        }

        private static string Digits(string a_number)
        {
            // Null gives an empty string, so a missing mobile number compares equal to another
            // missing one.
            return new string((a_number ?? string.Empty).Where(char.IsDigit).ToArray());
        }

        private static string NewTAN()
        {
            // The upper bound is exclusive, giving 0 to 99999999, and D8 pads with zeros, so 42
            // becomes "00000042" and every TAN has eight digits.
            return RandomNumberGenerator.GetInt32(0, 100000000).ToString("D8");
        }
    }
}
