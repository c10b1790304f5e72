using System;
using System.Collections.Generic;
using System.Linq;
using CALBEREL.Atlas;
using CALBEREL.Atlas.Config.Base;
using CALBEREL.Atlas.Connection;
using CALBEREL.Atlas.Satellite;
using CALBEREL.Atlas.Satellite.StateMachine;
using CALBEREL.Atlas.Visualization;

namespace CALBEREL.Atlas.Config.Telephony.Visualisation
{
    /// <summary>
    /// Builds CFGSatellite parameter objects for the UI, either empty for a new appliance or filled
    /// from the satellite manager's current info.
    /// </summary>
    internal class ParamObjectFactorySatellite
    {
        /// <summary>
        /// Ersatzzeichenfolge für ein von der Oberfläche her gesetztes, gesetztes Passwort.
        /// </summary>
        private const string PasswordReplacement = "**********";
        private readonly ISatelliteManager m_satelliteManager;

        /// <summary>
        /// Initialisiert eine neue Instanz der <see cref="ParamObjectFactorySatellite"/> Klasse.
        /// </summary>
        /// <param name="a_satelliteManager">Schnittstelle zum SatelliteManager. Darf nicht <c>null</c> sein.</param>
        public ParamObjectFactorySatellite(ISatelliteManager a_satelliteManager)
        {
            // Fails at construction instead of on first use.
            m_satelliteManager = a_satelliteManager ?? throw new ArgumentNullException(nameof(a_satelliteManager));
        }

        /// <summary>
        /// Erstellt ein leeres CFGSatellite Objekt.
        /// </summary>
        /// <returns>Eine Instanz der <see cref="CFGSatellite"/> Klasse.</returns>
        public CFGSatellite CreateEmptyParam()
        {
            CFGSatellite cfgSat = new CFGSatellite();
            // A new appliance must have a root password, so both password fields are mandatory
            // here.
            SetParameterInfos(cfgSat, true);

            return cfgSat;
        }

        /// <summary>
        /// Erstellt ein gefülltes CFGSatellite Objekt.
        /// </summary>
        /// <param name="a_satelliteGuid">Die Guid des Satelliten. Darf nicht <c>null</c> sein und muss mit der eines existierenden
        /// Satelliten übereinstimmen.</param>
        /// <returns>Eine Instanz der <see cref="CFGSatellite"/> Klasse. Darf nicht <c>null</c> sein.</returns>
        public CFGSatellite CreateParamFromSatellite(ATGuid a_satelliteGuid)
        {
            CFGSatellite cfgSat = CreateCFGSatellite(a_satelliteGuid);
            // An existing appliance already has a password; the fields show a placeholder and may
            // stay empty.
            SetParameterInfos(cfgSat, false);

            return cfgSat;
        }

        /// <summary>
        /// Erstellt ein CFGSatellite Objekt anhand der Guid eines vorhandenen Satelliten.
        /// Passwort wird mit '**********' gesetzt.
        /// </summary>
        /// <param name="a_satelliteGuid">Die Guid des Satelliten. Muss mit der eines vorhandenen Satelliten übereinstimmen.</param>
        /// <returns>Eine Instanz der <see cref="CFGSatellite"/> Klasse.</returns>
        private CFGSatellite CreateCFGSatellite(ATGuid a_satelliteGuid)
        {
            // The GUID must belong to an existing satellite; GetSatelliteInfo's result is used
            // without a null check.
            SMStatefulSatelliteInfo satState = m_satelliteManager.GetSatelliteInfo(a_satelliteGuid);
            SMSatelliteInfoBase satInfo = satState.SatelliteInfo;

            // The GUI state only picks the icon and description text; StateName and the allowed
            // actions use the raw manager state.
            CFGSatellite.CFGSatelliteState cfgState = TranslateSatelliteStateToGuiState(satState);
            string stateImage = GetStateImageSrc(cfgState);
            CFGSatellite cfgSat = new CFGSatellite()
            {
                Guid = a_satelliteGuid,
                Name = satInfo.SatelliteName,
                Description = satInfo.SatelliteDescription,
                State = cfgState,
                StateName = satState.State.ToString(),
                StateImage = stateImage,
                StateMessage = satState.StateMessage,
                StateDescription = StateDescription(cfgState),
                Host = satInfo.SatelliteHost,
                Port = satInfo.SatellitePort,
                Type = $"XCC",
                RootPassword = PasswordReplacement,
                RootPasswordRepeated = PasswordReplacement,
                IsConnected = satInfo.ConnectionState == ATConnectionState.Connected,
                ValidActionsInCurrentState = ValidActionsInCurrentState(satState.State),
                IsMonitoringActive = satInfo.IsMonitoringActive
            };

            // Only XCC satellites carry NTP, version and network interface details; other types
            // leave those fields unset.
            if (satInfo is SMSatelliteInfoXcc xccSatInfo)
            {
                AddAdditionalInformation(xccSatInfo, cfgSat);
            }

            return cfgSat;
        }

