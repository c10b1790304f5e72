using System.Data;

namespace CALBEREL.Atlas.Visualization.Config.Telephony
{
    /// <summary>
    /// Parameter of the FMC actions: the users (table "Users": UserGuid, UserName, UserState,
    /// UserStateInfo), the FMC gateway and the line options.
    /// </summary>
    public class CFGFMCConfigurationActionParam : ATVisualParamObject
    {
        /// <summary>
        /// Creates the parameter with an empty users table.
        /// </summary>
        public CFGFMCConfigurationActionParam()
        {
            Users = CFGMobileControlConfigurationActionParam.CreateUsers();
        }

        /// <summary>The action the client started from (e.g. "User.ActionIdFMCConfiguration").</summary>
        public string ActionID { get; set; } = string.Empty;

        /// <summary>The title of the container the users come from.</summary>
        public string ContainerTitle { get; set; } = string.Empty;

        /// <summary>The FMC gateway's GUID.</summary>
        public string FMCGatewayGuid { get; set; } = string.Empty;

        /// <summary>True: the FMC line stands alone.</summary>
        public bool OptionsStandalone { get; set; }

        /// <summary>True: SIP preview is on.</summary>
        public bool SipPreviewEnabled { get; set; }

        /// <summary>The users, one row each.</summary>
        public DataSet Users { get; set; }
    }
}
