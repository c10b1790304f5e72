/*
 * Checks the telephony store's queries, the copies they return and its change events. Each test
 * gets a new ATTConfigManager after TestHost.Start. The constructor adds Alpha (IP, enabled) and
 * Beta (Alcatel, disabled) beside the softswitch the host already holds. Value turns short keys in
 * test data into the Guids made at run time.
 */
using System.Collections.Generic;
using System.Linq;
using CALBEREL.Atlas.Telephony.Config;
using CALBEREL.Atlas.Telephony.Config.Queue;
using Xunit;

namespace CALBEREL.Atlas.Tests
{
    /// <summary>
    /// The telephony store's query rules (all / by Guid / by type), copies and change events.
    /// </summary>
    public class StoreTests
    {
        private readonly ATTConfigManager m_store = new ATTConfigManager(true);
        private readonly Dictionary<string, ATGuid> m_guids = new Dictionary<string, ATGuid>();

        public StoreTests()
        {
            TestHost.Start();
            m_guids["softswitch"] = CALBEREL.Atlas.Config.Base.Telephony.FreeSwitchGuid;
            m_guids["alpha"] = Pbx("Alpha", ATTPBXType.IP, true);
            m_guids["beta"] = Pbx("Beta", ATTPBXType.Alcatel, false);
        }

        /// <summary>
        /// Creates and stores a PBX through m_store's PBXManager and returns the Guid the object
        /// holds after Create.
        /// </summary>
        private ATGuid Pbx(string a_name, ATTPBXType a_type, bool a_enabled)
        {
            ATTPBXObjectSerial l_pbx = m_store.PBXManager.GetNew();
            l_pbx.Name = a_name;
            l_pbx.PBXType = a_type;
            l_pbx.HostIPAddress = "127.0.0.1";
            l_pbx.Port = 5060;
            l_pbx.Enabled = a_enabled;
            m_store.PBXManager.Create(ref l_pbx);
            return l_pbx.Guid;
        }

        /// <summary>
        /// Only keys of m_guids are replaced: "beta" becomes Beta's Guid string. Null, "", type
        /// names, raw Guids and "Alpha" (its case differs from the key) pass through unchanged.
        /// </summary>
        private string Value(string a_value)
        {
            return a_value != null && m_guids.ContainsKey(a_value) ? m_guids[a_value].ToString() : a_value;
        }

        /// <summary>
        /// AllActivePBX leaves out the disabled Beta, and QUERY_ALL with Alpha's Guid gives only
        /// Alpha. ByGuid with an unknown Guid or the bare name "Alpha" finds nothing. ByType takes
        /// the type name or its number, so "3" selects the IP PBX Alpha. "softswitch" arrives as
        /// the softswitch's Guid string yet still finds it, and "99" finds nothing.
        /// </summary>
        [Theory]
        [InlineData(ATTPBXQueryParam.All, null, "Alpha,Beta,Softswitch")]
        [InlineData(ATTPBXQueryParam.CONFIG_PBX_QRY_ALL, "", "Alpha,Beta,Softswitch")]
        [InlineData(ATTPBXQueryParam.AllActivePBX, "", "Alpha,Softswitch")]
        [InlineData(ATTPBXQueryParam.ByGuid, "beta", "Beta")]
        [InlineData(ATTPBXQueryParam.QUERY_ALL, "alpha", "Alpha")]
        [InlineData(ATTPBXQueryParam.ByGuid, "00000000-0000-0000-0000-00000000abcd", "")]
        [InlineData(ATTPBXQueryParam.ByGuid, "Alpha", "")]
        [InlineData(ATTPBXQueryParam.ByType, "Alcatel", "Beta")]
        [InlineData(ATTPBXQueryParam.ByType, "3", "Alpha")]
        [InlineData(ATTPBXQueryParam.ByType, "FreeSwitch", "Softswitch")]
        [InlineData(ATTPBXQueryParam.ByType, "softswitch", "Softswitch")]
        [InlineData(ATTPBXQueryParam.ByType, "99", "")]
        public void PbxQueriesSelectAllByGuidOrByType(ATTPBXQueryParam a_param, string a_value, string a_names)
        {
            // Names are joined in query order, so the expected lists also fix that order; no match
            // gives "".
            IEnumerable<string> l_names = m_store.PBXManager.Query(a_param, Value(a_value)).Cast<ATTPBXObjectSerial>().Select(p => p.Name);
            Assert.Equal(a_names, string.Join(",", l_names));
        }

