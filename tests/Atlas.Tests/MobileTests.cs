/*
 * Tests the mobile control actions. Activating users on a mobile PBX issues a certificate with a
 * TAN; user states can be queried, reset and cleared. The resulting device list can be filtered,
 * locked, unlocked and deleted. The constructor creates the mobile PBX through the PBX action and
 * keeps its Guid in m_pbx. Run sends a list of user Guids to one configuration action and returns
 * the parameter, whose user table the action fills with a state and an info text per row. Cert and
 * Devices read the certificate store and device list afterwards, and Change edits stored
 * certificates directly to set expiry times.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Net.Sockets;
using System.Reflection;
using CALBEREL.Atlas.Telephony.Config;
using CALBEREL.Atlas.Telephony.Config.MXP;
using CALBEREL.Atlas.Visualization;
using CALBEREL.Atlas.Visualization.ATVisualServices;
using CALBEREL.Atlas.Visualization.Config.Telephony;
using Xunit;
using Modes = CALBEREL.Atlas.Visualization.Config.Telephony.CFGMobileControlConfigurationActionParam_ActivationSettings.ActivationModes;

namespace CALBEREL.Atlas.Tests
{
    public class MobileTests
    {
        private const string cConfig = "ActionManager.MobileControlConfiguration";
        private const string cDevice = "MobileControlDevice.ActionManager";
        private const string cDevices = "MobileControlDeviceContainer.ActionManager";
        /// <summary>
        /// User Guids used by the tests. cNobody matches no user and is expected back as
        /// ERROR_UNKNOWN_USER.
        /// </summary>
        private const string cAnna = "6a060513-33b7-4aeb-9c1e-98325cbaef6d";
        private const string cTom = "1b1b9083-6850-4a21-8222-203084a338d1";
        private const string cLena = "9c925321-7e63-453a-946b-06b39311e696";
        private const string cNobody = "11111111-2222-3333-4444-555555555555";

        /// <summary>
        /// Guid of the mobile PBX made for each test, kept as a string because MobilePBXGuid takes
        /// a string.
        /// </summary>
        private readonly string m_pbx;

        public MobileTests()
        {
            TestHost.Start();
            // The new-PBX parameter comes from the mobile container with a fixed Guid as object
            // id. It is filled in and executed back, and the created PBX is then found by its
            // name.
            var l_param = TestHost.Param<CFGPBXParam>("ActionManager.TelConfig.PBXContainerMobile", "PBX.ActionIdNew", null, "00000000-0000-0000-0000-000000000712");
            l_param.Name = "Mobile1";
            l_param.HostIPAddress = "127.0.0.1";
            l_param.Port = 5001;
            l_param.MXPConnectionOverServer = true;
            Assert.Equal(EnActionResult.Ok, TestHost.Exec("ActionManager.TelConfig.PBXContainerMobile", "PBX.ActionIdNew", null, null, l_param).Result);
            m_pbx = ConfigVisTelephonyServices.GetTelephonyConfigManager().PBXManager.Query(ATTPBXQueryParam.All, null).Cast<ATTPBXObjectSerial>().Single(p => p.Name == "Mobile1").Guid.ToString();
        }

        /// <summary>
        /// The settings manager is reached through its Instance property. The tests read
        /// certificates and add sessions through it.
        /// </summary>
        private static ATTMXPSettingsManager Mxp
        {
            get { return ATTMXPSettingsManager.Instance; }
        }

        /// <summary>
        /// Builds a parameter for the mobile PBX with the given activation mode and adds one row
        /// per user Guid in order. Row i therefore belongs to the i-th user. The named action
        /// writes its results into this same object, so it is returned rather than the result's
        /// parameter.
        /// </summary>
        private CFGMobileControlConfigurationActionParam Run(string a_action, Modes a_mode, params string[] a_users)
        {
            var l_param = new CFGMobileControlConfigurationActionParam { MobilePBXGuid = m_pbx };
            l_param.ActivationSettings.ActivationMode = a_mode;
            foreach (string l_user in a_users)
            {
                l_param.Users.Tables[0].Rows.Add(l_user);
            }
            Assert.Equal(EnActionResult.Ok, TestHost.Exec(cConfig, "MobileControlConfiguration." + a_action, null, null, l_param).Result);
            return l_param;
        }

        private static ATTMXPUserState State(CFGMobileControlConfigurationActionParam a_param, int a_row)
        {
            // The row holds the state as the enum value itself, so a direct cast works.
            return (ATTMXPUserState)a_param.Users.Tables[0].Rows[a_row]["UserState"];
        }

        private static string Info(CFGMobileControlConfigurationActionParam a_param, int a_row)
        {
            return (string)a_param.Users.Tables[0].Rows[a_row]["UserStateInfo"];
        }

        private static TMXPCertItem Cert(string a_user)
        {
            // Single requires exactly one certificate for that user at the time of the call.
            return Mxp.QueryCertInfoByOwner(new ATGuid(a_user), null, null).Single();
        }

        private static Dictionary<string, CFGMobileControlDevice> Devices(string a_filter = null)
        {
            // Only the first filter element is set. A null or lone * value lists every device, as
            // DeviceListFiltersOnNames shows.
            IATVisualFilter l_filter = ConfigVisTelephonyServices.CreateMobileControlDeviceContainerFilter();
            l_filter.GetFilterElements()[0].FilterValue = a_filter;
            // Keyed by resource ID, which equals the certificate Guid string used for the device
            // actions.
            return ConfigVisTelephonyServices.CreateMobileControlDeviceContainerResources("MobileControlDeviceContainer", l_filter)
                .Cast<ATVisualResource>().ToDictionary(r => r.ID, r => (CFGMobileControlDevice)r.ObjectData);
        }

        private static ATVisualParamObjectMultiSelect Select(params string[] a_ids)
        {
            // Builds the multi-select parameter the container's batch actions take.
            var l_select = new ATVisualParamObjectMultiSelect();
            foreach (string l_id in a_ids)
            {
                l_select.Add(l_id);
            }
            return l_select;
        }

        /// <summary>Changes the stored certificates (a device or the clock would do it).</summary>
        private static void Change(Action<TMXPCertItem> a_change)
        {
            // Reads the instance's private m_certs list by reflection and applies the change to
            // every certificate in it, not only to one user's.
            var l_certs = (List<TMXPCertItem>)typeof(ATTMXPSettingsManager).GetField("m_certs", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(Mxp);
            l_certs.ForEach(a_change);
        }

        [Fact]
        public void ActivateSetupGivesEachUserATanAndMarksTheUnknownUser()
        {
            // The third Guid matches no user, so only the first two get a certificate.
            var l_result = Run("ActionIDActivateMXP", Modes.Setup, cAnna, cTom, cNobody);

            Assert.Equal(ATTMXPUserState.OK, State(l_result, 0));
            Assert.Equal("Berg, Anna", l_result.Users.Tables[0].Rows[0]["UserName"]);
            // The info text is the success text, then " TAN: " and the certificate's TAN.
            Assert.Equal(ResX.Ids_MXPUserState_ActivateMXP_OK + " TAN: " + Cert(cAnna).TAN, Info(l_result, 0));
            Assert.Equal(ResX.Ids_MXPUserState_ActivateMXP_OK + " TAN: " + Cert(cTom).TAN, Info(l_result, 1));
            // A certificate just issued is in the Initializing state.
            Assert.Equal(ATTMXPCertState.Initializing, Cert(cTom).ATState);
            Assert.Equal(ATTMXPUserState.ERROR_UNKNOWN_USER, State(l_result, 2));
            Assert.Equal(ResX.Ids_MXPUserState_UnknownUser, Info(l_result, 2));
            // Exactly two certificates exist, one per known user; the unknown user has none.
            Assert.Equal(2, Mxp.QueryCertInfoByOwner(null, null, null).Count);

            // The user name column is optional.
            var l_plain = new CFGMobileControlConfigurationActionParam { MobilePBXGuid = m_pbx };
            // With the UserName column removed, the action still fills in the state.
            l_plain.Users.Tables[0].Columns.Remove("UserName");
            l_plain.Users.Tables[0].Rows.Add(cLena);
            Assert.Equal(EnActionResult.Ok, TestHost.Exec(cConfig, "MobileControlConfiguration.ActionIDActivateMXP", null, null, l_plain).Result);
            Assert.Equal(ATTMXPUserState.OK, State(l_plain, 0));
        }

        [Fact]
        public void ActivateUpdateKeepsTheTanUnlessForced()
        {
            Run("ActionIDActivateMXP", Modes.Setup, cAnna, cTom);
            // The TAN from setup is kept for comparison after the updates.
            string l_tan = Cert(cAnna).TAN;

            // Update mode keeps the existing TAN and reports it with the update text. The unknown
            // user is marked as before.
            var l_result = Run("ActionIDActivateMXP", Modes.Update, cAnna, cNobody);
            Assert.Equal(ResX.Ids_MXPUserState_ActivateMXP_OK_Update + " TAN: " + l_tan, Info(l_result, 0));
            Assert.Equal(ATTMXPUserState.ERROR_UNKNOWN_USER, State(l_result, 1));

            var l_param = new CFGMobileControlConfigurationActionParam { MobilePBXGuid = m_pbx };
            l_param.ActivationSettings.ActivationMode = Modes.Update;
            // ForceRenewTAN makes the update issue a new TAN, and the info text ends with the new
            // one.
            l_param.ActivationSettings.ForceRenewTAN = true;
            l_param.Users.Tables[0].Rows.Add(cAnna);
            TestHost.Exec(cConfig, "MobileControlConfiguration.ActionIDActivateMXP", null, null, l_param);
            Assert.NotEqual(l_tan, Cert(cAnna).TAN);
            Assert.EndsWith("TAN: " + Cert(cAnna).TAN, Info(l_param, 0));
        }

        [Fact]
        public void ActivateOnAPbxThatIsNotMobileFailsPerUser()
        {
            // Takes the first PBX whose type is not Mobile. The action as a whole still returns
            // Ok, but the user row is ERROR_UNKNOWN and no certificate is made.
            string l_softswitch = ConfigVisTelephonyServices.GetTelephonyConfigManager().PBXManager.Query(ATTPBXQueryParam.All, null).Cast<ATTPBXObjectSerial>().First(p => p.PBXType != ATTPBXType.Mobile).Guid.ToString();
            var l_param = new CFGMobileControlConfigurationActionParam { MobilePBXGuid = l_softswitch };
            l_param.Users.Tables[0].Rows.Add(cAnna);

            Assert.Equal(EnActionResult.Ok, TestHost.Exec(cConfig, "MobileControlConfiguration.ActionIDActivateMXP", null, null, l_param).Result);
            Assert.Equal(ATTMXPUserState.ERROR_UNKNOWN, State(l_param, 0));
            Assert.Empty(Mxp.QueryCertInfoByOwner(null, null, null));
        }

        [Fact]
        public void GetUserStateReportsWithoutActivating()
        {
            // GetUserState only reports. A user without a certificate reads VALID_FOR_ACTIVATE,
            // and no certificate is created.
            var l_before = Run("ActionIDGetUserState", Modes.No, cAnna, cNobody);
            Assert.Equal(ATTMXPUserState.VALID_FOR_ACTIVATE, State(l_before, 0));
            Assert.Equal(ResX.Ids_MXPUserState_ValidForActivate, Info(l_before, 0));
            Assert.Equal(ResX.Ids_MXPUserState_UnknownUser, Info(l_before, 1));
            Assert.Empty(Mxp.QueryCertInfoByOwner(null, null, null));

            Run("ActionIDActivateMXP", Modes.Setup, cAnna);
            var l_after = Run("ActionIDGetUserState", Modes.No, cAnna, cTom);
            Assert.Equal(ATTMXPUserState.OK, State(l_after, 0));
            Assert.Equal(ResX.Ids_MXPUserState_Valid, Info(l_after, 0));
            // After only the first user is activated, querying the second user in Update mode
            // gives the Valid_Update_FF text.
            Assert.Equal(ResX.Ids_MXPUserState_Valid_Update_FF, Info(Run("ActionIDGetUserState", Modes.Update, cTom), 0));
        }

        [Fact]
        public void ResetMarksOnlyTheCertificatesOfTheGivenUsers()
        {
            Run("ActionIDActivateMXP", Modes.Setup, cAnna, cTom);
            // Reset is requested for one known user and the unknown Guid.
            var l_result = Run("ActionIDResetMXPClients", Modes.No, cAnna, cNobody);

            Assert.Equal(ResX.Ids_MXPUserState_ResetMXPClients_OK, Info(l_result, 0));
            Assert.Equal(ATTMXPUserState.ERROR_UNKNOWN_USER, State(l_result, 1));
            // Only the named user's certificate gets ResetPending; the other keeps None.
            Assert.Equal(ATTMXPCertInfoFlags.ResetPending, Cert(cAnna).ATFlags);
            Assert.Equal(ATTMXPCertInfoFlags.None, Cert(cTom).ATFlags);
        }

        [Fact]
        public void ClearRemovesOnlyTheCertificatesOfTheGivenUsers()
        {
            Run("ActionIDActivateMXP", Modes.Setup, cAnna, cTom);
            var l_result = Run("ActionIDClearMXP", Modes.No, cAnna, cNobody);

            Assert.Equal(ResX.Ids_MXPUserState_ClearMXP_OK, Info(l_result, 0));
            Assert.Equal(ATTMXPUserState.ERROR_UNKNOWN_USER, State(l_result, 1));
            // Only the certificate of the user not named in the clear remains.
            Assert.Equal(cTom, Mxp.QueryCertInfoByOwner(null, null, null).Single().User);
        }

        /// <summary>
        /// Rows: general proxy reachable; explicit proxy reachable; explicit proxy unreachable;
        /// general proxy with the explicit settings pointing at a closed port. Only the third
        /// fails, so the explicit host and port are used only when OverrideGeneralSettings is set.
        /// </summary>
        [Theory]
        [InlineData(false, true, EnActionResult.Ok)]
        [InlineData(true, true, EnActionResult.Ok)]
        [InlineData(true, false, EnActionResult.Error)]
        [InlineData(false, false, EnActionResult.Ok)]
        public void CertServerVersionThroughGeneralOrExplicitProxy(bool a_override, bool a_reachable, EnActionResult a_expected)
        {
            // A local listener stands in as the proxy. Stopping it before the call leaves its port
            // refusing connections.
            TcpListener l_proxy = TestHost.Listen();
            int l_port = TestHost.Port(l_proxy);
            if (!a_reachable)
            {
                l_proxy.Stop();
            }
            try
            {
                var l_param = new CFGMobileControlConfigurationActionParam();
                l_param.WebProxySettings.OverrideGeneralSettings = a_override;
                l_param.WebProxySettings.Host = "127.0.0.1";
                l_param.WebProxySettings.Port = l_port;
                var l_result = TestHost.Exec(cConfig, "MobileControlConfiguration.ActionIDGetCertServerVersion", null, null, l_param);

                Assert.Equal(a_expected, l_result.Result);
                // On success the reported version is 1.0.0; on error CertServerVersion is left
                // empty.
                Assert.Equal(a_expected == EnActionResult.Ok ? "1.0.0" : string.Empty, l_param.CertServerVersion);
            }
            finally
            {
                // Stop in finally also runs when an assertion fails.
                l_proxy.Stop();
            }
        }

        /// <summary>
        /// Three users are activated. No filter or a lone * lists all three. A lower-case name part
        /// matches a capitalised name, and * works as a trailing wildcard.
        /// </summary>
        [Theory]
        [InlineData(null, 3)]
        [InlineData("*", 3)]
        [InlineData("keller", 1)]
        [InlineData("Ann*", 1)]
        [InlineData("nobody", 0)]
        public void DeviceListFiltersOnNames(string a_filter, int a_count)
        {
            Run("ActionIDActivateMXP", Modes.Setup, cAnna, cTom, cLena);

            Dictionary<string, CFGMobileControlDevice> l_devices = Devices(a_filter);
            Assert.Equal(a_count, l_devices.Count);
            // A device that has never connected reports UnknownByLastDevice.
            Assert.All(l_devices.Values, d => Assert.Equal(CFGMobileControlDevice.States.UnknownByLastDevice, d.State));
        }

        [Fact]
        public void DetailsShowOwnerAndLastDevice()
        {
            Run("ActionIDActivateMXP", Modes.Setup, cAnna);
            ATGuid l_cert = Cert(cAnna).ATGuid;
            // Before any session, the details show the owner's full name, the group path and the
            // TAN waiting to be used.
            var l_waiting = TestHost.Param<CFGMobileControlDeviceParam>(cDevice, "MobileControlDevice.ActionIdDetails", null, l_cert.ToString());
            Assert.Equal("Anna Berg", l_waiting.UserFullName);
            Assert.Equal("Headquarters > Sales", l_waiting.UserConfigGroup);
            Assert.Equal(Cert(cAnna).TAN, l_waiting.TAN);

            DateTime l_start = DateTime.UtcNow.AddHours(-1);
            // First session by the owner, ten minutes long, with 100 received. The second starts
            // twenty minutes later, belongs to another user, has no end time and 5 received.
            Mxp.AddSession(l_cert, new TMXPLogItem { ATStart = l_start, ATEnd = l_start.AddMinutes(10), ATSessionTime = TimeSpan.FromMinutes(10), ATUser = new ATGuid(cAnna), ModelType = "Phone 9", Received = 100, Sent = 50, EndReason = "2;timeout" });
            Mxp.AddSession(l_cert, new TMXPLogItem { ATStart = l_start.AddMinutes(20), ATUser = new ATGuid(cTom), ModelType = "Phone 10", Received = 5 });
            var l_details = TestHost.Param<CFGMobileControlDeviceParam>(cDevice, "MobileControlDevice.ActionIdDetails", null, l_cert.ToString());

            // Once sessions exist, the state is Active and the TAN is no longer shown.
            Assert.Equal(CFGMobileControlDevice.States.Active, l_details.State);
            Assert.Null(l_details.TAN);
            // Info names the user of the last session and adds the deleted-line text.
            Assert.Equal("Tom Keller, " + ResX.Ids_MobileControlDeviceLineDeleted, l_details.Info);
            Assert.Equal("Phone 10", l_details.LastDeviceModelType);
            Assert.True(l_details.LastDeviceActive);
            // Statistics cover both sessions: 2 sessions, 100 + 5 = 105 received, and 1 change of
            // user from the owner to the other user.
            Assert.Equal(2, l_details.StatSessionCount);
            Assert.Equal(105, l_details.StatReceived);
            Assert.Equal(1, l_details.StatUserChanges);
            // Sending the filled details back to the action is accepted.
            Assert.Equal(EnActionResult.Ok, TestHost.Exec(cDevice, "MobileControlDevice.ActionIdDetails", null, l_cert.ToString(), l_details).Result);
        }

        [Fact]
        public void LockAndUnlockOneDevice()
        {
            Run("ActionIDActivateMXP", Modes.Setup, cAnna, cTom);
            // The device id used by the single-device actions is the certificate's Guid string.
            string l_anna = Cert(cAnna).Guid;

            Assert.Equal(EnActionResult.Ok, TestHost.Exec(cDevice, "MobileControlDevice.ActionIdLock", null, l_anna, null).Result);
            Assert.Equal(CFGMobileControlDevice.States.LockedByLastDevice, Devices()[l_anna].State);
            // Locking affects only that device; the other stays UnknownByLastDevice.
            Assert.Equal(CFGMobileControlDevice.States.UnknownByLastDevice, Devices()[Cert(cTom).Guid].State);

            Assert.Equal(EnActionResult.Ok, TestHost.Exec(cDevice, "MobileControlDevice.ActionIdUnlock", null, l_anna, null).Result);
            Assert.Equal(CFGMobileControlDevice.States.UnknownByLastDevice, Devices()[l_anna].State);
            // Locking an id that matches no certificate fails.
            Assert.Equal(EnActionResult.Error, TestHost.Exec(cDevice, "MobileControlDevice.ActionIdLock", null, cNobody, null).Result);
        }

        [Fact]
        public void DeleteOneDevice()
        {
            Run("ActionIDActivateMXP", Modes.Setup, cAnna, cTom);
            string l_anna = Cert(cAnna).Guid;

            Assert.Equal(EnActionResult.Ok, TestHost.Exec(cDevice, "MobileControlDevice.ActionIdDelete", null, l_anna, null).Result);
            Assert.Equal(new[] { Cert(cTom).Guid }, Devices().Keys);
            // Deleting the same device a second time fails.
            Assert.Equal(EnActionResult.Error, TestHost.Exec(cDevice, "MobileControlDevice.ActionIdDelete", null, l_anna, null).Result);
        }

        [Fact]
        public void LockAndUnlockSelectedDevices()
        {
            Run("ActionIDActivateMXP", Modes.Setup, cAnna, cTom, cLena);
            var l_select = Select(Cert(cAnna).Guid, Cert(cTom).Guid);

            Assert.Equal(EnActionResult.Ok, TestHost.Exec(cDevices, "MobileControlDevice.ActionIdLockMultiple", null, null, l_select).Result);
            Assert.Equal(2, Devices().Values.Count(d => d.State == CFGMobileControlDevice.States.LockedByLastDevice));
            // The certificate of the third user, not in the selection, keeps its flags at None.
            Assert.Equal(ATTMXPCertInfoFlags.None, Cert(cLena).ATFlags);

            Assert.Equal(EnActionResult.Ok, TestHost.Exec(cDevices, "MobileControlDevice.ActionIdUnlockMultiple", null, null, l_select).Result);
            Assert.DoesNotContain(Devices().Values, d => d.State == CFGMobileControlDevice.States.LockedByLastDevice);
        }

        [Fact]
        public void DeleteSelectedDevices()
        {
            Run("ActionIDActivateMXP", Modes.Setup, cAnna, cTom, cLena);

            Assert.Equal(EnActionResult.Ok, TestHost.Exec(cDevices, "MobileControlDevice.ActionIdDeleteMultiple", null, null, Select(Cert(cAnna).Guid, Cert(cTom).Guid)).Result);
            Assert.Equal(new[] { Cert(cLena).Guid }, Devices().Keys);
            // The batch delete fails without a selection.
            Assert.Equal(EnActionResult.Error, TestHost.Exec(cDevices, "MobileControlDevice.ActionIdDeleteMultiple", null, null, null).Result);
        }

        [Fact]
        public void ConfigurationLinkIsADisplayOnlyEntry()
        {
            var l_action = ((ATVisualActionManager)ConfigVisTelephonyServices.GetObject(cDevices)).Actions.Single(a => a.ActionID == "MobileControlDeviceContainer.ActionIdMobileControlConfiguration");
            // The configuration link is marked DisplayOnly, yet executing it still returns Ok.
            Assert.Equal(EnDisplayStyle.DisplayOnly, l_action.GetActionInfo(null, null, null).Properties["DisplayStyle"]);
            Assert.Equal(EnActionResult.Ok, TestHost.Exec(cDevices, l_action.ActionID, null, null, null).Result);
        }

        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public void CheckProxyAsksTheEdgeServer(bool a_reachable)
        {
            TcpListener l_proxy = TestHost.Listen();
            int l_port = TestHost.Port(l_proxy);
            if (!a_reachable)
            {
                l_proxy.Stop();
            }
            try
            {
                var l_param = new CFGPBXMXPCheckProxyParam { HostIPAddress = "127.0.0.1", Port = l_port };
                // In both cases the action itself returns Ok. Reachability shows only in IsError
                // and in the returned assembly version.
                Assert.Equal(EnActionResult.Ok, TestHost.Exec("ActionManager.TelConfig.PBXContainer", "PBX.ActionIdMXPPBXCheckProxy", null, null, l_param).Result);
                Assert.Equal(!a_reachable, l_param.IsError);
                Assert.Equal(a_reachable ? "1.0.0.0" : string.Empty, l_param.MXPPbxAssemblyVersion);
            }
            finally
            {
                l_proxy.Stop();
            }
        }

        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public void ExpiredTanOrCertificateShowsExpiredAndFreesTheUser(bool a_tan)
        {
            Run("ActionIDActivateMXP", Modes.Setup, cAnna);
            // Moves the TAN expiry or the certificate expiry a minute into the past, depending on
            // the case.
            Change(c =>
            {
                if (a_tan)
                {
                    c.ATTANExpired = DateTime.UtcNow.AddMinutes(-1);
                }
                else
                {
                    c.ATCertExpired = DateTime.UtcNow.AddMinutes(-1);
                }
            });

            Assert.Equal(CFGMobileControlDevice.States.Expired, Devices().Values.Single().State);
            Assert.Equal(ATTMXPCertState.Expired, Cert(cAnna).ATState);
            // Either expiry shows the device as Expired and sets the certificate state to Expired.
            // The user reads as valid for activation again.
            Assert.Equal(ATTMXPUserState.VALID_FOR_ACTIVATE, State(Run("ActionIDGetUserState", Modes.No, cAnna), 0));
        }

        [Fact]
        public void ActivatedCertificateExpiresOnlyWithItsLifetime()
        {
            Run("ActionIDActivateMXP", Modes.Setup, cAnna);
            Mxp.AddSession(Cert(cAnna).ATGuid, new TMXPLogItem { ATStart = DateTime.UtcNow, ATUser = new ATGuid(cAnna) });
            // Once a session exists, a TAN expiry in the past no longer expires the device; it
            // stays Active.
            Change(c => c.ATTANExpired = DateTime.UtcNow.AddDays(-1));

            Assert.Equal(CFGMobileControlDevice.States.Active, Devices().Values.Single().State);
        }

        /// <summary>
        /// With FilterFlags None, the locked device shows as locked: Lock is hidden and Unlock
        /// offered. With the interactive or cached filter it shows as unknown: Lock is offered and
        /// Unlock hidden.
        /// </summary>
        [Theory]
        [InlineData(ATTMXPCertInfoFilterFlags.None, CFGMobileControlDevice.States.LockedByLastDevice, false)]
        [InlineData(ATTMXPCertInfoFilterFlags.IncludedInteractive, CFGMobileControlDevice.States.UnknownByLastDevice, true)]
        [InlineData(ATTMXPCertInfoFilterFlags.IncludedCached, CFGMobileControlDevice.States.UnknownByLastDevice, true)]
        public void LockShowsOnlyInTheNormalView(ATTMXPCertInfoFilterFlags a_filter, CFGMobileControlDevice.States a_state, bool a_lockOffered)
        {
            Run("ActionIDActivateMXP", Modes.Setup, cAnna);
            string l_anna = Cert(cAnna).Guid;
            TestHost.Exec(cDevice, "MobileControlDevice.ActionIdLock", null, l_anna, null);
            Mxp.FilterFlags = a_filter;

            Assert.Equal(a_state, Devices()[l_anna].State);
            var l_manager = (ATVisualActionManager)ConfigVisTelephonyServices.GetObject(cDevice);
            // Asks for the action info of this device, so whether an action is hidden depends on
            // the device's state.
            bool Hidden(string a_action) => l_manager.Actions.Single(a => a.ActionID == a_action).GetActionInfo(l_anna, "MobileControlDevice.ObjectType", null).Properties.ContainsKey("Hidden");
            Assert.Equal(!a_lockOffered, Hidden("MobileControlDevice.ActionIdLock"));
            Assert.Equal(a_lockOffered, Hidden("MobileControlDevice.ActionIdUnlock"));
        }

        /// <summary>
        /// Rows: valid number and address; a too-short number; a letter in place of a digit; a
        /// number another user has; an address without a domain; interlock with an empty address;
        /// both empty. Errors combine as flags.
        /// </summary>
        [Theory]
        [InlineData("+49 170 5550101", "anna.berg@example.com", false, ATTMXPUserState.VALID_FOR_ACTIVATE)]
        [InlineData("12", "anna.berg@example.com", false, ATTMXPUserState.ERROR_MOBILE_NUMBER_INVALID)]
        [InlineData("+49 170 555O101", "anna.berg@example.com", false, ATTMXPUserState.ERROR_MOBILE_NUMBER_INVALID)]
        [InlineData("+49 170 5550102", "anna.berg@example.com", false, ATTMXPUserState.ERROR_MOBILE_NUMBER_USED)]
        [InlineData("+49 170 5550101", "anna.berg@", false, ATTMXPUserState.ERROR_NO_EMAIL)]
        [InlineData("+49 170 5550101", "", true, ATTMXPUserState.ERROR_NO_LOGIN | ATTMXPUserState.ERROR_NO_EMAIL)]
        [InlineData("", "", false, ATTMXPUserState.ERROR_MOBILE_NUMBER_INVALID | ATTMXPUserState.ERROR_NO_EMAIL)]
        public void UserStateBitsAndTheirTexts(string a_mobile, string a_email, bool a_interlock, ATTMXPUserState a_expected)
        {
            // The other user is activated first. After a refused activation, the final Single
            // check expects this to be the only certificate.
            Run("ActionIDActivateMXP", Modes.Setup, cTom);
            var l_users = CALBEREL.Atlas.Config.Base.User.UserManager;
            var l_anna = l_users.UserGet(new ATGuid(cAnna), User.ATUserIncludeFlag.None);
            l_anna.MobileNumber = a_mobile;
            l_anna.EMail = a_email;
            l_anna.Interlock = a_interlock;
            // The user's mobile number, e-mail and interlock flag are saved before the state query
            // and the activation.
            l_users.UserSave(l_anna, User.ATUserSaveFlag.UpdateAssignments);

            var l_state = Run("ActionIDGetUserState", Modes.Setup, cAnna);
            var l_activate = Run("ActionIDActivateMXP", Modes.Setup, cAnna);

            Assert.Equal(a_expected, State(l_state, 0));
            // A user valid for activation ends in OK after activating. Any error state comes back
            // the same from both actions.
            Assert.Equal(a_expected == ATTMXPUserState.VALID_FOR_ACTIVATE ? ATTMXPUserState.OK : a_expected, State(l_activate, 0));
            // The expected info text has one message per set flag, in this fixed order, joined by
            // newlines.
            var l_texts = new List<string>();
            if (a_expected.HasFlag(ATTMXPUserState.ERROR_MOBILE_NUMBER_INVALID))
            {
                l_texts.Add(ResX.Ids_MXPUserState_MobileNumberInvalid);
            }
            if (a_expected.HasFlag(ATTMXPUserState.ERROR_MOBILE_NUMBER_USED))
            {
                l_texts.Add(ResX.Ids_MXPUserState_MobileNumberUsed);
            }
            if (a_expected.HasFlag(ATTMXPUserState.ERROR_NO_LOGIN))
            {
                l_texts.Add(ResX.Ids_MXPUserState_NoAtlasLogin);
            }
            if (a_expected.HasFlag(ATTMXPUserState.ERROR_NO_EMAIL))
            {
                l_texts.Add(ResX.Ids_MXPUserState_NoEMail);
            }
            if (l_texts.Count > 0)
            {
                Assert.Equal(string.Join("\n", l_texts), Info(l_state, 0));
                Assert.Equal(string.Join("\n", l_texts), Info(l_activate, 0));
                Assert.Single(Mxp.QueryCertInfoByOwner(null, null, null));
            }
        }

        [Fact]
        public void ChangedMobileNumberBlocksTheUpdate()
        {
            // The user is activated, and the TAN is kept before the mobile number is changed.
            Run("ActionIDActivateMXP", Modes.Setup, cAnna);
            string l_tan = Cert(cAnna).TAN;
            var l_users = CALBEREL.Atlas.Config.Base.User.UserManager;
            var l_anna = l_users.UserGet(new ATGuid(cAnna), User.ATUserIncludeFlag.None);
            l_anna.MobileNumber = "+49 170 5550199";
            l_users.UserSave(l_anna, User.ATUserSaveFlag.UpdateAssignments);

            var l_result = Run("ActionIDActivateMXP", Modes.Update, cAnna);
            // After the mobile number changes, the update is refused with
            // ERROR_MOBILE_NUMBER_DIFFERENT and the stored TAN is left unchanged.
            Assert.Equal(ATTMXPUserState.ERROR_MOBILE_NUMBER_DIFFERENT, State(l_result, 0));
            Assert.Equal(ResX.Ids_MXPUserState_MobileNumberDifferent, Info(l_result, 0));
            Assert.Equal(l_tan, Cert(cAnna).TAN);
        }
    }
}
