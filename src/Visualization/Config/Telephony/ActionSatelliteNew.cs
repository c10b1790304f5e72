/*
 * Creates a new satellite from a filled-in CFGSatellite and waits until it is assigned. Execute
 * checks the input, adds the satellite through the satellite manager, subscribes to state changes,
 * starts the assignment and then blocks on an event for up to 25 seconds. The state-change handler
 * records the outcome and sets that event. If assignment does not reach the ready state, the new
 * satellite is removed again and an error is returned. The fields used for one run are reset and
 * the handler is unsubscribed in the finally block.
 */
using System;
using System.Diagnostics;
using System.Net;

using CALBEREL.Atlas.Config;

using Satellite = CALBEREL.Atlas.Satellite;
using MyConfig = CALBEREL.Atlas.Config;
using MyConfigBase = CALBEREL.Atlas.Config.Base;
using CALBEREL.Atlas.Visualization;
using CALBEREL.Atlas.Config.Telephony;
using CALBEREL.Atlas.Config.Telephony.Visualisation;
using System.Threading;
using CALBEREL.Atlas.Satellite.StateMachine;

namespace CALBEREL.Atlas.Visualization.Config.Telephony
{
    /// <summary>
    /// this ATVisualAction is used to trigger a new satellite
    /// </summary>
    [ATVisualActionLogging(LoggingEnabled = true)]
    [ATVisualActionType(ActionType = ATVisualActionTypes.ActionTypeContainerNew, ActionAuthorizationLevel = ATVisualActionAuthorizationLevels.LevelAdmin, IsContainerAction = true)]
    [ATVisualActionObject(ObjectType = Satellite.SatelliteConstants.ObjectTypeString, Details = ATVisualActionDetails.Detail)]
    internal class ActionSatelliteNew : ATVisualAction
    {
        public override string ActionID { get { return "Satellite.Container.ActionIdNew"; } }

        public override string DisplayName { get { return ResX.Ids_ActionSatelliteNew; } }

        /// <summary>
        /// Runs synchronously. Each early return still goes through the finally block, which resets
        /// shared fields and unsubscribes the handler.
        /// </summary>
        public override IATVisualActionResult Execute(string a_containerID, string a_objectID, IATVisualParamObject a_param)
        {
            CFGSatellite l_cfgSatellite = a_param as CFGSatellite;
            if (l_cfgSatellite == null)
            {
                // Any parameter that is not a CFGSatellite, including null, is rejected before any
                // manager call.
                return Error(ResX.Ids_ErrWrongParameter(a_param));
            }

            // One stopwatch runs across the whole call, so each logged step shows cumulative time,
            // not the length of that step.
            Stopwatch l_stopwatch = new Stopwatch();
            l_stopwatch.Start();

            Satellite.ISatelliteManager l_satManager = MyConfigBase.Satellite.SatelliteManager;
            try
            {
                if (RootPasswordsDiffer(l_cfgSatellite))
                {
                    return Error(ResX.Ids_ErrWrongPwdConfirm);
                }
                if (IpIsInvalid(l_cfgSatellite))
                {
                    return Error(ResX.Ids_ErrWrongParameter(ResX.Ids_ActionSatelliteNewIpAddress));
                }
                LogTimedStep("Prechecks", l_stopwatch);

                ATOperationResult<ATGuid> l_tryAddResult;
                ATGuid l_satGuid;
                // Assigns and tests in one expression; on failure all messages of the result are
                // joined into the error.
                if ((l_tryAddResult = TryAddSatellite(l_satManager, l_cfgSatellite, out l_satGuid)).Failed)
                {
                    return Error(l_tryAddResult.GetConcatenatedMessages());
                }
                LogTimedStep("Adding", l_stopwatch);

                // Subscribes before StartAssign so that a state change raised during the call is
                // not missed.
                StartAssigningSatellite(l_satGuid, l_satManager, l_cfgSatellite);
                LogTimedStep("Start assigning", l_stopwatch);

                bool l_waitingTimedOut = WaitForAssignmentOrTimeout();
                LogTimedStep("Waiting", l_stopwatch);

                // False both after a timeout and after a transition out of TryAssign to any state
                // other than SatelliteReady.
                if (!m_assignResult)
                {
                    string l_removeError = RemoveSatellite(l_satManager, l_satGuid);
                    // On timeout the satellite's state message is replaced by "Timeout".
                    l_removeError = l_waitingTimedOut ? "Timeout" : l_removeError;
                    LogTimedStep("Removing", l_stopwatch);
                    return Error(l_removeError);
                }
                // Returns the original parameter object with the Ok result.
                return new ATVisualActionResultOk(a_param);
            }
            catch (Security.ATSecurityException e)
            {
                LogConfig.Satellites.ERROR(e);
                return Error(e.GetExceptionMessage());
            }
            catch (Exception e)
            {
                LogConfig.Satellites.ERROR(e);
                return Error(e.Message);
            }
            finally
            {
                // Resets the outcome and the event so that the next Execute on this instance
                // starts unsignalled and with a false result.
                m_assignResult = false;
                m_assignEvent.Reset();
                l_satManager.SatelliteStateChanged -= SatManager_SatelliteStateChanged;
                LogTimedStep("Finalizing", l_stopwatch);
            }
        }

