using System.Data;

namespace CALBEREL.Atlas.Visualization.Config.Telephony
{
    /// <summary>
    /// Parameter of the MXP actions: the users (table "Users": UserGuid, UserName, UserState,
    /// UserStateInfo), the mobile PBX and the activation and web proxy settings.
    /// </summary>
    public class CFGMobileControlConfigurationActionParam : ATVisualParamObject
    {
        /// <summary>
        /// Creates the parameter with an empty users table.
        /// </summary>
        public CFGMobileControlConfigurationActionParam()
        {
            Users = CreateUsers();
        }

        /// <summary>The mobile PBX's GUID.</summary>
        public string MobilePBXGuid { get; set; } = string.Empty;

        /// <summary>The certificate server's version (filled by GetCertServerVersion).</summary>
        public string CertServerVersion { get; set; } = string.Empty;

        /// <summary>The users, one row each.</summary>
        public DataSet Users { get; set; }

        /// <summary>How to activate.</summary>
        public CFGMobileControlConfigurationActionParam_ActivationSettings ActivationSettings { get; set; } = new CFGMobileControlConfigurationActionParam_ActivationSettings();

        /// <summary>The web proxy to reach the certificate server through.</summary>
        public CFGMobileControlConfigurationActionParam_WebProxySettings WebProxySettings { get; set; } = new CFGMobileControlConfigurationActionParam_WebProxySettings();

        /// <summary>
        /// A users data set with one table "Users": UserGuid, UserName, UserState, UserStateInfo.
        /// </summary>
        internal static DataSet CreateUsers()
        {
            var l_table = new DataTable("Users");
            l_table.Columns.Add("UserGuid", typeof(string));
            l_table.Columns.Add("UserName", typeof(string));
            l_table.Columns.Add("UserState", typeof(object));
            l_table.Columns.Add("UserStateInfo", typeof(string));
            var l_users = new DataSet("Users");
            l_users.Tables.Add(l_table);
            return l_users;
        }
    }
}