        /// <summary>
        /// Ermittelt den entsprechenden <see cref="CFGSatellite.CFGSatelliteState"/> aus dem SatelliteManager Satelliten Status.
        /// </summary>
        /// <param name="a_satellite">Die Satelliteninformationen aus dem SatelliteManager. Darf nicht <c>null</c> sein.</param>
        /// <returns>Der Satelliten Status wie im Satellite-Management verwendet.</returns>
        private CFGSatellite.CFGSatelliteState TranslateSatelliteStateToGuiState(SMStatefulSatelliteInfo a_satellite)
        {
            CFGSatellite.CFGSatelliteState cfgState;

            // Alle Zustände, die "vorübergehend" das PBX-System nicht bedienen
            switch (a_satellite.State)
            {
                case States.Installing:
                case States.UpdatingPbxconfig:
                case States.Retained:
                case States.Adding:
                case States.Removing:
                case States.Starting:
                case States.Stopping:
                case States.Stopped:
                    cfgState = CFGSatellite.CFGSatelliteState.PBX_Stopped;
                    break;

                // Alle Aktualisierungszustände
                case States.Initializing:
                case States.Updating:
                    cfgState = CFGSatellite.CFGSatelliteState.Updating;
                    break;

                // Alle Ausfallzustände
                case States.Failure:
                    cfgState = CFGSatellite.CFGSatelliteState.Error;
                    break;

                // Erreichbarer Production-Zustand
                case States.Running:
                    cfgState = CFGSatellite.CFGSatelliteState.Running;
                    break;

                // Zustände, die hier nicht und im PBX-System ggf. nicht auftreten
                default:
                    cfgState = CFGSatellite.CFGSatelliteState.Unknown;
                    break;
            }

            return cfgState;
        }

        /// <summary>
        /// Liefert den Dateinamen des zum aktuellen Status des Satelliten passenden Icon.
        /// </summary>
        /// <param name="a_satelliteState">Die Satelliteninformationen aus dem SatelliteManager. Darf nicht <c>null</c> sein.</param>
        /// <returns>Der Dateiname im Setup für das Icon.</returns>
        private string GetStateImageSrc(CFGSatellite.CFGSatelliteState a_satelliteState)
        {
            string imgPath;
            switch (a_satelliteState)
            {
                case CFGSatellite.CFGSatelliteState.Error:
                    imgPath = "status_offline.png";
                    break;
                case CFGSatellite.CFGSatelliteState.Running:
                    imgPath = "status_online.png";
                    break;
                case CFGSatellite.CFGSatelliteState.PBX_Stopped:
                    imgPath = "pbxstopped.png";
                    break;
                case CFGSatellite.CFGSatelliteState.Updating:
                    imgPath = "activityindicator.gif";
                    break;
                default:
                    imgPath = "status_unknown.png";
                    break;
            }

            // Example: Running gives "graphics/status_online.png".
            return $"graphics/{imgPath}";
        }

        /// <summary>
        /// Liefert bei Bedarf einen Text, der an entsprechender Stelle in der GUI dargestellt wird.
        /// </summary>
        /// <param name="a_cfgState">Satellitenstatus, für den eventuell ein Text benötigt wird.</param>
        /// <returns>Der zum Satellitenstatus gehörige Text.</returns>
        private string StateDescription(CFGSatellite.CFGSatelliteState a_cfgState)
        {

            // Mit einem zum Icon angepassten Text wird der Benutzer auf die lange dauernde Aktion hingewiesen.
            if (a_cfgState == CFGSatellite.CFGSatelliteState.Updating)
            {
                return ResX.Ids_SatelliteStateDescriptionUpdating;
            }

            return string.Empty;
        }

