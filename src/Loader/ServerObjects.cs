using System;
using CALBEREL.Atlas.Connection.DataTransfer;
using CALBEREL.Atlas.Satellite;
using CALBEREL.Atlas.Security;
using CALBEREL.Atlas.Telephony;
using CALBEREL.Atlas.Telephony.Config;
using CALBEREL.Atlas.Visualization.Config.User;
using Base = CALBEREL.Atlas.Config.Base;

namespace CALBEREL.Atlas.Loader
{
    /// <summary>
    /// Creates the server objects and registers each where the code looks it up.
    /// </summary>
    public static class ServerObjects
    {
        /// <summary>
        /// The GUID of the built-in administrator.
        /// </summary>
        public static readonly ATGuid AdministratorGuid = new ATGuid("7a1d3c52-0b6e-4f21-9c8d-2e5f6a7b8c90");

        private static DataTransferManager s_dataTransfer;

        /// <summary>
        /// Creates every server object anew (the in-memory stores start empty) and signs in the administrator.
        /// </summary>
        public static void Create()
        {
            Base.User.UserManager = new User.ATUserManager();
            ATLoaderServices.Register("ConfigModule", "ActionManager.User", ActionManagerUser.Instance);
            Base.Telephony.ATTConfigManager = new ATTConfigManager(true);
            Base.CallCenter.CCConfigurationManager = new TeamDesk.CCConfigurationManager();
            Base.Stats.GeneralSettingsManager = new Stats.ATStatsGeneralSettingsManager();
            Base.Server.EdgeServerService = new EdgeServerService();
            var l_satellites = new SatelliteManagerStandIn();
            Base.Satellite.SatelliteManager = l_satellites;
            ATLoaderServices.Register("SatelliteManagement", "SatelliteManagementManager", l_satellites);
            s_dataTransfer = new DataTransferManager();
            ATObjectFactory.Instance.Register<IDataTransferManager>(s_dataTransfer);
            ATObjectFactory.Instance.Register<IATTModuleService>(new NatTypeTestService());
            ATAuthenticationServices.SignIn(new ATClientIdentity(AdministratorGuid, "Administrator",
                ATIdentityRoles.Admin | ATIdentityRoles.Superadmin | ATIdentityRoles.TeamDeskEditor | ATIdentityRoles.DataProtectionOfficer));
        }

        /// <summary>
        /// Redeems a one-time download ticket into a file.
        /// </summary>
        public static string Download(string a_ticket, string a_file)
        {
            s_dataTransfer.Download(a_ticket, ATAuthenticationServices.ClientIdentity.UserGuid.Guid, a_file);
            return $"{a_file}: {new System.IO.FileInfo(a_file).Length} bytes";
        }
    }
}
