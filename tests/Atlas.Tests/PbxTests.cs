/*
 * Tests the PBX actions of the telephony configuration through the test host, sometimes as shell
 * command lines and sometimes as typed parameter objects passed to TestHost.Exec. A test creates
 * PBXs with New, changes them by executing actions, and reads them back either from the
 * configuration store (Store, Stored) or through the property action (Property). LineCreation,
 * AddRange and CreateLines run the line-creation action in its different modes, and Hidden reads
 * whether an action is offered for a given object. The tests expect the store to start with a
 * single pre-existing softswitch PBX: a refused creation leaves exactly one PBX, and the list
 * shows three entries after two are added. New and the line helpers are internal so other test
 * classes can reuse them.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Net.Sockets;
using System.Reflection;
using CALBEREL.Atlas.Telephony.Config;
using CALBEREL.Atlas.Visualization;
using CALBEREL.Atlas.Visualization.ATVisualServices;
using CALBEREL.Atlas.Visualization.Config.Telephony;
using Xunit;

namespace CALBEREL.Atlas.Tests
{
    /// <summary>
    /// PBX jobs: create in the three containers, properties and var-config wrappers, remove, dial param,
    /// diagnostic, transactions, line creation from ranges, warnings, connectivity, extended settings info.
    /// </summary>
    public class PbxTests
    {
        /// <summary>
        /// Parent object ids of the three PBX containers. New passes one of them as the object id
        /// of the create command.
        /// </summary>
        private const string cFixnetId = "00000000-0000-0000-0000-000000000711";
        private const string cFreeSwitchId = "00000000-0000-0000-0000-000000000715";
        private const string cMobileId = "00000000-0000-0000-0000-000000000712";
        /// <summary>
        /// Action manager for actions on a single PBX. It is internal so other test classes can
        /// name it.
        /// </summary>
        internal const string cPbx = "ActionManager.TelConfig.PBX";
        /// <summary>
        /// Action manager for the connectivity check and for the generic settings queries, which
        /// take their object from the parameter rather than from the object id.
        /// </summary>
        private const string cTel = "ActionManager.TelConfig";
        private const string cProperty = "PBX.ActionIdProperty";
        private const string cCreation = "PBX.ActionIdPBXLineCreation";

        /// <summary>
        /// xUnit builds a new instance for every test, so the host start and the settings below run
        /// before each test.
        /// </summary>
        public PbxTests()
        {
            TestHost.Start();
            // Shortens the step time to 20 ms so that state changes the tests observe, such as the
            // diagnostic restart, begin quickly.
            TestHost.Settings(("PbxStandInStepMilliseconds", "20"));
        }

        internal static IATTConfigManager Store
        {
            // Asks the service for the manager on every access rather than caching it.
            get { return ConfigVisTelephonyServices.GetTelephonyConfigManager(); }
        }

        internal static ATTPBXObjectSerial Stored(ATGuid a_guid)
        {
            // Single throws when the guid matches no PBX, so this also asserts that the PBX still
            // exists.
            return Store.PBXManager.Query(ATTPBXQueryParam.ByGuid, a_guid.ToString()).Cast<ATTPBXObjectSerial>().Single();
        }

        /// <summary>Creates a PBX through the shell's exec of PBX.ActionIdNew in the container Fixnet, FreeSwitch or Mobile.</summary>
        internal static ATGuid New(string a_name, string a_fields, string a_container = "Fixnet")
        {
            // Any container name other than Fixnet or Mobile falls through to the softswitch
            // container's id.
            string l_id = a_container == "Fixnet" ? cFixnetId : a_container == "Mobile" ? cMobileId : cFreeSwitchId;
            // The shell line has the form "exec <manager> <action> - <object id> Name=...
            // <fields>". When creation is refused, Assert.Contains throws a ContainsException, and
            // NewRefusesTypeAnyAndADuplicateName relies on that.
            Assert.Contains("result: Ok", TestHost.Shell($"exec ActionManager.TelConfig.PBXContainer{a_container} PBX.ActionIdNew - {l_id} Name={a_name} {a_fields}"));
            // Looks the new PBX up by exact name. If two PBXs share the name, Single throws.
            return Store.PBXManager.Query(ATTPBXQueryParam.All, null).Cast<ATTPBXObjectSerial>().Single(p => p.Name == a_name).Guid;
        }

        /// <summary>Creates the dial param Munich, +49 (89) 1234, through the shell; gives its Guid.</summary>
        internal static ATGuid DialParam()
        {
            // The shell output is not checked. A failed creation shows up only when Single fails
            // on the next line.
            TestHost.Shell("exec ActionManager.TelConfig.DialParamContainer DialParam.ActionIdNew - - m_name=Munich m_countryPreDialNumber=49 m_cityPreDialNumber=89 m_mainNumber=1234");
            // Single allows only one dial param in the store, so calling this twice in one test
            // throws.
            return Store.DialParamManager.Query(ATTDialParamQueryParam.All, null).Cast<ATTDialParamObjectSerial>().Single().Guid;
        }

        /// <summary>A loopback port: listened on when a_listener is kept, else closed.</summary>
        private static int Port(out TcpListener a_listener)
        {
            // The caller owns the listener and must Stop it. While it runs, the port accepts
            // connections; after Stop, nothing listens there.
            a_listener = TestHost.Listen();
            return TestHost.Port(a_listener);
        }

        private static CFGPBXParam Property(ATGuid a_pbx)
        {
            // The property action's parameter, fetched for an existing PBX, holds that PBX's
            // current values. Tests edit it and pass it back to Exec.
            return TestHost.Param<CFGPBXParam>(cPbx, cProperty, null, a_pbx.ToString());
        }

        private static bool Hidden(string a_manager, string a_action, string a_objectId)
        {
            var l_manager = (ATVisualActionManager)ConfigVisTelephonyServices.GetObject(a_manager);
            // Only the presence of the "Hidden" key counts, not its value. The action is looked up
            // by id for this one object.
            return l_manager.Actions.First(a => a.ActionID == a_action).GetActionInfo(a_objectId, null, null).Properties.ContainsKey("Hidden");
        }

        private static IATVisualActionResult Connectivity(ATGuid a_pbx)
        {
            // Sends the PBX's current property parameter as input, so the check uses the host and
            // port stored for that PBX.
            return TestHost.Exec(cTel, "PBX.ActionConnectivity", null, a_pbx.ToString(), Property(a_pbx));
        }

        private static void AssertFields(CFGPBXParam a_param, string a_fields)
        {
            // Each space-separated token is split at its first '=' only. For example
            // "CiscoSIPProxyCustom=sip:proxy" gives ["CiscoSIPProxyCustom", "sip:proxy"]. Values
            // therefore cannot contain spaces but may contain '='.
            foreach (string[] l_field in a_fields.Split(' ').Select(f => f.Split('=', 2)))
            {
                // The token name must match exactly one public member of CFGPBXParam, either a
                // property or a field. Otherwise Single throws.
                MemberInfo l_member = typeof(CFGPBXParam).GetMember(l_field[0]).Single();
                object l_value = l_member is PropertyInfo l_prop ? l_prop.GetValue(a_param) : ((FieldInfo)l_member).GetValue(a_param);
                // Compares text ignoring case. This lets "True" match a bool, "2555" match an int,
                // and "Pbx" match an enum value printed by name.
                Assert.True(string.Equals(l_field[1], Convert.ToString(l_value), StringComparison.OrdinalIgnoreCase), l_field[0] + " = " + l_value);
            }
        }

        /// <summary>
        /// Without a PbxType the create is refused with a prompt to pick a type. The name check
        /// also ignores case across containers: "office" in the softswitch container is refused
        /// once "Office" exists in Fixnet.
        /// </summary>
        [Fact]
        public void NewRefusesTypeAnyAndADuplicateName()
        {
            string l_out = TestHost.Shell($"exec ActionManager.TelConfig.PBXContainerFixnet PBX.ActionIdNew - {cFixnetId} Name=NoType HostIPAddress=127.0.0.1");
            Assert.Contains("Select the type of the telephone system.", l_out);
            // Only the pre-existing softswitch remains, so the refused create stored nothing.
            Assert.Single(Store.PBXManager.Query(ATTPBXQueryParam.All, null));
            New("Office", "PbxType=3 HostIPAddress=127.0.0.1 Port=5060");
            Assert.Throws<Xunit.Sdk.ContainsException>(() => New("office", "", "FreeSwitch"));
        }

        /// <summary>
        /// A row marked Deleted in the default LineSettings table must not make creation fail. The
        /// PBX still ends up with exactly one line setting.
        /// </summary>
        [Fact]
        public void NewSkipsADeletedLineSettingRow()
        {
            var l_param = TestHost.Param<CFGPBXParam>("ActionManager.TelConfig.PBXContainerFixnet", "PBX.ActionIdNew", "", cFixnetId);
            l_param.Name = "Office";
            l_param.PbxType = 3;
            l_param.HostIPAddress = "127.0.0.1";
            // Delete only marks the row; it stays in the table with the Deleted row state, which
            // the create action has to handle.
            l_param.LineParameters.Tables["LineSettings"].Rows[0].Delete();
            Assert.Equal(EnActionResult.Ok, TestHost.Exec("ActionManager.TelConfig.PBXContainerFixnet", "PBX.ActionIdNew", "", cFixnetId, l_param).Result);
            Assert.Single(Store.PBXManager.Query(ATTPBXQueryParam.All, null).Cast<ATTPBXObjectSerial>().Single(p => p.Name == "Office").PBXLineVarConfig);
        }

        /// <summary>
        /// Each row creates a PBX in one container, reads the typed fields back, saves them
        /// unchanged, and reads them again.
        /// </summary>
        [Theory]
        [InlineData("Fixnet", "PbxType=4 AlcatelHost=127.0.0.1 AlcatelPort=2555 AlcatelTerminalHost=th AlcatelTerminalPort=23 AlcatelTerminalUser=tu AlcatelTerminalPwd=tp")]
        [InlineData("Fixnet", "PbxType=5 AvayaHost=127.0.0.1 AvayaPort=4721 AvayaSwitchName=sw AvayaUser=u AvayaPwd=p")]
        [InlineData("Fixnet", "PbxType=6 TCPUserPwdUser=bu TCPUserPwdPwd=bp")]
        [InlineData("Fixnet", "PbxType=7 CiscoAXLHost=axl CiscoAXLSSL=True CiscoAXLUser=cu CiscoAXLPwd=cp CiscoSIPLocalHost=lh CiscoSIPLocalPort=5060 CiscoIsSIPProxyCustom=True CiscoSIPProxyCustom=sip:proxy")]
        [InlineData("Fixnet", "PbxType=8 TCPUserPwdHost=pbx.example TCPUserPwdPort=80 TCPUserPwdUser=iu TCPUserPwdPwd=ip ConnectionType=1")]
        [InlineData("Fixnet", "PbxType=12 TelesC5SIPAuthenticateUser=tu TelesC5SIPAuthenticatePwd=tp TelesC5IsSIPLocalCustom=True TelesC5SIPLocalCustom=sip:local TelesC5SIPProxyHost=ph TelesC5SIPProxyPort=5070 TelesC5SIPProxySecure=True")]
        [InlineData("Fixnet", "PbxType=13 HostSIPURI=sip:gw.example")]
        [InlineData("Fixnet", "PbxType=14 TCPUserPwdHost=127.0.0.1 TCPUserPwdPort=3000 TCPUserPwdUser=ou TCPUserPwdPwd=op")]
        [InlineData("FreeSwitch", "FreeSwitchGatewayGatewayHost=127.0.0.1 FreeSwitchGatewayGatewayPort=5070 FreeSwitchGatewayLocalHost=10.0.0.1 FreeSwitchGatewayLocalPort=5080 FreeSwitchGatewayB2BuaEnabled=True FreeSwitchGatewayType=Pbx FreeSwitchGatewayCallerIdType=3 FreeSwitchGatewayJitterBufferMaxSize=300 FreeSwitchGatewayGlobalFmcExt=99")]
        [InlineData("Mobile", "MXPConnectionOverServer=True HostIPAddress=127.0.0.1 Port=4444 MXPConnectionOverProxy=True MXPHostIPAddressProxy=10.0.0.2 MXPPortProxy=99 MXPHostIPAddressPBXToProxy=10.0.0.3 MXPPortPBXToProxy=98 MXPCertExpirationDays=30 MXPCertWLANConnect=wlan MXPCertWLANPort=8")]
        public void NewInEachContainerAndPropertyRoundTripTheTypedFields(string a_container, string a_fields)
        {
            ATGuid l_pbx = New("Typed", a_fields, a_container);
            // The expected type comes from the container, or for Fixnet from characters 8 and 9 of
            // the fields. "PbxType=4 A..." yields "4 ", which int.Parse accepts with its trailing
            // space; "PbxType=12 T..." yields "12".
            Assert.Equal(a_container == "Mobile" ? ATTPBXType.Mobile : a_container == "FreeSwitch" ? ATTPBXType.FreeSwitchGateway : (ATTPBXType)int.Parse(a_fields.Substring(8, 2)), Stored(l_pbx).PBXType);
            CFGPBXParam l_shown = Property(l_pbx);
            AssertFields(l_shown, a_fields);
            // Saving the parameter exactly as shown must not change any typed field. The second
            // AssertFields checks this.
            Assert.Equal(EnActionResult.Ok, TestHost.Exec(cPbx, cProperty, null, l_pbx.ToString(), l_shown).Result);
            AssertFields(Property(l_pbx), a_fields);
        }

        /// <summary>
        /// Shows that typed fields are written into the PBX's VarConfig, that a password made only
        /// of asterisks keeps the stored one, and that added extended-setting rows are saved.
        /// </summary>
        [Fact]
        public void PropertyEditsTypedFieldsAndExtendedSettingsAndKeepsAMaskedPassword()
        {
            ATGuid l_pbx = New("Branch", "PbxType=4 AlcatelHost=127.0.0.1 AlcatelPort=2555 AlcatelTerminalUser=adm AlcatelTerminalPwd=secret AuthenticationRetryCount=3");
            CFGPBXParam l_param = Property(l_pbx);
            // Before any masking, the property parameter returns the stored password in clear.
            Assert.Equal("secret", l_param.AlcatelTerminalPwd);
            l_param.Name = "Branch 2";
            l_param.AlcatelTerminalPort = 24;
            // A value made only of asterisks means "unchanged". The stored password must survive,
            // as the assertion below confirms.
            l_param.AlcatelTerminalPwd = "***************";
            DataTable l_grid = l_param.ExtendedSettings.Tables["ExtendedSettings"];
            // Column 4 of the ExtendedSettings grid holds the key name. Deleting the password's
            // row does not clear it, because the typed field still carries it.
            l_grid.Rows.Cast<DataRow>().Single(r => (string)r[4] == "TerminalPwd").Delete();
            // Columns are added in the order: flag, new row guid, empty guid, kind "CTIParameter",
            // key, value. This adds the key MyKey with value 42.
            l_grid.Rows.Add(false, ATGuid.NewGuid().ToString(), ATGuid.Empty.ToString(), "CTIParameter", "MyKey", "42");
            Assert.Equal(EnActionResult.Ok, TestHost.Exec(cPbx, cProperty, null, l_pbx.ToString(), l_param).Result);

            ATTPBXObjectSerial l_stored = Stored(l_pbx);
            Assert.Equal("Branch 2", l_stored.Name);
            // VarConfig stores every value as text, so port 24 is read back as "24".
            Assert.Equal("24", l_stored.VarConfig["TerminalPort"]);
            Assert.Equal("secret", l_stored.VarConfig["TerminalPwd"]);
            Assert.Equal("42", l_stored.VarConfig["MyKey"]);

            // A retry count of 0 removes the stored one.
            l_param = Property(l_pbx);
            // A retry count of 0 deletes the key instead of storing "0".
            l_param.AuthenticationRetryCount = 0;
            Assert.Equal(EnActionResult.Ok, TestHost.Exec(cPbx, cProperty, null, l_pbx.ToString(), l_param).Result);
            Assert.False(Stored(l_pbx).VarConfig.ContainsKey("AuthenticationRetryCount"));
        }

        /// <summary>
        /// The softswitch accepts typed fields, access-list entries and extended-setting rows in
        /// one save. Marking it Inactive stops its service.
        /// </summary>
        [Fact]
        public void PropertyOfTheSoftswitchTakesHostRowsAndStopsTheServiceWhenDeactivated()
        {
            ATGuid l_softswitch = CALBEREL.Atlas.Config.Base.Telephony.FreeSwitchGuid;
            CFGPBXParam l_param = Property(l_softswitch);
            l_param.FreeSwitchRtpStartPort = 31000;
            l_param.FreeSwitchLocalAclList.Add(new Telephony.Config.ATTConfigPBX.FreeSwitch.XccAclEntry { Address = "10.0.0.0/8" });
            // An extended-setting row with the key FreeSwitchPort sets the port that the property
            // parameter later shows.
            l_param.ExtendedSettings.Tables["ExtendedSettings"].Rows.Add(false, ATGuid.NewGuid().ToString(), ATGuid.Empty.ToString(), "CTIParameter", "FreeSwitchPort", "8022");
            l_param.Inactive = true;
            Assert.Equal(EnActionResult.Ok, TestHost.Exec(cPbx, cProperty, null, l_softswitch.ToString(), l_param).Result);

            CFGPBXParam l_read = Property(l_softswitch);
            Assert.Equal(31000, l_read.FreeSwitchRtpStartPort);
            Assert.Equal("10.0.0.0/8", l_read.FreeSwitchLocalAclList.Single().Address);
            // Host and port are read back as localhost and 8022. The port comes from the
            // extended-setting row added above, not from a typed field.
            Assert.Equal(("localhost", 8022), (l_read.HostIPAddress, l_read.Port));
            // Deactivation shows up in the admin object state as a stopped call controller
            // service.
            Assert.Contains("Call controller service stopped", new ATTAdmin(null).GetObjectState(l_softswitch).StateDescription);
        }

        /// <summary>
        /// The second remove of the same guid returns Error. The remove action is hidden for the
        /// softswitch, so the softswitch cannot be deleted this way.
        /// </summary>
        [Fact]
        public void RemoveDeletesAPbxButNotTheSoftswitchAction()
        {
            ATGuid l_pbx = New("Office", "PbxType=3 HostIPAddress=127.0.0.1 Port=5060");
            Assert.Equal(EnActionResult.Ok, TestHost.Exec(cPbx, "PBX.ActionIdRemoveEntry", null, l_pbx.ToString(), null).Result);
            // The list quotes names, so searching for "\"Office\"" does not match other text that
            // contains Office.
            Assert.DoesNotContain("\"Office\"", TestHost.Shell("list pbxs"));
            Assert.Equal(EnActionResult.Error, TestHost.Exec(cPbx, "PBX.ActionIdRemoveEntry", null, l_pbx.ToString(), null).Result);
            Assert.True(Hidden(cPbx, "PBX.ActionIdRemoveEntry", CALBEREL.Atlas.Config.Base.Telephony.FreeSwitchGuid.ToString()));
        }

        /// <summary>
        /// The dial-param action stays hidden until the PBX refers to a dial param. Edits made
        /// through it change the dial param and, from it, the PBX's trunk address.
        /// </summary>
        [Fact]
        public void DialParamPropertyEditsTheDialParamOfThePbx()
        {
            ATGuid l_pbx = New("Office", "PbxType=3 HostIPAddress=127.0.0.1 Port=5060");
            Assert.True(Hidden(cPbx, "PBX.ActionIdDialParamProperty", l_pbx.ToString()));
            ATGuid l_dialParam = DialParam();

            // Shell property edits take only the fields given, here just DialParam; other values
            // stay as stored.
            TestHost.Shell($"exec {cPbx} {cProperty} - {l_pbx} DialParam={l_dialParam}");
            Assert.False(Hidden(cPbx, "PBX.ActionIdDialParamProperty", l_pbx.ToString()));
            var l_param = TestHost.Param<CFGDialParam>(cPbx, "PBX.ActionIdDialParamProperty", null, l_pbx.ToString());
            Assert.Equal("Munich", l_param.Name);
            l_param.MainNumber = "5678";
            Assert.Equal(EnActionResult.Ok, TestHost.Exec(cPbx, "PBX.ActionIdDialParamProperty", null, l_pbx.ToString(), l_param).Result);
            // The trunk address is formatted as "+country (city) main". With country 49, city 89
            // and the new main number 5678, that gives "+49 (89) 5678".
            Assert.Equal("+49 (89) 5678", Stored(l_pbx).LineAddressTrk);
        }

        /// <summary>
        /// Reading the diagnostic parameter shows the current state. Executing it with RestartPBX
        /// set starts the restart and returns an updated parameter.
        /// </summary>
        [Fact]
        public void DiagnosticShowsTheStateAndStartsARestart()
        {
            ATGuid l_pbx = New("Office", "PbxType=3 HostIPAddress=127.0.0.1 Port=5060");
            var l_param = TestHost.Param<CFGPBXDiagnosticParam>(cPbx, "PBX.ActionIdDiagnostic", null, l_pbx.ToString());
            Assert.Contains("State: Started", l_param.StatusDescription);
            l_param.RestartPBX = true;
            // The updated state is in the result's Param, not in the object that was passed in, so
            // the result is cast and used.
            l_param = (CFGPBXDiagnosticParam)TestHost.Exec(cPbx, "PBX.ActionIdDiagnostic", null, l_pbx.ToString(), l_param).Param;
            Assert.True(l_param.ActionRunning);
            Assert.Contains("State: Stopping (restart running)", l_param.StatusDescription);
        }

        /// <summary>
        /// The transactions action is shown only for type 16; an IP PBX of type 3 has it hidden.
        /// Executing it for type 16 succeeds without a parameter.
        /// </summary>
        [Fact]
        public void TransactionsShowOnlyForAFritzBox()
        {
            ATGuid l_fritz = New("Fritz", "PbxType=16 HostIPAddress=127.0.0.1 Port=1012");
            ATGuid l_ip = New("Office", "PbxType=3 HostIPAddress=127.0.0.1 Port=5060");
            Assert.False(Hidden(cPbx, "PBX.ActionIdTransactions", l_fritz.ToString()));
            Assert.True(Hidden(cPbx, "PBX.ActionIdTransactions", l_ip.ToString()));
            Assert.Equal(EnActionResult.Ok, TestHost.Exec(cPbx, "PBX.ActionIdTransactions", null, l_fritz.ToString(), null).Result);
        }

        /// <summary>
        /// Each call fetches a fresh parameter, so only what the server stored carries over between
        /// calls. Because of the Ok assertion, this helper cannot be used to test refused
        /// line-creation requests.
        /// </summary>
        private static CFGPBXLineCreation LineCreation(ATGuid a_pbx, CFGPBXLineCreation.enAction a_action, Action<CFGPBXLineCreation> a_set = null)
        {
            var l_param = TestHost.Param<CFGPBXLineCreation>(cPbx, cCreation, null, a_pbx.ToString());
            l_param.Action = a_action;
            a_set?.Invoke(l_param);
            IATVisualActionResult l_result = TestHost.Exec(cPbx, cCreation, null, a_pbx.ToString(), l_param);
            Assert.Equal(EnActionResult.Ok, l_result.Result);
            // Returns null if the result's Param is not a CFGPBXLineCreation. Callers that read
            // StatusDescription would then throw.
            return l_result.Param as CFGPBXLineCreation;
        }

        internal static void AddRange(ATGuid a_pbx, string a_first, string a_last, ATGuid a_dialParam)
        {
            LineCreation(a_pbx, CFGPBXLineCreation.enAction.eAddModifyCallNumberRegion, p =>
            {
                // The object id "new" adds a region instead of changing an existing one.
                p.AddModifyCallNumberRegionObjectID = "new";
                p.AddModifyCallNumberRegionFirstValue = a_first;
                p.AddModifyCallNumberRegionLastValue = a_last;
                // ATGuid.Empty as the dial param means the range's lines get no dial param.
                p.AddModifyCallNumberRegionDialParmGuid = a_dialParam.ToString();
                // Single requires the PBX to offer exactly one line setting, which is the case for
                // a newly created PBX.
                p.AddModifyCallNumberRegionLineSettingGuid = p.LineSettingList.Keys.Cast<ATGuid>().Single().ToString();
            });
        }

        internal static void CreateLines(ATGuid a_pbx)
        {
            // Creates lines for every stored range. Numbers that already have a line are counted
            // as existing and not created again.
            LineCreation(a_pbx, CFGPBXLineCreation.enAction.eCreate);
        }

        /// <summary>
        /// Leading zeros are kept ("0200", "0201"). A range whose first number is above its last is
        /// reported as not valid instead of failing.
        /// </summary>
        [Theory]
        [InlineData("100", "102", "100 - 102: 3 numbers, 0 with a line, 3 to create.\n  to create: 100, 101, 102")]
        [InlineData("0200", "0201", "to create: 0200, 0201")]
        [InlineData("9", "1", "9 - 1: not a valid number range")]
        public void LineCreationPreviewListsTheNumbersOfARange(string a_first, string a_last, string a_expected)
        {
            ATGuid l_pbx = New("Office", "PbxType=3 HostIPAddress=127.0.0.1 Port=5060");
            AddRange(l_pbx, a_first, a_last, ATGuid.Empty);
            // Removing "\r" lets the expected "\n" text match whichever line ending the status
            // uses.
            string l_status = LineCreation(l_pbx, CFGPBXLineCreation.enAction.ePreview).StatusDescription.Replace("\r", "");
            Assert.Contains(a_expected, l_status);
        }

        /// <summary>
        /// Only the valid range 100-102 produces lines. Repeating the create adds nothing. Removing
        /// the invalid range leaves one range, and deleting removes all three lines.
        /// </summary>
        [Fact]
        public void LineCreationCreatesAndDeletesTheLinesOfTheRanges()
        {
            ATGuid l_dialParam = DialParam();
            ATGuid l_pbx = New("Office", "PbxType=3 HostIPAddress=127.0.0.1 Port=5060");
            AddRange(l_pbx, "100", "102", l_dialParam);
            AddRange(l_pbx, "9", "1", ATGuid.Empty);
            CreateLines(l_pbx);
            List<ATTPBXLineObjectSerial> l_lines = LineTests.Lines().Where(l => l.PBXGuid == l_pbx).ToList();
            Assert.Equal(new[] { "100", "101", "102" }, l_lines.Select(l => l.LineAddressDID));
            // Created lines take the range's dial param and the PBX's first line setting.
            ATGuid l_setting = ((ATTVarConfigObjectSerial)Stored(l_pbx).PBXLineVarConfig[0]).Guid;
            Assert.All(l_lines, l => Assert.Equal((l_dialParam, l_setting), (l.DialParamGuid, l.PBXLineVarConfigGuid)));
            Assert.Contains("0 lines created, 3 existed", LineCreation(l_pbx, CFGPBXLineCreation.enAction.eCreate).StatusDescription);

            // Region 9-1 is found by its display text in column 4 of CallNumberRegionsDisplay, and
            // its ObjectID is queued for removal.
            LineCreation(l_pbx, CFGPBXLineCreation.enAction.eRemoveCallNumberRegions, p => p.RemoveCallNumberRegionObjectIDs.Add(
                (string)p.CallNumberRegions.Tables["CallNumberRegionsDisplay"].Rows.Cast<DataRow>().Single(r => (string)r[4] == "9 - 1")["ObjectID"]));
            Assert.Single(Stored(l_pbx).PBXLineCreateInfo);
            Assert.Contains("Deleted: 3, failed: 0.", LineCreation(l_pbx, CFGPBXLineCreation.enAction.eDelete).StatusDescription);
            Assert.DoesNotContain(LineTests.Lines(), l => l.PBXGuid == l_pbx);
            // The line-creation action is hidden for a PBX in the Mobile container.
            Assert.True(Hidden(cPbx, cCreation, New("Mobile", "MXPConnectionOverServer=true HostIPAddress=127.0.0.1 Port=4444", "Mobile").ToString()));
        }

        /// <summary>
        /// Deleting a dial param that a PBX, a range and a line use must leave all three editable,
        /// with their dial-param references reset to empty.
        /// </summary>
        [Fact]
        public void DeletingADialParamLeavesItsPbxRangesAndLinesEditable()
        {
            ATGuid l_dialParam = DialParam();
            ATGuid l_pbx = New("Office", "PbxType=3 HostIPAddress=127.0.0.1 Port=5060 DialParam=" + l_dialParam);
            AddRange(l_pbx, "100", "100", l_dialParam);
            Assert.Contains("result: Ok", TestHost.Shell($"exec ActionManager.TelConfig.PBXLineContainer Line.ActionIdNew - - m_name=Reception m_addressDID=201 m_pbxGuid={l_pbx} m_dialParamGuid={l_dialParam}"));
            ATGuid l_line = LineTests.Lines().Single(l => l.Name == "Reception").Guid;
            // Removes the dial param while the PBX, the range and the Reception line still refer
            // to it.
            Assert.Contains("result: Ok", TestHost.Shell($"exec ActionManager.TelConfig.DialParam DialParam.ActionIDRemoveEntry - {l_dialParam}"));

            Assert.Contains("result: Ok", TestHost.Shell($"exec {cPbx} {cProperty} - {l_pbx} Port=2001"));
            // Saving the PBX succeeds and drops the reference to the removed dial param, leaving
            // ATGuid.Empty.
            Assert.Equal((2001, ATGuid.Empty), (Stored(l_pbx).Port, Stored(l_pbx).DialParamGuid));
            Assert.Contains("result: Ok", TestHost.Shell($"exec ActionManager.TelConfig.PBXLine Line.ActionIdProperty - {l_line} m_name=Front"));
            // The range 100-100 yields exactly one new line. Number 201 is not part of any range.
            Assert.Contains("1 lines created", LineCreation(l_pbx, CFGPBXLineCreation.enAction.eCreate).StatusDescription);
            Assert.All(LineTests.Lines().Where(l => l.PBXGuid == l_pbx), l => Assert.Equal(ATGuid.Empty, l.DialParamGuid));
        }

        /// <summary>
        /// An open port gives Ok with an "accepts connections" message and a closed port gives
        /// Error. The softswitch gateway with no fields gives Warning, and a signed-out caller is
        /// denied.
        /// </summary>
        [Fact]
        public void ConnectivityTestsTheConfiguredHostAndPort()
        {
            int l_port = Port(out TcpListener l_listener);
            try
            {
                ATGuid l_pbx = New("Office", "PbxType=3 HostIPAddress=127.0.0.1 Port=" + l_port);
                IATVisualActionResult l_result = Connectivity(l_pbx);
                Assert.Equal(EnActionResult.Ok, l_result.Result);
                Assert.Contains("accepts connections at 127.0.0.1:" + l_port, ((CFGConnectivityCheckResult)l_result.Param).Message);
            }
            finally
            {
                // Stopping the listener frees the port, so the next PBX created on it finds
                // nothing listening.
                l_listener.Stop();
            }
            IATVisualActionResult l_closed = Connectivity(New("Closed", "PbxType=3 HostIPAddress=127.0.0.1 Port=" + l_port));
            Assert.Equal(EnActionResult.Error, l_closed.Result);
            Assert.Contains("127.0.0.1:" + l_port + " not reachable", ((CFGConnectivityCheckResult)l_closed.Param).Message);
            Assert.Equal(EnActionResult.Warning, Connectivity(New("Gateway", "", "FreeSwitch")).Result);

            // Nobody signed in: the check is refused.
            ATGuid l_anonymousPbx = New("Anonymous", "PbxType=3 HostIPAddress=127.0.0.1 Port=" + l_port);
            // The parameter is fetched while still signed in; only the connectivity call runs
            // without a user.
            CFGPBXParam l_param = Property(l_anonymousPbx);
            // Signing in as null leaves no user for the rest of this test. That is why this part
            // comes last.
            Security.ATAuthenticationServices.SignIn(null);
            IATVisualActionResult l_anonymous = TestHost.Exec(cTel, "PBX.ActionConnectivity", null, l_anonymousPbx.ToString(), l_param);
            Assert.Equal(EnActionResult.Error, l_anonymous.Result);
            Assert.StartsWith("Access denied", ((ATVisualParamObjectError)l_anonymous.Param).Message);
        }

        /// <summary>
        /// The Fixnet warning follows the result of the last connectivity check, not a live probe:
        /// it is false after creation and true only after a check fails.
        /// </summary>
        [Fact]
        public void WarningsFlagAFixnetPbxOfflineAfterAFailedConnectionTest()
        {
            int l_port = Port(out TcpListener l_listener);
            // The listener is stopped at once, so the port is known to be free and not listening.
            l_listener.Stop();
            ATGuid l_pbx = New("Office", "PbxType=3 HostIPAddress=127.0.0.1 Port=" + l_port);
            Func<CFGPBXWarningsParam> l_warnings = () => (CFGPBXWarningsParam)TestHost.Exec("ActionManager.TelConfig.PBXContainer", "PBX.ActionIdWarnings", null, null, null).Param;
            Assert.False(l_warnings().FixnetWarningsExist);
            Connectivity(l_pbx);
            Assert.True(l_warnings().FixnetWarningsExist);
            Assert.False(l_warnings().FreeSwitchWarningsExist || l_warnings().MobileWarningsExist);
        }

        /// <summary>
        /// The settings info lists the PBX's known extended settings with their defaults. With
        /// QueryLineVarConfig set, it lists the line settings instead, and a parameter of an
        /// unsupported type gives Error.
        /// </summary>
        [Fact]
        public void ExtendedSettingsInfoListsTheKnownSettingsOfAPbxAndItsLines()
        {
            // Unwraps the result as a DataSet and takes its first table. Each call runs the action
            // again with the parameter's current flags.
            Func<IATVisualParamObject, DataTable> l_info = p => ((DataSet)((CFGResourceListResultParm)TestHost.Exec(cTel, "Generic.ActionIdGetExtendedSettingsInfo", null, null, p).Param).ResourceList).Tables[0];
            CFGPBXParam l_softswitch = Property(CALBEREL.Atlas.Config.Base.Telephony.FreeSwitchGuid);
            Assert.Contains(l_info(l_softswitch).Rows.Cast<DataRow>(), r => (string)r["Name"] == "FreeSwitchPort" && (string)r["DefaultValue"] == "8021");
            l_softswitch.QueryLineVarConfig = true;
            Assert.Equal("ConsoleIdentification", l_info(l_softswitch).Rows.Cast<DataRow>().Single()["Name"]);
            Assert.Equal(EnActionResult.Error, TestHost.Exec(cTel, "Generic.ActionIdGetExtendedSettingsInfo", null, null, new CFGPBXWarningsParam()).Result);
        }

        /// <summary>
        /// The line parameter only needs PbxGuid. The result maps the PBX's line-setting guid to
        /// its name "Standard" and adds an "Enabled" entry.
        /// </summary>
        [Fact]
        public void LineVarConfigListsTheLineSettingsOfAPbx()
        {
            // The PBX is created inactive; the line-setting list is still returned for it.
            ATGuid l_pbx = New("Office", "PbxType=3 HostIPAddress=127.0.0.1 Port=5060 Inactive=true");
            var l_param = TestHost.Param<CFGLineParam>("ActionManager.TelConfig.PBXLineContainer", "Line.ActionIdNew", null, null);
            l_param.PbxGuid = l_pbx;
            var l_list = (Dictionary<string, string>)((CFGResourceListResultParm)TestHost.Exec(cTel, "Generic.ActionIdGetLineVarConfig", null, null, l_param).Param).ResourceList;
            ATTVarConfigObjectSerial l_setting = (ATTVarConfigObjectSerial)Stored(l_pbx).PBXLineVarConfig[0];
            Assert.Equal(new Dictionary<string, string> { { l_setting.Guid.ToString(), "Standard" }, { "Enabled", "True" } }, l_list);
        }

        [Fact]
        public void ListPbxsShowsEachPbxWithItsState()
        {
            New("Office", "PbxType=3 HostIPAddress=127.0.0.1 Port=5060");
            New("Branch", "PbxType=3 HostIPAddress=127.0.0.1 Port=5061 Inactive=true");
            // Splitting on the "PBX.Object " marker gives one block per PBX. The expected order is
            // Branch, Office, then the softswitch.
            string[] l_blocks = TestHost.Shell("list pbxs").Split("PBX.Object ", StringSplitOptions.RemoveEmptyEntries);
            Assert.Equal(3, l_blocks.Length);
            // "IP PBX" is the name shown for type 3. An inactive PBX is listed as Stopped.
            Assert.Matches("(?s)\"Branch\".*Name = IP PBX.*State = Stopped", l_blocks[0]);
            Assert.Matches("(?s)\"Office\".*Port = 5060.*State = Started", l_blocks[1]);
            Assert.Contains("\"Softswitch\"", l_blocks[2]);
            // A name after "list pbxs" filters the list, so Office does not appear when only
            // Branch is asked for.
            Assert.DoesNotContain("\"Office\"", TestHost.Shell("list pbxs Branch"));
        }
    }
}