        /// <summary>
        /// Ermittelt alle im uebergebenen Zustand gueltigen Aktionen, die auf dem Satelliten ausgefuehrt werden duerfen.
        /// </summary>
        /// <param name="a_currentState">Letzter vom SatelliteManager gemeldeter Satellitenstatus.</param>
        /// <returns>Liste mit den gueltigen Aktions-IDs im uebergebenen Status.</returns>
        private List<string> ValidActionsInCurrentState(States a_currentState)
        {
            // Decides which buttons the UI enables for the raw manager state; any state not
            // listed, such as Installing or Updating, allows no action at all.
            switch (a_currentState)
            {
                // Aus Stopped kann gestartet und entfernt werden
                case States.Stopped:
                {
                    return new List<string>() {
                        "Satellite.ActionIdStart",
                        "Satellite.ActionIdRemove"
                    };
                }

                // During a transition only Stop is offered, so a start or stop in progress can be
                // interrupted.
                case States.Starting:
                case States.Stopping:
                {
                    return new List<string>() {
                        "Satellite.ActionIdStop"
                    };
                }

                case States.Failure:
                {
                    return new List<string>() {
                        "Satellite.ActionIdStart",
                        "Satellite.ActionIdRemove"
                    };
                }

                case States.Running:
                {
                    return new List<string>() {
                        "Satellite.ActionIdStop",
                        "Satellite.ActionIdRemove"
                    };
                }

                // This is the manager's own Unknown state, not the GUI Unknown from the mapping
                // above.
                case States.Unknown:
                {
                    return new List<string>() {
                        "Satellite.ActionIdRemove"
                    };
                }

                default:
                {
                    return new List<string>();
                }
            }
        }

        /// <summary>
        /// Fügt der Config Satelliteninstanz zusätzliche Informationen hinzu, die das XCC bereitstellt.
        /// </summary>
        /// <param name="a_satelliteInfo">Zusätzliche Informationen zu der Instanz. Darf nicht <c>null</c> sein.</param>
        /// <param name="a_cfgSat">Config Satelliteninstanz an welche die Informationen angefügt werden sollen. Darf nicht <c>null</c> sein.</param>
        private void AddAdditionalInformation(SMSatelliteInfoXcc a_satelliteInfo, CFGSatellite a_cfgSat)
        {
            a_cfgSat.NtpServer = a_satelliteInfo.NtpServer;
            a_cfgSat.BridgeVersion = a_satelliteInfo.BridgeVersion;
            a_cfgSat.SatelliteVersion = a_satelliteInfo.SatelliteVersion;

            // Copied into new objects so the config object keeps no references to the manager's
            // interface list.
            a_cfgSat.NetworkInterfaces =
                a_satelliteInfo.NetworkInterfaces.Select(i => new CFGSatelliteNetworkInterface() { IpV4 = i.IpV4, Name = i.Name }).ToList();
        }

        /// <summary>
        /// Setzt die ParameterInfos für den CFGSatellite.
        /// </summary>
        /// <param name="a_cfgSat">Eine Instanz der <see cref="CFGSatellite"/> Klasse.</param>
        /// <param name="a_passwordIsMandatory">Ob das Passwortfeld ein Pflichtfeld ist.</param>
        private void SetParameterInfos(CFGSatellite a_cfgSat, bool a_passwordIsMandatory)
        {
            // Keys are property names taken with nameof, so renaming a CFGSatellite property keeps
            // its UI metadata attached.
            a_cfgSat.SetParameterInfo(new ATVisualParameterInfo(nameof(CFGSatellite.Name), ResX.Ids_Name, true));
            a_cfgSat.SetParameterInfo(new ATVisualParameterInfo(nameof(CFGSatellite.Description), ResX.Ids_Description, false));
            a_cfgSat.SetParameterInfo(new ATVisualParameterInfo(nameof(CFGSatellite.Host), ResX.Ids_ActionSatelliteNewIpAddress, true));
            a_cfgSat.SetParameterInfo(new ATVisualParameterInfo(nameof(CFGSatellite.Type), ResX.Ids_ActionSatelliteNewSatType, true));
            // Only the two password fields change with the mode; all other mandatory flags stay
            // fixed.
            a_cfgSat.SetParameterInfo(new ATVisualParameterInfo(nameof(CFGSatellite.RootPassword), ResX.Ids_ActionSatelliteNewRootPassword, a_passwordIsMandatory));
            a_cfgSat.SetParameterInfo(new ATVisualParameterInfo(nameof(CFGSatellite.RootPasswordRepeated), ResX.Ids_ActionSatelliteNewRootPasswordRepeated, a_passwordIsMandatory));
            a_cfgSat.SetParameterInfo(new ATVisualParameterInfo(nameof(CFGSatellite.IsMonitoringActive), ResX.Ids_ActionSatelliteNewIsMonitoringActive, true));
        }
    }
}