        /// <summary>
        /// The maximum wait for assignment; a second limit caps the wait for the removal task.
        /// </summary>
        private readonly TimeSpan m_timeoutAssign = TimeSpan.FromSeconds(25);
        private readonly TimeSpan m_timeoutRemove = TimeSpan.FromSeconds(2);
        /// <summary>
        /// The GUID the event handler filters on; it is set in StartAssigningSatellite.
        /// </summary>
        private ATGuid m_assignGuid;
        private readonly ManualResetEvent m_assignEvent = new ManualResetEvent(false);
        private bool m_assignResult;

        /// <summary>
        /// Checks if target IP is valid.
        /// </summary>
        private bool IpIsInvalid(CFGSatellite a_cfgSat)
        {
            IPAddress l_ip;
            return !IPAddress.TryParse(a_cfgSat.Host, out l_ip);
        }

        /// <summary>
        /// Checks if both root passwords differ (i.e. if there is a typo).
        /// </summary>
        private static bool RootPasswordsDiffer(CFGSatellite a_cfgSat)
        {
            // Compares with string inequality, so case differences also count as a mismatch.
            return a_cfgSat.RootPassword != a_cfgSat.RootPasswordRepeated;
        }

        /// <summary>
        /// Log execution time from the stopwatch and step name.
        /// </summary>
        private static void LogTimedStep(string a_stepName, Stopwatch a_stopwatch)
        {
            // Elapsed is a TimeSpan, so the text reads like "00:00:01.2345678s".
            LogConfig.Satellites.LOG_DEBUGHIGH("ActionSatelliteNew.Execute", $"{a_stepName} ended after {a_stopwatch.Elapsed}s total execution time");
        }

        /// <summary>
        /// Adds a new satellite in the database if possible.
        /// </summary>
        /// <returns>
        /// The result of the add operation. <br/>
        /// a_satGuid receives the GUID of the new satellite.
        /// </returns>
        private static ATOperationResult<ATGuid> TryAddSatellite(Satellite.ISatelliteManager a_satManager, CFGSatellite a_cfgSat, out ATGuid a_satGuid)
        {
            // Blocks on the task's Result until the add operation finishes.
            var l_addSatelliteResult = a_satManager.TryAddSatellite(a_cfgSat.Name, a_cfgSat.Description, a_cfgSat.Host, a_cfgSat.Port).Result;
            a_satGuid = l_addSatelliteResult.Data;
            return l_addSatelliteResult;
        }

        private void StartAssigningSatellite(ATGuid a_satGuid, Satellite.ISatelliteManager a_satManager, CFGSatellite a_cfgSat)
        {
            m_assignGuid = a_satGuid;
            a_satManager.SatelliteStateChanged += SatManager_SatelliteStateChanged;
            a_satManager.StartAssign(a_satGuid, a_cfgSat.RootPassword);
        }

        /// <summary>
        /// Handles SatelliteStateChanged event of the `SatelliteManager`.
        /// </summary>
        private void SatManager_SatelliteStateChanged(object a_sender, StateChangedEventArgs a_args)
        {
            // The sender carries the satellite GUID, not the manager.
            ATGuid l_satGuid = (ATGuid)a_sender;
            // Ignores other satellites and any transition that does not start from TryAssign.
            if (l_satGuid != m_assignGuid || a_args.OldState != States.TryAssign)
            {
                return;
            }
            // For example TryAssign to SatelliteReady gives true, while TryAssign to any other
            // state gives false; both cases release the waiting thread.
            m_assignResult = a_args.NewState == States.SatelliteReady;
            m_assignEvent.Set();
        }

        /// <summary>
        /// Waits for satellite assignment to end with timeout.
        /// </summary>
        /// <returns>True in case of timeout.</returns>
        private bool WaitForAssignmentOrTimeout()
        {
            // WaitOne returns false when the time runs out, so the negation is true on timeout.
            bool l_timeout = !m_assignEvent.WaitOne(m_timeoutAssign);
            if (l_timeout)
            {
                // Seconds is the seconds part of the TimeSpan, which is 25 for the assign timeout.
                LogConfig.Satellites.ERROR($"Assignment timed out (more than {m_timeoutAssign.Seconds} seconds)");
            }

            return l_timeout;
        }

        private string RemoveSatellite(Satellite.ISatelliteManager a_satManager, ATGuid a_satGuid)
        {
            // Reads the state message before removal so that the returned error describes why
            // assignment failed.
            var l_info = a_satManager.GetSatelliteInfo(a_satGuid);
            string l_error = l_info.StateMessage;
            // Waits at most two seconds for removal and returns the message whether or not removal
            // has finished.
            a_satManager.RemoveSatellite(a_satGuid).Wait(m_timeoutRemove);
            return l_error;
        }

        private IATVisualActionResult Error(string a_message)
        {
            IATVisualActionResult l_result;
            ATVisualParamObjectError l_error = new ATVisualParamObjectError(a_message);
            l_result = new ATVisualActionResultError(l_error);
            return l_result;
        }

        public override ATVisualActionInfo GetActionInfo(string a_objectID, string a_objectType, object a_objectInfo)
        {
            return new ATVisualActionInfo(ActionID, DisplayName);
        }

        public override IATVisualParamObject GetParameter(string a_containerID, string a_objectID)
        {
            var l_paramObjectFactory = new ParamObjectFactorySatellite(MyConfigBase.Satellite.SatelliteManager);
            // Supplies an empty parameter for the client to fill in before calling Execute.
            return l_paramObjectFactory.CreateEmptyParam();
        }
    }
}
