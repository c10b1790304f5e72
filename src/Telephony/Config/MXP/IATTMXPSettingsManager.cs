using System;
using System.Collections.Generic;
using CALBEREL.Atlas.User;

namespace CALBEREL.Atlas.Telephony.Config.MXP
{
    /// <summary>
    /// MXP certificates of users on mobile PBXs.
    /// </summary>
    public interface IATTMXPSettingsManager
    {
        /// <summary>
        /// The filter of the certificate view.
        /// </summary>
        ATTMXPCertInfoFilterFlags FilterFlags { get; }

        /// <summary>
        /// Activates the user on the PBX: makes a certificate with a TAN, or keeps the valid one
        /// (a new TAN when a_forceRenewTAN is true). Null password: the user's application
        /// password; null e-mail: the user's e-mail. Gives the state; OK with the certificate on success.
        /// </summary>
        ATTMXPUserState ActivateUserV2(ATUserSerial a_user, ATGuid? a_pbx, string a_password, string a_email, bool? a_forceRenewTAN, int a_expirationDays, bool a_clientDownload, out TMXPCertItem a_cert);

        /// <summary>
        /// The user's state on the PBX without changing anything.
        /// </summary>
        ATTMXPUserState GetUserState(ATUserSerial a_user, ATGuid? a_pbx);

        /// <summary>
        /// Removes all certificates of the user.
        /// </summary>
        void ClearUser(ATGuid a_user);

        /// <summary>
        /// Tells the clients of the matching certificates (null: any user / any PBX) to reset.
        /// </summary>
        void ResetMXPClient(ATGuid? a_user, ATGuid? a_pbx);

        /// <summary>
        /// Removes the certificates; false when one of them does not exist.
        /// </summary>
        bool ClearCert(ATGuidCollection a_certs);

        /// <summary>
        /// Removes the certificate; an unknown one throws when a_throwException is set.
        /// </summary>
        void ClearCert(ATGuid a_cert, bool a_throwException);

        /// <summary>
        /// Removes the certificates; an unknown one throws when a_throwException is set.
        /// </summary>
        void ClearCert(ATGuidCollection a_certs, bool a_throwException);

        /// <summary>
        /// Locks or unlocks the certificate.
        /// </summary>
        void SetCertLock(ATGuid a_cert, bool a_locked);

        /// <summary>
        /// Locks or unlocks the certificates.
        /// </summary>
        void SetCertLock(ATGuidCollection a_certs, bool a_locked);

        /// <summary>
        /// A copy of the certificate; throws for an unknown one.
        /// </summary>
        TMXPCertItem GetCertInfo(ATGuid a_cert);

        /// <summary>
        /// Copies of the matching certificates (null: any), oldest first.
        /// </summary>
        List<TMXPCertItem> QueryCertInfoByOwner(ATGuid? a_user, ATGuid? a_pbx, ATTMXPCertState? a_state);

        /// <summary>
        /// Expires the matching certificates whose TAN or lifetime has run out (null: any).
        /// </summary>
        void UpdateCertStatus(ATGuid? a_user, ATGuid? a_pbx);

        /// <summary>
        /// Brings the given certificates up to date, in place.
        /// </summary>
        void UpdateCertStatus(List<TMXPCertItem> a_certs);

        /// <summary>
        /// The certificate's sessions that started within a_back before now (open ones too), by start.
        /// </summary>
        List<TMXPLogItem> QueryLogDataByCert(ATGuid a_cert, TimeSpan a_back);

        /// <summary>
        /// The certificate server's version, reached through the general web proxy settings.
        /// </summary>
        Version GetCertServerVersion(bool a_throwException);

        /// <summary>
        /// The certificate server's version, reached through the given web proxy.
        /// </summary>
        Version GetCertServerVersion(bool a_throwException, string a_proxyHost, int a_proxyPort, bool a_authenticationEnabled, string a_authenticationMode, string a_authenticationUser, string a_authenticationPassword);
    }
}
