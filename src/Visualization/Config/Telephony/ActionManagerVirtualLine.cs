/*
 * Singleton action manager for virtual lines in the configuration module, with logging turned off.
 * Its constructor registers the property, modify, list and name-formatting actions. Through
 * ICFGActionManagerVirtualLine it also offers RemoveLines, which hands every virtual line of one
 * container to the virtual line manager in a single MultiUpdate call and raises the per-item
 * failures together.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Linq;
using CALBEREL.Atlas.Config.Base;
using CALBEREL.Atlas.Visualization;

namespace CALBEREL.Atlas.Visualization.Config.Telephony
{
    [ATVisualActionLogging(LoggingEnabled = false)]
    internal sealed class ActionManagerVirtualLine : ATVisualActionManager, ICFGActionManagerVirtualLine
    {
        /// <summary>
        /// Built once by the static initializer; the private constructor prevents other instances.
        /// </summary>
        public static readonly ActionManagerVirtualLine Instance = new ActionManagerVirtualLine();

        public static string ObjectName { get { return "ActionManager.TelConfig.ActionManagerVirtualLine"; } }

        private ActionManagerVirtualLine() : base(Administrator.IsAdmin)
        {
            CollectClientActions();
        }

        #region ATVisualActionManager members
        public override string Name
        {
            get { return ObjectName; }
        }

        public override string ModuleId
        {
            get { return "ConfigModule"; }
        }
        #endregion

        private void CollectClientActions()
        {
            RemoveAllActions();
            AddNewAction(new ActionVirtualLineProperty());
            AddNewAction(new ActionVirtualLineModify());
            AddNewAction(new ActionGetVirtualLines());
            AddNewAction(new ActionVirtualLineFormatName());
        }

        /// <summary>
        /// Does nothing if no telephony configuration manager or no virtual line manager is
        /// available. Otherwise it returns normally only when MultiUpdate reports no Exception
        /// items.
        /// </summary>
        public void RemoveLines(ATGuid a_guid)
        {
            CALBEREL.Atlas.Telephony.Config.IATTConfigManager ConfigManager = null;
            if ((ConfigManager = ConfigVisTelephonyServices.GetTelephonyConfigManager()) != null)
            {
                CALBEREL.Atlas.Telephony.Config.IATTVirtualLineManager VirtualLineManager = null;
                if ((VirtualLineManager = ConfigManager.VirtualLineManager) != null)
                {
                    // Selects the virtual lines whose container guid equals a_guid. An empty
                    // result still leads to a MultiUpdate call, with an empty guid collection.
                    ArrayList res = VirtualLineManager.Query(CALBEREL.Atlas.Telephony.Config.ATTVirtualLineQueryParam.eqContainerGuid, a_guid.ToString());
                    // The guids are ordered by descending ChildIndex: lines with ChildIndex 0, 1
                    // and 2 are passed as 2, 1, 0. The first argument is null. Cast throws if an
                    // item is not an ATTVirtualLineObjectSerial.
                    ArrayList result = VirtualLineManager.MultiUpdate(null, new ATGuidCollection(res.Cast<Atlas.Telephony.Config.ATTVirtualLineObjectSerial>().OrderByDescending(v => v.ChildIndex).Select(v => v.Guid)));

                    // Only items of the result that are Exception instances are collected; every
                    // other item is ignored.
                    List<Exception> ListWithExceptions = new List<Exception>();
                    foreach (object currentElement in result)
                    {
                        if (currentElement is Exception)
                        {
                            ListWithExceptions.Add((Exception)currentElement);
                        }
                    }
                    if (ListWithExceptions.Count > 0)
                    {
                        // Hand over List with collected Exceptions as a new AggregateException
                        throw new AggregateException(ListWithExceptions);
                    }
                }
            }
        }
    }
}