        [Fact]
        public void LineAndDialParamQueriesSelectAllOrByGuid()
        {
            // The conferencing line, owned by the softswitch, is the only PBX line; a Guid query
            // with a PBX's Guid finds no line.
            ATTPBXLineObjectSerial l_conferencing = CALBEREL.Atlas.Config.Base.Telephony.ConferencingLine;
            Assert.Equal(m_guids["softswitch"], l_conferencing.PBXGuid);
            Assert.Single(m_store.PBXLineManager.Query(ATTPBXLineQueryParam.All, null));
            Assert.Single(m_store.PBXLineManager.Query(ATTPBXLineQueryParam.ByPrimaryKey, l_conferencing.Guid.ToString()));
            Assert.Empty(m_store.PBXLineManager.Query(ATTPBXLineQueryParam.Guid, m_guids["alpha"].ToString()));

            ATTDialParamObjectSerial l_dialParam = m_store.DialParamManager.GetNew();
            l_dialParam.Name = "Office";
            m_store.DialParamManager.Create(ref l_dialParam);
            // GetAll with "" lists the one dial parameter, and GUID finds it by its own Guid,
            // while Guid with a PBX's Guid finds none.
            Assert.Single(m_store.DialParamManager.Query(ATTDialParamQueryParam.GetAll, ""));
            Assert.Equal("Office", m_store.DialParamManager.Query(ATTDialParamQueryParam.GUID, l_dialParam.Guid.ToString()).Cast<ATTDialParamObjectSerial>().Single().Name);
            Assert.Empty(m_store.DialParamManager.Query(ATTDialParamQueryParam.Guid, m_guids["alpha"].ToString()));
        }

        [Fact]
        public void QueriesGiveCopies()
        {
            // Changing a queried copy's name or its VarConfig entries leaves the stored PBX
            // unchanged, so the copy reaches into VarConfig too.
            ATTPBXObjectSerial l_copy = (ATTPBXObjectSerial)m_store.PBXManager.Query(ATTPBXQueryParam.ByGuid, m_guids["alpha"].ToString())[0];
            l_copy.Name = "Changed";
            l_copy.VarConfig["Key"] = "1";
            ATTPBXObjectSerial l_stored = (ATTPBXObjectSerial)m_store.PBXManager.Query(ATTPBXQueryParam.ByGuid, m_guids["alpha"].ToString())[0];
            Assert.Equal("Alpha", l_stored.Name);
            Assert.False(l_stored.VarConfig.ContainsKey("Key"));
        }

        [Fact]
        public void ChangeEventsReachTheRegisteredKindsOnly()
        {
            List<string> l_events = new List<string>();
            ATTConfigManager l_listener = new ATTConfigManager(true);
            // Each event is logged as type, reason, whether it concerns Alpha and the deleted
            // object's name; a null deleted object leaves a trailing space.
            l_listener.OnConfigChange += (a_type, a_guid, a_reason, a_change, a_deleted) => l_events.Add(a_type + " " + a_reason + " " + (a_guid == m_guids["alpha"]) + " " + a_deleted?.Name);
            l_listener.RegisterEvent(ATTConfigObject.PBX, false);

            ATTPBXObjectSerial l_alpha = (ATTPBXObjectSerial)m_store.PBXManager.Query(ATTPBXQueryParam.ByGuid, m_guids["alpha"].ToString())[0];
            // Modifying Alpha is reported with reason Unknown; the line created next logs nothing,
            // as only PBX changes are registered.
            m_store.PBXManager.Modify(ref l_alpha);
            ATTPBXLineObjectSerial l_line = m_store.PBXLineManager.GetNew();
            l_line.Name = "Line";
            l_line.PBXGuid = m_guids["alpha"];
            m_store.PBXLineManager.Create(ref l_line);
            // Deleting Alpha reports Remove with the deleted object, and creating Gamma reports
            // New.
            m_store.PBXManager.Delete(m_guids["alpha"]);
            Pbx("Gamma", ATTPBXType.IP, true);
            Assert.Equal(new[] { "PBX Unknown True ", "PBX Remove True Alpha", "PBX New False " }, l_events);

            // After RegisterEvent with true, creating Delta adds no event, leaving the three
            // earlier ones.
            l_listener.RegisterEvent(ATTConfigObject.PBX, true);
            Pbx("Delta", ATTPBXType.IP, true);
            Assert.Equal(3, l_events.Count);
        }
    }
}
