/*
 * Converts a call center group between its stored container configuration and the editable
 * parameter object a visual front end works with. GetParameter reads lookup lists once each
 * (strategies, sounds, days, queues, gateways, queue defaults) from the call center configuration
 * manager and the PBX manager and passes them to a new parameter object.
 * InitParamFromCallCenterGroup flattens a container's queues into a DataSet of string-typed tables
 * linked by a QueueID column, resolves its users, and sets per-field visibility from installed
 * features and administrator roles. InitCallCenterGroupFromParam does the reverse and rebuilds
 * every queue from those tables, so the table and column names InitParamQueues writes must match
 * the ones it reads.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Reflection;
using CALBEREL.Atlas.ExtensionMethods.Data;
using CALBEREL.Atlas.Log;
using CALBEREL.Atlas.ScheduleCollection.Public;
using CALBEREL.Atlas.ScheduleCollection.Public.DTOs;
using CALBEREL.Atlas.Stats;
using CALBEREL.Atlas.Telephony.Config;
using CALBEREL.Atlas.Telephony.Config.ATTConfigPBX;
using CALBEREL.Atlas.TeamDesk;
using CALBEREL.Atlas.Visualization;
using CALBEREL.Atlas.Config;
using CALBEREL.Atlas.Config.Base;
using CallCenter = CALBEREL.Atlas.Config.Base.CallCenter;
using ResX = CALBEREL.Atlas.Config.Base.ResX;
using TD = CALBEREL.Atlas.Config.Base.TeamDesk;

namespace CALBEREL.Atlas.Visualization.Config.Telephony
{
    /// <summary>
    /// Most properties below build a new collection on every read, so each access goes back to the
    /// configuration manager; GetParameter reads each of them once.
    /// </summary>
    abstract class ActionCallCenterGroupBase : ATVisualAction
    {
        #region      Properties
        private int DataProtectionLevelDefault
        {
            // The nullable cast together with the null-conditional gives 0 when the stats general
            // settings manager is null.
            get { return (int?)CALBEREL.Atlas.Config.Base.Stats.GeneralSettingsManager?.GetSettings().DataProtectionLevel ?? 0; }
        }

        private List<System.Collections.DictionaryEntry> DataProtectionLevels
        {
            get
            {
                // Pairs each numeric value of EnumStatsDataProtectionLevel with a localized label
                // taken by reflection from a public static ResX property named
                // Ids_ActionStatsGeneralSettings_DataProtectionLevel_ plus the member name,
                // matched case-insensitively. Example: a member X with value 2 becomes the entry
                // (2, value of that prefix followed by X). Each enum member therefore needs a
                // matching resource property, because GetValue is called on whatever GetProperty
                // returns.
                return new List<System.Collections.DictionaryEntry>(typeof(EnumStatsDataProtectionLevel)
                    .GetEnumValues().Cast<int>()
                    .Select(l => new System.Collections.DictionaryEntry(l, typeof(ResX).GetProperty("Ids_ActionStatsGeneralSettings_DataProtectionLevel_" + Enum.GetName(typeof(EnumStatsDataProtectionLevel), l), BindingFlags.Static | BindingFlags.Public | BindingFlags.IgnoreCase | BindingFlags.GetProperty).GetValue(null))).ToArray());
            }
        }

        public Dictionary<String, String> DaysOfWeek
        {
            // Keys are converted with ToString so the front end gets a plain string-to-string map;
            // a fresh dictionary is built on each read.
            get { return new Dictionary<string, string>(CallCenter.CCConfigurationManager.DayOfWeekToString.ToDictionary(i => i.Key.ToString(), i => i.Value)); }
        }

        public List<CFGCallCenterSoundDto> ExitSounds
        {
            get
            {
                // Each sound list follows this pattern: ask the manager for the sounds of one
                // usage and project each one to a DTO that holds the ID as a string. Only the
                // usage value differs between the lists.
                return new List<CFGCallCenterSoundDto>(CallCenter.CCConfigurationManager.GetSounds(ATCallCenterSoundUsage.Exit).Select(s =>
                    new CFGCallCenterSoundDto { SoundId = s.ID.ToString(), Description = s.Description, SoundLanguage = s.SoundLanguage }));
            }
        }

        public List<CFGCallCenterSoundDto> FallbackSounds
        {
            get
            {
                return new List<CFGCallCenterSoundDto>(CallCenter.CCConfigurationManager.GetSounds(ATCallCenterSoundUsage.Fallback).Select(s =>
                    new CFGCallCenterSoundDto { SoundId = s.ID.ToString(), Description = s.Description, SoundLanguage = s.SoundLanguage }));
            }
        }

        public List<CFGCallCenterSoundDto> GreetingSounds
        {
            get
            {
                return new List<CFGCallCenterSoundDto>(CallCenter.CCConfigurationManager.GetSounds(ATCallCenterSoundUsage.Greeting).Select(s =>
                    new CFGCallCenterSoundDto { SoundId = s.ID.ToString(), Description = s.Description, SoundLanguage = s.SoundLanguage }));
            }
        }

        public List<CFGCallCenterSoundDto> JingleSounds
        {
            get
            {
                return new List<CFGCallCenterSoundDto>(CallCenter.CCConfigurationManager.GetSounds(ATCallCenterSoundUsage.Jingle).Select(s =>
                    new CFGCallCenterSoundDto { SoundId = s.ID.ToString(), Description = s.Description, SoundLanguage = s.SoundLanguage }));
            }
        }

        public List<CFGCallCenterSoundDto> InBusinessSounds
        {
            get
            {
                return new List<CFGCallCenterSoundDto>(CallCenter.CCConfigurationManager.GetSounds(ATCallCenterSoundUsage.InBusiness).Select(s =>
                    new CFGCallCenterSoundDto { SoundId = s.ID.ToString(), Description = s.Description, SoundLanguage = s.SoundLanguage }));
            }
        }

        public List<CFGCallCenterSoundDto> ForwardingSounds
        {
            get
            {
                return new List<CFGCallCenterSoundDto>(CallCenter.CCConfigurationManager.GetSounds(ATCallCenterSoundUsage.Forwarding).Select(s =>
                    new CFGCallCenterSoundDto { SoundId = s.ID.ToString(), Description = s.Description, SoundLanguage = s.SoundLanguage }));
            }
        }

        public List<CFGCallCenterSoundDto> ExclusionSounds
        {
            get
            {
                return new List<CFGCallCenterSoundDto>(CallCenter.CCConfigurationManager.GetSounds(ATCallCenterSoundUsage.Exclusion).Select(s =>
                    new CFGCallCenterSoundDto { SoundId = s.ID.ToString(), Description = s.Description, SoundLanguage = s.SoundLanguage }));
            }
        }

        public List<CFGCallCenterSoundDto> WaitingSounds
        {
            get
            {
                // Uses the Wait usage, the same value GetQueueDefaultValues uses for its waiting
                // defaults.
                return new List<CFGCallCenterSoundDto>(CallCenter.CCConfigurationManager.GetSounds(ATCallCenterSoundUsage.Wait).Select(s =>
                    new CFGCallCenterSoundDto { SoundId = s.ID.ToString(), Description = s.Description, SoundLanguage = s.SoundLanguage }));
            }
        }

        public List<CFGCallCenterSoundDto> RecordingSounds
        {
            get
            {
                return new List<CFGCallCenterSoundDto>(CallCenter.CCConfigurationManager.GetSounds(ATCallCenterSoundUsage.Recording).Select(s =>
                    new CFGCallCenterSoundDto { SoundId = s.ID.ToString(), Description = s.Description, SoundLanguage = s.SoundLanguage }));
            }
        }

        public Dictionary<String, String> PostProcessingTimes
        {
            // Flattened to string keys the same way as DaysOfWeek; JournalDetailsOptions below
            // does the same.
            get { return new Dictionary<string, string>(CallCenter.CCConfigurationManager.PostProcessingTimesToString.ToDictionary(i => i.Key.ToString(), i => i.Value)); }
        }

        public Dictionary<String, String> JournalDetailsOptions
        {
            get { return new Dictionary<string, string>(CallCenter.CCConfigurationManager.JournalDetailsToString.ToDictionary(i => i.Key.ToString(), i => i.Value)); }
        }

        public Dictionary<String, String> Strategies
        {
            get
            {
                // The queue default values supply MaxCapabilities, which decides which strategies
                // can be offered at all.
                var configQueue = CallCenter.CCConfigurationManager.GetQueueDefaultValues();
                var maxCapabilities = configQueue.MaxCapabilities;
                // The filter runs on the enum keys before they are turned into strings, so
                // CanSetStrategy gets the real strategy value; a strategy it rejects never reaches
                // the front end.
                return new Dictionary<String, String>(CallCenter.CCConfigurationManager.DistributionStrategyToString.Where(s
                  => maxCapabilities.CanSetStrategy(s.Key)).ToDictionary(
                  i => i.Key.ToString(),
                  i => i.Value));
            }
        }


        /// <summary>
        /// Returns one (gateway Guid, gateway name, comma-joined calling numbers) tuple for each
        /// PBX whose dial-in entries point at this queue's container and queue ID, ordered by name.
        /// A gateway is listed only if at least one matching entry has a non-blank calling number,
        /// but the joined text then holds every matching entry. Example: matching numbers 100 and
        /// 200 give "100, 200". A null or empty pbxList gives an empty sequence.
        /// </summary>
        private IOrderedEnumerable<(string, string, string)> GetGatewayInfos(CCConfigurationQueue queue, System.Collections.ArrayList pbxList)
        {
            var gatewayInfos = new List<(string, string, string)>();

            if (pbxList != null && pbxList.Count > 0)
            {
                var lstpbx = pbxList.GetEnumerator();
                while (lstpbx.MoveNext())
                {
                    // Every ArrayList item is cast to ATTPBXObjectSerial and wrapped, and each
                    // wrapper is detached after it is read, whether or not it matched.
                    var serial = new FreeSwitchGateway((ATTPBXObjectSerial)lstpbx.Current);
                    var entries = serial.CallCenterDialInEntries.Where(c => c.ContainerID.Equals(queue.ContainerID) && c.QueueID.Equals(queue.ID));
                    if (entries.Count(c => !string.IsNullOrWhiteSpace(c.CallingNumber)) > 0)
                    {
                        gatewayInfos.Add((serial.Guid.ToString(), serial.Name, string.Join(", ", entries.Select(c => c.CallingNumber))));
                    }
                    serial.Detach();
                }
            }

            // The list is filled eagerly, but the ordering is deferred and InitParamQueues
            // enumerates the result three times. Sorting the same list gives the same order each
            // time, so the three joined columns stay aligned.
            return gatewayInfos.OrderBy(g => g.Item2);
        }


        /// <summary>
        /// Rebuilt through GetQueueDefaultValues on every read. InitParamQueues reads it once per
        /// queue, and InitCallCenterGroupFromParam reads it once per exclusion row that has no
        /// parsable sound.
        /// </summary>
        public CFGCallCenterQueueDefaultValuesDto QueueDefaultValues { get { return GetQueueDefaultValues(); } }

        /// <summary>Gibt die Liste der Exklusionen zurück.</summary>
        public List<ATScheduledExclusionDto> AllExclusions { get { return GetAllExlusions(); } }

        /// <summary>
        /// Passes true to the manager's GetQueues and returns its dictionary unchanged.
        /// </summary>
        public Dictionary<String, String> AllQueues { get { return GetAllQueues(); } }

        public List<CFGCallCenterGroup_FMCGateway> Gateways { get { return GetSipGateways(); } }
        #endregion

        #region      Methods
        /// <summary>
        /// Reads every lookup property once and passes the values positionally, so the argument
        /// order must follow the CFGCallCenterGroup constructor's parameter order. The last two
        /// arguments report whether the TeamDesk and Stats features are installed.
        /// </summary>
        protected CFGCallCenterGroup GetParameter()
        {
            return new CFGCallCenterGroup(Strategies,
                PostProcessingTimes,
                JournalDetailsOptions,
                DaysOfWeek,
                DataProtectionLevelDefault,
                DataProtectionLevels,
                ExitSounds,
                FallbackSounds,
                GreetingSounds,
                JingleSounds,
                WaitingSounds,
                ForwardingSounds,
                InBusinessSounds,
                ExclusionSounds,
                RecordingSounds,
                QueueDefaultValues,
                AllExclusions,
                AllQueues,
                Gateways,
                ATInstallation.HasFeature(ATInstallationFeatures.TeamDesk),
                ATInstallation.HasFeature(ATInstallationFeatures.Stats));
        }

        /// <summary>
        /// Copies the header fields into the container, drops all of its queues and rebuilds one
        /// queue per row of the Queues table, then replaces all of its users. Child rows for
        /// agents, sounds, forwardings, times and exclusions are found by matching their QueueID
        /// text to the queue's parsed ID. Cells are cast to String, which matches the string-typed
        /// columns InitParamQueues creates.
        /// </summary>
        protected void InitCallCenterGroupFromParam(CFGCallCenterGroup param, CCConfigurationContainer configurationContainer)
        {
            configurationContainer.DataProtectionLevel = param.DataProtectionLevel;
            configurationContainer.Description = param.Description;
            configurationContainer.DiscardExistingData = param.DiscardExistingData;
            configurationContainer.IsActiveCallCenter = param.IsActive;
            configurationContainer.IsActiveAnalytics = param.IsActiveAnalytics;
            configurationContainer.IsDirectCallsEnabled = param.IsDirectCallsEnabled;
            configurationContainer.LastModifiedUTC = param.LastModified;
            configurationContainer.Name = param.Name;


            // Queues are removed before the loop, so a queue that has no row in the Queues table
            // is gone from the container afterwards.
            configurationContainer.RemoveAllQueues();

            foreach (DataRow queueRow in param.Queues.Tables["Queues"].Rows)
            {
                bool userAsAgent = false;
                bool forwardingOutsideIsActive = false;
                bool forwardingInsideIsActive = false;
                // Each rebuilt queue is named after the group (param.Name), not after the Name
                // column of its row.
                String queueName = param.Name;
                String desc = String.Empty;
                String notificationRecipients = String.Empty;
                // These presets apply only when a cell is DBNull. A non-null cell that fails
                // Int32.TryParse yields 0, because TryParse writes 0 to the out variable on
                // failure. Example: a MaxWaitTime of "abc" gives 0, while a null cell keeps 300.
                int kPIAvailableAgent = 1;
                int kPIQueueCaller = 3;
                int kPILongestWaitingCaller = 120;
                int maxWaitTimeNoAgent = 300;
                int maxWaitTime = 300;
                int maxMissedCalls = 0;
                ATCallCenterPostProcessingTime postProcessingTime = ATCallCenterPostProcessingTime.None;
                CCConfigurationQueueJournalDetails journalDetails = CCConfigurationQueueJournalDetails.Default;
                // If QueueID is null or unparsable, id stays Guid.Empty and the Select filters
                // below match child rows whose QueueID is the string form of the empty Guid.
                Guid id = Guid.Empty;
                ATCallCenterQueueStrategy distributionStrategy = ATCallCenterQueueStrategy.RoundRobin;

                if (!queueRow.IsNull("ContainerUserAsAgent"))
                {
                    bool.TryParse((String)queueRow["ContainerUserAsAgent"], out userAsAgent);
                }
                if (!queueRow.IsNull("Description"))
                {
                    desc = (String)queueRow["Description"];
                }
                if (!queueRow.IsNull("NotificationRecipients"))
                {
                    notificationRecipients = (String)queueRow["NotificationRecipients"];
                }
                if (!queueRow.IsNull("PostProcessingTime"))
                {
                    // Enum.TryParse is called with ignoreCase true; on failure the out value
                    // becomes the enum's zero value, not the preset.
                    Enum.TryParse((String)queueRow["PostProcessingTime"], true, out postProcessingTime);
                }
                if (!queueRow.IsNull("JournalDetails"))
                {
                    Enum.TryParse((String)queueRow["JournalDetails"], true, out journalDetails);
                }
                if (!queueRow.IsNull("QueueID"))
                {
                    Guid.TryParse((String)queueRow["QueueID"], out id);
                }
                if (!queueRow.IsNull("DistributionStrategy"))
                {
                    Enum.TryParse((String)queueRow["DistributionStrategy"], true, out distributionStrategy);
                }
                if (!queueRow.IsNull("KPIAvailableAgent"))
                {
                    Int32.TryParse((String)queueRow["KPIAvailableAgent"], out kPIAvailableAgent);
                }
                if (!queueRow.IsNull("KPIQueueCaller"))
                {
                    Int32.TryParse((String)queueRow["KPIQueueCaller"], out kPIQueueCaller);
                }
                if (!queueRow.IsNull("KPILongestWaitingCaller"))
                {
                    Int32.TryParse((String)queueRow["KPILongestWaitingCaller"], out kPILongestWaitingCaller);
                }
                if (!queueRow.IsNull("MaxWaitTimeNoAgent"))
                {
                    Int32.TryParse((String)queueRow["MaxWaitTimeNoAgent"], out maxWaitTimeNoAgent);
                }
                if (!queueRow.IsNull("MaxWaitTime"))
                {
                    Int32.TryParse((String)queueRow["MaxWaitTime"], out maxWaitTime);
                }
                if (!queueRow.IsNull("MaxMissedCalls"))
                {
                    Int32.TryParse((String)queueRow["MaxMissedCalls"], out maxMissedCalls);
                }
                if (!queueRow.IsNull("ForwardingOutsideBusinessActive"))
                {
                    bool.TryParse((String)queueRow["ForwardingOutsideBusinessActive"], out forwardingOutsideIsActive);
                }
                if (!queueRow.IsNull("ForwardingInsideBusinessActive"))
                {
                    bool.TryParse((String)queueRow["ForwardingInsideBusinessActive"], out forwardingInsideIsActive);
                }

                // The queue gets the container's ID and Name and a new empty Extensions
                // dictionary, which SetExtendedSettings fills near the end of this iteration.
                CCConfigurationQueue configurationQueue = new CCConfigurationQueue(id, queueName, desc, configurationContainer.ID, configurationContainer.Name)
                {
                    ContainerUserAsAgent = userAsAgent,
                    NotificationRecipients = notificationRecipients,
                    PostProcessingTime = postProcessingTime,
                    DistributionStrategy = distributionStrategy,
                    KPIAvailableAgent = kPIAvailableAgent,
                    KPILongestWaitingCaller = kPILongestWaitingCaller,
                    KPIQueueCaller = kPIQueueCaller,
                    MaxWaitTime = maxWaitTime,
                    MaxMissedCalls = maxMissedCalls,
                    MaxWaitTimeNoAgent = maxWaitTimeNoAgent,
                    ForwardingOutsideBusinessActive = forwardingOutsideIsActive,
                    ForwardingInsideBusinessActive = forwardingInsideIsActive,
                    Extensions = new ConcurrentDictionary<string, string>()
                };

                // Journal Details
                configurationQueue.SetJournalDetailing(journalDetails);


                // Agents
                foreach (DataRow agentRow in param.Queues.Tables["QueueAgents"].Select("QueueID = '" + id + "'"))
                {
                    // Agent defaults are level 1 and priority 0; like the queue fields, a failed
                    // parse yields Guid.Empty or 0.
                    Guid agentID = Guid.Empty;
                    int agentLevel = 1;
                    int agentPriority = 0;
                    if (!agentRow.IsNull("ID"))
                    {
                        Guid.TryParse((String)agentRow["ID"], out agentID);
                    }
                    if (!agentRow.IsNull("AgentLevel"))
                    {
                        Int32.TryParse((String)agentRow["AgentLevel"], out agentLevel);
                    }
                    if (!agentRow.IsNull("AgentPriority"))
                    {
                        Int32.TryParse((String)agentRow["AgentPriority"], out agentPriority);
                    }
                    // An agent row is kept only if param.Users holds an item whose key equals the
                    // agent ID and whose CanBeAssignedAgentRole property is exactly "True"
                    // (bool.TrueString). Rows for unknown users or users without that role are
                    // dropped without notice. String.Equals is ordinal and case-sensitive, so keys
                    // must use the lowercase hyphenated format that Guid.ToString produces.
                    if (param.Users.FirstOrDefault(u => String.Equals(u.Key, agentID.ToString()) && u.Properties["CanBeAssignedAgentRole"] == bool.TrueString) != null)
                    {
                        configurationQueue.AddAgent(new CCConfigurationAgent(agentID, configurationQueue.ID, agentLevel, agentPriority));
                    }
                }

                // Sounds
                foreach (DataRow soundRow in param.Queues.Tables["QueueSounds"].Select("QueueID = '" + id + "'"))
                {
                    Guid soundID = Guid.Empty;
                    // A missing or unparsable SoundUsage leaves the enum's zero value.
                    ATCallCenterSoundUsage soundUsage = default(ATCallCenterSoundUsage);
                    if (!soundRow.IsNull("SoundID"))
                    {
                        Guid.TryParse((String)soundRow["SoundID"], out soundID);
                    }
                    if (!soundRow.IsNull("SoundUsage"))
                    {
                        Enum.TryParse((String)soundRow["SoundUsage"], true, out soundUsage);
                    }
                    configurationQueue.AddSound(new CCConfigurationSoundBase(soundID) { SoundUsage = soundUsage });
                }


                // Forwardings for outside business time
                int i = 1;
                // The counter gives each forwarding an Order from its row position, 1, 2, 3, and
                // so on, so the table's row order decides the forwarding order. InitParamQueues
                // writes these rows sorted by Order, which keeps that order across a round trip.
                foreach (DataRow frwrdngRow in param.Queues.Tables["ForwardingForOutsideBusinessTime"].Select("QueueID = '" + id + "'"))
                {
                    configurationQueue.AddForwarding(GenerateConfigurationForwarding(frwrdngRow, ATCallCenterForwardingTimeType.OutBusiness, i++));
                }


                // Forwardings for in business time
                i = 1;
                // The counter restarts at 1, so an outside and an inside forwarding can both have
                // Order 1; their time type tells them apart.
                foreach (DataRow frwrdngRow in param.Queues.Tables["ForwardingForInsideBusinessTime"].Select("QueueID = '" + id + "'"))
                {
                    configurationQueue.AddForwarding(GenerateConfigurationForwarding(frwrdngRow, ATCallCenterForwardingTimeType.InBusiness, i++));
                }


                // A fresh schedule is built from the tables alone and later replaces whatever
                // schedule the queue held.
                IATScheduledWeekConfig scheduledWeek = ATScheduledWeekConfigFactory.GetAnInstance();

                // einfügen der operation times in scheduledweek
                foreach (DataRow timesRow in param.Queues.Tables["QueueTimes"].Select("QueueID = '" + id + "'"))
                {
                    // The day stays None when DayOfWeek is null or unparsable; the range is still
                    // added with that value.
                    ATScheduledDaysOfWeek dayOfWeek = ATScheduledDaysOfWeek.None;
                    DateTime end = DateTime.MaxValue;
                    DateTime start = DateTime.MinValue;
                    Guid timeID = Guid.Empty;
                    if (!timesRow.IsNull("DayOfWeek"))
                    {
                        Enum.TryParse((String)timesRow["DayOfWeek"], true, out dayOfWeek);
                    }
                    if (!timesRow.IsNull("EndTime"))
                    {
                        // The H:m format accepts one- or two-digit hours and minutes, so the HH:mm
                        // text InitParamQueues writes parses. The format has no date part, so the
                        // result carries the current date. A failed parse sets end to
                        // DateTime.MinValue, not the MaxValue preset, and the same applies to
                        // start below.
                        DateTime.TryParseExact((String)timesRow["EndTime"], "H:m", System.Globalization.CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.AssumeLocal, out end);
                    }
                    if (!timesRow.IsNull("StartTime"))
                    {
                        DateTime.TryParseExact((String)timesRow["StartTime"], "H:m",
       System.Globalization.CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.AssumeLocal, out start);
                    }
                    if (!timesRow.IsNull("TimeID"))
                    {
                        Guid.TryParse((String)timesRow["TimeID"], out timeID);
                    }

                    // Each row adds exactly one time range for its day flags, so two rows for the
                    // same day give that day two ranges.
                    List<(DateTime, DateTime)> range = new List<(DateTime, DateTime)>() { new ValueTuple<DateTime, DateTime>(start, end) };
                    scheduledWeek.AddDays(dayOfWeek, range);
                }

                // The map is cleared and refilled from the exclusion rows, so an exclusion missing
                // from the table also loses its sound entry.
                configurationQueue.ScheduledExclusionsSoundMap.Clear();
                // einfügen der exklusions in scheduledweek 
                foreach (DataRow exlsnRow in param.Queues.Tables["QueueExclusions"].Select("QueueID = '" + id + "'"))
                {
                    // A null, unparsable or empty ExclusionID gets a new Guid, which is how an
                    // exclusion row added in the front end receives its identity.
                    if (!Guid.TryParse(exlsnRow["ExclusionID"].ToString(), out Guid scheduledExclusionID) || scheduledExclusionID == Guid.Empty)
                    {
                        scheduledExclusionID = Guid.NewGuid();
                    }
                    String name = exlsnRow["Name"].ToString();
                    String deascription = exlsnRow["Description"].ToString();
                    DateTime start /* Start */, end /* End */;

                    // Besides choosing the dates, this branch writes back into param.Queues: the
                    // row's EndDate cell is overwritten with StartDate. Example: a start date with
                    // no end date and times 08:00 and 12:00 becomes that date from 08:00 to 12:00.
                    DateTime? date = CFGCallCenterGroup.ToDateTime(exlsnRow["EndDate"].ToString());
                    if (!date.HasValue)
                    {
                        date = CFGCallCenterGroup.ToDateTime(exlsnRow["StartDate"].ToString());
                        if (date.HasValue && !String.IsNullOrWhiteSpace(exlsnRow["StartTime"].ToString()) && !String.IsNullOrWhiteSpace(exlsnRow["EndTime"].ToString()))
                        {
                            // Fehlbedienungsschutz: Wenn ein Datum aber 2x eine Zeit da ist, dann ist wohl das End Datum weggelassen:
                            exlsnRow["EndDate"] = exlsnRow["StartDate"]; // StartDat_Date uebernehmen
                        }
                    }
                    // A date and time pair that gives no value becomes DateTime.MinValue; this
                    // applies to start and end alike.
                    start = CFGCallCenterGroup.GetDateTimeFromStrings(exlsnRow["StartDate"].ToString(), exlsnRow["StartTime"].ToString()) ?? DateTime.MinValue;
                    end = CFGCallCenterGroup.GetDateTimeFromStrings(exlsnRow["EndDate"].ToString(), exlsnRow["EndTime"].ToString()) ?? DateTime.MinValue;
                    // wenn das enddate minValue hat, dann ist es keine zeitspanne, sondern nur ein tag.
                    // man will das nicht an den clients immer auf min value legen.
                    // da das so halt auch im designer anfängt.
                    // um das aber richtig behandeln zu können muss in der liste der scheduleitems
                    // das enddate gleichgesetzt werden. dann weiss die comparefunction auch, dass
                    // es sich um ein tag handelt und nur mit der zeit vergleicht
                    if (start == end)
                    {
                        // Because both fall back to MinValue, a row where neither date can be used
                        // also ends up here, with start and end at MinValue. InitParamQueues
                        // checks for this End == MinValue marker and writes empty start and end
                        // times for such rows.
                        end = DateTime.MinValue;
                    }
                    Boolean annual = false;
                    // Annual defaults to false when the cell is null or unparsable.
                    if (!exlsnRow.IsNull("Annual"))
                    {
                        Boolean.TryParse((String)exlsnRow["Annual"], out annual);
                    }
                    // A missing or unparsable SoundID falls back to the German default exclusion
                    // sound, which means GetQueueDefaultValues runs again for this row. If the
                    // same ExclusionID occurs twice, TryAdd keeps the sound of the first row.
                    if (!Guid.TryParse(exlsnRow["SoundID"].ToString(), out var exlSoundID))
                    {
                        exlSoundID = QueueDefaultValues.SoundExclusionDE;
                    }
                    //In die Sound Map geben
                    configurationQueue.ScheduledExclusionsSoundMap.TryAdd(scheduledExclusionID, exlSoundID);

                    //In den Scheduled Week Konfigurator geben
                    scheduledWeek.AddExclusion(scheduledExclusionID, name, deascription, annual, start, end);
                }

                // The week is set to the server's local time zone, matching the AssumeLocal
                // parsing of the opening times above.
                scheduledWeek.SetTimeZone(TimeZoneInfo.Local);
                configurationQueue.ScheduledWeek = scheduledWeek;

                // Finds this queue's extended settings by parsing each key of
                // QueuesExtendedSettings as a Guid and comparing it with id, so every key must
                // parse as a Guid or Guid.Parse throws. With no match, the default pair has a null
                // Value, SetExtendedSettings returns at once, and Extensions stays empty.
                SetExtendedSettings(configurationQueue.Extensions, param.QueuesExtendedSettings.FirstOrDefault(x => Guid.Parse(x.Key).Equals(id)).Value);

                // The queue is added only after its schedule, sound map and extensions are
                // complete.
                configurationContainer.AddQueue(configurationQueue);


            }

            // Users are replaced after all queues are built; the agent filter above already read
            // the role flags from param.Users.
            configurationContainer.RemoveAllUsers();

            // new Guid throws if a key is not a Guid. Each role flag is true only when its
            // property string equals "True" exactly, the text ResolveMember writes with
            // bool.ToString.
            param.Users.ForEach(u => configurationContainer.AddUser(new CCConfigurationUser(new Guid(u.Key))
            {
                CanBeAssignedAgentRole = (u.Properties["CanBeAssignedAgentRole"] == bool.TrueString),
                HasAnalystRole = (u.Properties["HasAnalystRole"] == bool.TrueString),
                HasSupervisorRole = (u.Properties["HasSupervisorRole"] == bool.TrueString),
                Description = u.Value
            }));
        }

        /// <summary>
        /// Builds one forwarding from a row of either forwarding table. Defaults are a VoiceMail
        /// target, inactive, duration 0 and empty Guids, and the order comes from the caller. A
        /// failed parse sets the type's zero value, as in the queue loop.
        /// </summary>
        private CCConfigurationForwarding GenerateConfigurationForwarding(DataRow a_dataRow, ATCallCenterForwardingTimeType a_timeType, int a_order)
        {
            Guid forwardingId = Guid.Empty;
            ATCallCenterForwardingTargetType forwardingTargetType = ATCallCenterForwardingTargetType.VoiceMail;
            Boolean forwardingActive = false;
            String forwardingExternalNumber = String.Empty;
            Guid forwardingGuidQueue = Guid.Empty;
            Guid forwardingGuidGateway = Guid.Empty;
            int duration = 0;
            if (!a_dataRow.IsNull("ForwardingID"))
            {
                Guid.TryParse(a_dataRow["ForwardingID"]?.ToString(), out forwardingId);
            }
            if (!a_dataRow.IsNull("IsActive"))
            {
                // Reads the cell through ToString rather than a String cast, so it works for both
                // the Boolean-typed IsActive column of the outside-business table and the string
                // column of the inside-business table.
                Boolean.TryParse(a_dataRow["IsActive"]?.ToString(), out forwardingActive);
            }
            if (!a_dataRow.IsNull("VmPhoneTarget"))
            {
                // The VmPhoneTarget column ends up in TargetNumber; HotlineTarget below ends up in
                // TargetQueue.
                forwardingExternalNumber = a_dataRow["VmPhoneTarget"]?.ToString();
            }
            if (!a_dataRow.IsNull("TargetType"))
            {
                Enum.TryParse(a_dataRow["TargetType"]?.ToString(), true, out forwardingTargetType);
            }
            if (!a_dataRow.IsNull("HotlineTarget"))
            {
                Guid.TryParse(a_dataRow["HotlineTarget"]?.ToString(), out forwardingGuidQueue);
            }
            if (!a_dataRow.IsNull("Duration"))
            {
                int.TryParse(a_dataRow["Duration"]?.ToString(), out duration);
            }
            if (!a_dataRow.IsNull("Gateway"))
            {
                Guid.TryParse(a_dataRow["Gateway"]?.ToString(), out forwardingGuidGateway);
            }

            return new CCConfigurationForwarding(forwardingId, a_timeType)
            {
                IsActive = forwardingActive,
                Order = a_order,
                TargetType = forwardingTargetType,
                TargetNumber = forwardingExternalNumber,
                TargetQueue = forwardingGuidQueue,
                Duration = duration,
                TargetGateway = forwardingGuidGateway
            };
        }

        /// <summary>
        /// Replaces the dictionary's contents with key and value pairs read from columns 4 and 5 of
        /// the ExtendedSettings table, skipping rows whose state is Deleted. Those indices match
        /// the positions where FillExtendedSettings writes the key and value.
        /// </summary>
        protected void SetExtendedSettings(ConcurrentDictionary<String, String> a_extentions, DataSet a_param)
        {
            // With a null argument nothing changes, and the existing entries are not cleared
            // either.
            if (a_param == null || a_extentions == null) { return; }
            a_extentions.Clear();
            foreach (DataRow row in a_param.Tables["ExtendedSettings"].Rows.Undeleted())
            {
                // A later row with the same key falls to the update delegate, so a repeated key
                // keeps the value of the last row.
                a_extentions.AddOrUpdate(row[4].ToString(), (a) => { return row[5].ToString(); }, (a, b) => { return row[5].ToString(); });
            }
        }
        /// <summary>
        /// Fills param from the container, builds the queue tables and user list, and marks each
        /// field hidden, read-only or read-write. For a new group, isNew skips copying
        /// DataProtectionLevel, so param keeps the value it already holds; GetParameter passes
        /// DataProtectionLevelDefault to its constructor.
        /// </summary>
        protected void InitParamFromCallCenterGroup(CFGCallCenterGroup param, CCConfigurationContainer configurationContainer, bool isNew)
        {
            param.ContainerId = configurationContainer.ID;
            param.Description = configurationContainer.Description;
            param.DiscardExistingData = configurationContainer.DiscardExistingData;
            param.IsActive = configurationContainer.IsActiveCallCenter;
            param.IsActiveAnalytics = configurationContainer.IsActiveAnalytics;
            param.IsDirectCallsEnabled = configurationContainer.IsDirectCallsEnabled;
            param.LastModified = configurationContainer.LastModifiedUTC;
            param.Name = configurationContainer.Name;
            if (!isNew)
            {
                param.DataProtectionLevel = configurationContainer.DataProtectionLevel;
            }


            // Queue tables are built before users; the two steps share no data, and both overwrite
            // param's previous content.
            InitParamQueues(param, configurationContainer);
            InitParamUsers(param, configurationContainer);

            bool tdEnabled = ATInstallation.HasFeature(ATInstallationFeatures.TeamDesk);
            bool statsEnabled = ATInstallation.HasFeature(ATInstallationFeatures.Stats);
            bool isSuperAdmin = Administrator.HasRoleSuperadmin;
            bool isDataProtectionOfficer = Administrator.HasRoleDataProtectionOfficer;
            bool isTeamDeskEditor = Administrator.HasRoleTeamDeskEditor;

            // Only when both TeamDesk and Stats are installed do the two checkboxes get their own
            // labels; otherwise both use the generic IsActive text.
            String isActiveAnalyticsText = (tdEnabled && statsEnabled) ? ResX.Ids_CallCenterGroupIsActiveAnalytics :
                ResX.Ids_CallCenterGroupIsActive;
            String isActiveText = (tdEnabled && statsEnabled) ? ResX.Ids_CallCenterGroupIsActiveTeamDesk :
                ResX.Ids_CallCenterGroupIsActive;
            // Each field follows a three-way rule: hidden without the feature it needs, otherwise
            // read-write for the listed roles and read-only for everyone else. DataProtectionLevel
            // needs TeamDesk and a superadmin or data protection officer. Example: with TeamDesk
            // installed, a user who is only a TeamDesk editor sees the level read-only.
            param.SetParameterInfo(new ATVisualParameterInfo("DataProtectionLevel", ResX.Ids_CallCenterGroupDataProtectionLevel, true, String.Empty)
            { VisualInfo = tdEnabled ? ((isSuperAdmin || isDataProtectionOfficer) ? ATVisualServices.EnVisualInfo.ReadWrite : ATVisualServices.EnVisualInfo.ReadOnly) : ATVisualServices.EnVisualInfo.Hidden });
            // Description, Name and Users are never hidden; they are read-write for a superadmin
            // or TeamDesk editor.
            param.SetParameterInfo(new ATVisualParameterInfo("Description", ResX.Ids_Description, false, String.Empty)
            { VisualInfo = isSuperAdmin || isTeamDeskEditor ? ATVisualServices.EnVisualInfo.ReadWrite : ATVisualServices.EnVisualInfo.ReadOnly });

            // DiscardExistingData follows the same rule as DataProtectionLevel.
            param.SetParameterInfo(new ATVisualParameterInfo("DiscardExistingData", String.Empty, true, String.Empty)
            { VisualInfo = tdEnabled ? ((isSuperAdmin || isDataProtectionOfficer) ? ATVisualServices.EnVisualInfo.ReadWrite : ATVisualServices.EnVisualInfo.ReadOnly) : ATVisualServices.EnVisualInfo.Hidden });
            // IsActive depends on the Stats feature, while IsActiveAnalytics and
            // IsDirectCallsEnabled below depend on TeamDesk; all three are editable by a
            // superadmin or TeamDesk editor.
            param.SetParameterInfo(new ATVisualParameterInfo("IsActive", isActiveText, true, String.Empty)
            { VisualInfo = statsEnabled ? ((isSuperAdmin || isTeamDeskEditor) ? ATVisualServices.EnVisualInfo.ReadWrite : ATVisualServices.EnVisualInfo.ReadOnly) : ATVisualServices.EnVisualInfo.Hidden });
            param.SetParameterInfo(new ATVisualParameterInfo("IsActiveAnalytics", isActiveAnalyticsText, true, String.Empty)
            { VisualInfo = tdEnabled ? ((isSuperAdmin || isTeamDeskEditor) ? ATVisualServices.EnVisualInfo.ReadWrite : ATVisualServices.EnVisualInfo.ReadOnly) : ATVisualServices.EnVisualInfo.Hidden });
            param.SetParameterInfo(new ATVisualParameterInfo("IsDirectCallsEnabled", ResX.Ids_CallCenterGroupIsDirectCallsEnabled, true, String.Empty)
            { VisualInfo = tdEnabled ? ((isSuperAdmin || isTeamDeskEditor) ? ATVisualServices.EnVisualInfo.ReadWrite : ATVisualServices.EnVisualInfo.ReadOnly) : ATVisualServices.EnVisualInfo.Hidden });

            param.SetParameterInfo(new ATVisualParameterInfo("Name", ResX.Ids_Name, true, String.Empty)
            { VisualInfo = isSuperAdmin || isTeamDeskEditor ? ATVisualServices.EnVisualInfo.ReadWrite : ATVisualServices.EnVisualInfo.ReadOnly });
            param.SetParameterInfo(new ATVisualParameterInfo("Users", ResX.Ids_CallCenterGroupUsers, true, String.Empty)
            { VisualInfo = isSuperAdmin || isTeamDeskEditor ? ATVisualServices.EnVisualInfo.ReadWrite : ATVisualServices.EnVisualInfo.ReadOnly });
        }

        /// <summary>
        /// Builds a new DataSet of seven tables that InitCallCenterGroupFromParam reads back by
        /// name, with rows written in queue name order. It also stores each queue's extended
        /// settings in param.QueuesExtendedSettings, keyed by the queue ID string.
        /// </summary>
        private void InitParamQueues(CFGCallCenterGroup param, CCConfigurationContainer configurationContainer)
        {
            DataSet queues = new DataSet();
            DataTable queueTable = queues.Tables.Add("Queues");
            DataTable queueAgentTable = queues.Tables.Add("QueueAgents");
            DataTable queueSoundTable = queues.Tables.Add("QueueSounds");
            DataTable queueTimeTable = queues.Tables.Add("QueueTimes");
            DataTable queueExclusionTable = queues.Tables.Add("QueueExclusions");

            DataTable queueOutsideForwardingsTable = queues.Tables.Add("ForwardingForOutsideBusinessTime");
            DataTable queueInsideForwardingsTable = queues.Tables.Add("ForwardingForInsideBusinessTime");

            // Rows.Add below passes values positionally, so each table's column order must match
            // the argument order there. Example: the Queues table has 19 columns and receives 19
            // values.
            queueTable.Columns.Add("QueueID", typeof(String));
            queueTable.Columns.Add("ContainerUserAsAgent", typeof(String));
            queueTable.Columns.Add("Name", typeof(String));
            queueTable.Columns.Add("Description", typeof(String));
            queueTable.Columns.Add("NotificationRecipients", typeof(String));
            queueTable.Columns.Add("PostProcessingTime", typeof(String));
            queueTable.Columns.Add("DistributionStrategy", typeof(String));
            queueTable.Columns.Add("GatewayGuids", typeof(String));
            queueTable.Columns.Add("GatewayNames", typeof(String));
            queueTable.Columns.Add("GatewaysCallCenterDialInEntries", typeof(String));
            queueTable.Columns.Add("KPIAvailableAgent", typeof(String));
            queueTable.Columns.Add("KPIQueueCaller", typeof(String));
            queueTable.Columns.Add("KPILongestWaitingCaller", typeof(String));
            queueTable.Columns.Add("JournalDetails", typeof(String));
            queueTable.Columns.Add("MaxWaitTime", typeof(String));
            queueTable.Columns.Add("MaxWaitTimeNoAgent", typeof(String));
            queueTable.Columns.Add("MaxMissedCalls", typeof(String));
            queueTable.Columns.Add("ForwardingOutsideBusinessActive", typeof(String));
            queueTable.Columns.Add("ForwardingInsideBusinessActive", typeof(String));

            queueAgentTable.Columns.Add("QueueID", typeof(String));
            queueAgentTable.Columns.Add("ID", typeof(String));
            queueAgentTable.Columns.Add("AgentLevel", typeof(String));
            queueAgentTable.Columns.Add("AgentPriority", typeof(String));

            queueTimeTable.Columns.Add("QueueID", typeof(String));
            queueTimeTable.Columns.Add("TimeID", typeof(String));
            queueTimeTable.Columns.Add("DayOfWeek", typeof(String));
            queueTimeTable.Columns.Add("StartTime", typeof(String));
            queueTimeTable.Columns.Add("EndTime", typeof(String));

            queueExclusionTable.Columns.Add("QueueID", typeof(String));
            queueExclusionTable.Columns.Add("ExclusionID", typeof(String));
            queueExclusionTable.Columns.Add("Name", typeof(String));
            queueExclusionTable.Columns.Add("Description", typeof(String));
            queueExclusionTable.Columns.Add("StartDate", typeof(String));
            queueExclusionTable.Columns.Add("EndDate", typeof(String));
            queueExclusionTable.Columns.Add("StartTime", typeof(String));
            queueExclusionTable.Columns.Add("EndTime", typeof(String));
            queueExclusionTable.Columns.Add("Annual", typeof(String));
            queueExclusionTable.Columns.Add("SoundID", typeof(String));

            queueSoundTable.Columns.Add("QueueID", typeof(String));
            queueSoundTable.Columns.Add("SoundID", typeof(String));
            queueSoundTable.Columns.Add("SoundUsage", typeof(String));

            queueOutsideForwardingsTable.Columns.Add("QueueID", typeof(String));
            queueOutsideForwardingsTable.Columns.Add("ForwardingID", typeof(String));
            // This IsActive column is typed Boolean, so the "True" or "False" text added below is
            // converted by the DataTable, and GenerateConfigurationForwarding reads it back
            // through ToString.
            queueOutsideForwardingsTable.Columns.Add("IsActive", typeof(Boolean));
            queueOutsideForwardingsTable.Columns.Add("TargetType", typeof(String));
            queueOutsideForwardingsTable.Columns.Add("VmPhoneTarget", typeof(String));
            queueOutsideForwardingsTable.Columns.Add("HotlineTarget", typeof(String));
            queueOutsideForwardingsTable.Columns.Add("Duration", typeof(String));
            queueOutsideForwardingsTable.Columns.Add("Gateway", typeof(String));
            queueOutsideForwardingsTable.Columns.Add("ForwardingInvalid", typeof(String));

            queueInsideForwardingsTable.Columns.Add("QueueID", typeof(String));
            queueInsideForwardingsTable.Columns.Add("ForwardingID", typeof(String));
            queueInsideForwardingsTable.Columns.Add("IsActive", typeof(String));
            queueInsideForwardingsTable.Columns.Add("TargetType", typeof(String));
            queueInsideForwardingsTable.Columns.Add("VmPhoneTarget", typeof(String));
            queueInsideForwardingsTable.Columns.Add("HotlineTarget", typeof(String));
            queueInsideForwardingsTable.Columns.Add("Duration", typeof(String));
            queueInsideForwardingsTable.Columns.Add("Gateway", typeof(String));
            queueInsideForwardingsTable.Columns.Add("ForwardingInvalid", typeof(String));

            // The PBX list is queried once and shared by all queues. If the PBX manager is null,
            // pbxList stays null and GetGatewayInfos returns nothing for any queue.
            System.Collections.ArrayList pbxList = null;
            var ATTConfigManager = new ATTConfigManager(true);
            if (ATTConfigManager != null)
            {
                IATTPBXManager ATTPBXManager = ATTConfigManager.PBXManager;
                if (ATTPBXManager != null)
                {
                    pbxList = ATTPBXManager.Query(ATTPBXQueryParam.Type, Convert.ToString(26));
                }
            }

            // add queues in alphabetical order
            foreach (var queue in configurationContainer.Queues.OrderBy(q => q.Name))
            {
                // Each queue gets a default extended-settings DataSet built from the info table of
                // QueueDefaultValues, with the queue's stored pairs appended as rows.
                // InitCallCenterGroupFromParam later finds it by parsing the key back as a Guid.
                DataSet eSettings = ATExtendedSettingsFactory.CreateDefaultExtendedSettings(QueueDefaultValues.ExtendedSettingsInfo);
                FillExtendedSettings(queue.Extensions, eSettings);

                param.QueuesExtendedSettings.Add(queue.ID.ToString(), eSettings);

                // The three gateway columns are joined with newline characters and aligned by
                // index. Example: gateway A with 100 and gateway B with 200 and 201 give names
                // "A\nB" and entries "100\n200, 201".
                var gatewayInfos = GetGatewayInfos(queue, pbxList);


                // Queues
                queueTable.Rows.Add(queue.ID.ToString(), queue.ContainerUserAsAgent.ToString(), queue.Name ?? String.Empty, queue.Description ?? String.Empty
  , queue.NotificationRecipients ?? String.Empty, queue.PostProcessingTime.ToString(), queue.DistributionStrategy.ToString()
  , String.Join("\n", gatewayInfos.Select(g => g.Item1)), String.Join("\n", gatewayInfos.Select(g => g.Item2)), String.Join("\n", gatewayInfos.Select(g => g.Item3)), queue.KPIAvailableAgent.ToString(), queue.KPIQueueCaller.ToString(), queue.KPILongestWaitingCaller.ToString(), queue.GetJournalDetailing().ToString()
  , queue.MaxWaitTime.ToString(), string.Empty + queue.MaxWaitTimeNoAgent, queue.MaxMissedCalls.ToString(), queue.ForwardingOutsideBusinessActive.ToString(), queue.ForwardingInsideBusinessActive.ToString());

                // Agents
                foreach (CCConfigurationAgent agentEntry in queue.Agents)
                {
                    // Every stored agent is written, whatever its role; the role filter applies
                    // only when reading back.
                    queueAgentTable.Rows.Add(queue.ID.ToString(), agentEntry.ID.ToString(), agentEntry.AgentLevel.ToString(), agentEntry.AgentPriority.ToString());
                }

                // Sounds
                foreach (CCConfigurationSoundBase sound in queue.Sounds)
                {
                    // Sound usage is written with ToString, which the reader's case-insensitive
                    // Enum.TryParse accepts.
                    queueSoundTable.Rows.Add(queue.ID.ToString(), sound.ID.ToString(), sound.SoundUsage.ToString());
                }

                // Forwarding
                if (queue.Forwardings.Any())
                {
                    // Both time types are sorted by Order together and then split, so each table
                    // keeps relative order. Because the reader renumbers from 1, gaps close in a
                    // round trip: Orders 2 and 5 come back as 1 and 2.
                    foreach (var item in queue.Forwardings.OrderBy(a_x => a_x.Order))
                    {
                        // A TimeType other than the two handled here adds no row.
                        switch (item.TimeType)
                        {
                            case ATCallCenterForwardingTimeType.OutBusiness:
                                queueOutsideForwardingsTable.Rows.Add(queue.ID.ToString(), item.ID.ToString(), item.IsActive.ToString(), item.TargetType.ToString(), item.TargetNumber, item.TargetQueue.ToString(), item.Duration.ToString(), item.TargetGateway.ToString(), item.ForwardingInvalid.ToString());
                                break;

                            case ATCallCenterForwardingTimeType.InBusiness:
                                queueInsideForwardingsTable.Rows.Add(queue.ID.ToString(), item.ID.ToString(), item.IsActive.ToString(), item.TargetType.ToString(), item.TargetNumber, item.TargetQueue.ToString(), item.Duration.ToString(), item.TargetGateway.ToString(), item.ForwardingInvalid.ToString());
                                break;
                        }
                    }
                }


                // QueueTimes

                foreach (var item in queue.ScheduledWeek.GetDays())
                {
                    // Expands each entry's day flags into one row per set day and per time range,
                    // skipping None. Example: two set days with two ranges give four rows. A new
                    // TimeID is generated on every call.
                    foreach (ATScheduledDaysOfWeek day in Enum.GetValues(item.Days.GetType()))
                    {
                        if (!day.Equals(ATScheduledDaysOfWeek.None) && item.Days.HasFlag(day))
                        {
                            foreach (var times in item.Times)
                            {
                                // HH:mm output is accepted by the H:m format the reader uses.
                                queueTimeTable.Rows.Add(queue.ID.ToString() ?? String.Empty, Guid.NewGuid().ToString(), day.ToString()
                                    , times.Start.ToString("HH:mm"), times.End.ToString("HH:mm"));
                            }
                        }
                    }
                }

                // QueueExclusions

                foreach (var item in queue.ScheduledWeek.GetExclusions())
                {
                    // An exclusion with no map entry is written with the empty Guid. That text
                    // parses on reading, so the German default sound fallback there does not apply
                    // to it.
                    if (!queue.ScheduledExclusionsSoundMap.TryGetValue(item.ID, out var exlSoundId))
                    {
                        exlSoundId = Guid.Empty;
                    }
                    // For a single-day exclusion (End == MinValue), the start and end times are
                    // written empty; otherwise TimeOfDay.ToString gives text such as 08:30:00. The
                    // dates are written separately as invariant-culture date strings with a
                    // midnight time.
                    var start = (item.End == DateTime.MinValue ? String.Empty : item.Start.TimeOfDay.ToString());
                    var end = (item.End == DateTime.MinValue ? String.Empty : item.End.TimeOfDay.ToString());
                    queueExclusionTable.Rows.Add(queue.ID.ToString(), item.ID.ToString()
                        , item.Name, item.Description, item.Start.Date.ToString(System.Globalization.CultureInfo.InvariantCulture), item.End.Date.ToString(System.Globalization.CultureInfo.InvariantCulture)
                        , start, end, item.Annual.ToString(), exlSoundId.ToString());
                }
            }

            // accept structure and data of dataset

            queues.AcceptChanges();
            // AcceptChanges runs before the DataSet is handed over, so all rows start in the
            // Unchanged state.
            param.Queues = queues;
        }

        /// <summary>
        /// Appends one ExtendedSettings row per stored pair, each unselected with a new object ID,
        /// an empty parent ID and type "ExtendedParameter". The key and value go into columns 4 and
        /// 5, the indices SetExtendedSettings reads. The rows are added after the default DataSet
        /// is built, so they remain in the Added state.
        /// </summary>
        private void FillExtendedSettings(ConcurrentDictionary<String, String> a_settings, DataSet a_extendedSettings)
        {
            foreach (KeyValuePair<String, String> kvp in a_settings)
            {
                DataRow newRow = a_extendedSettings.Tables["ExtendedSettings"].NewRow();
                newRow["Selected"] = false;
                newRow["ObjectID"] = ATGuid.NewGuid().ToString();
                newRow["ParentID"] = ATGuid.EmptyGuid().ToString();
                newRow["ObjectType"] = "ExtendedParameter";
                newRow[4] = kvp.Key;
                newRow[5] = kvp.Value;
                a_extendedSettings.Tables["ExtendedSettings"].Rows.Add(newRow);
            }
        }

        /// <summary>
        /// AcceptChanges marks every row Unchanged and the same table instance is returned.
        /// </summary>
        private DataTable FillExtendedSettingsInfo(DataTable a_extendedSettingsInfo)
        {
            a_extendedSettingsInfo.AcceptChanges();
            return a_extendedSettingsInfo;
        }

        private void InitParamUsers(CFGCallCenterGroup param, CCConfigurationContainer configurationContainer)
        {
            // Each container user becomes one list item; the order of configurationContainer.Users
            // is kept.
            param.Users = configurationContainer.Users.Select(u => ResolveMember(u, configurationContainer.ID)).ToList();
        }

        /// <summary>
        /// Turns a container user into a list item whose properties are all strings. Any exception
        /// from UserGet is swallowed and treated as an unknown user, who gets the name "User not
        /// found.", an empty config group path and object type, and zero license counts. For a
        /// known user it reads the lock flag, config group path, name with login, and the missing
        /// TeamDesk license counts for this container.
        /// </summary>
        private ATVisualListItem ResolveMember(CCConfigurationUser member, Guid a_containerGuid)
        {
            Boolean accountLocked = false;
            ATGuid userGuid = new ATGuid(member.ID);
            String configGroupPath = String.Empty;
            String name = String.Empty;
            int missingTeamDeskLicenses_Analytics = 0;
            int missingTeamDeskLicenses_Office = 0;
            int missingTeamDeskLicenses_OfficePlus = 0;
            String objectType = String.Empty;
            Atlas.User.ATUserSerial user = null;
            try
            {
                user = CALBEREL.Atlas.Config.Base.User.UserManager.UserGet(userGuid, Atlas.User.ATUserIncludeFlag.AllShared);
            }
            catch
            {
                user = null;
            }
            if (user != null)
            {
                accountLocked = user.Interlock;
                configGroupPath = CALBEREL.Atlas.Config.Base.User.UserManager.UserGetConfigGroupPath(userGuid);
                name = CALBEREL.Atlas.Config.Base.User.UserManager.UserGetName(user, withLogin: true, withID: false);
                objectType = "User.ObjectType";
                Atlas.TeamDesk.IATTeamDeskLicenseManager teamDeskLicenseManager = TD.TeamDeskLicenseManager;
                if (teamDeskLicenseManager != null)
                {
                    // The license counts are read only when a license manager exists and returns
                    // info; otherwise they stay 0.
                    var userLicenseInfo = teamDeskLicenseManager.GetMissingTeamDeskLicenseCountOfUser(userGuid.Guid, a_containerGuid);
                    if (userLicenseInfo != null)
                    {
                        missingTeamDeskLicenses_Analytics = userLicenseInfo[TeamDeskUserLicenseInfoEnum.Analytics];
                        missingTeamDeskLicenses_OfficePlus = userLicenseInfo[TeamDeskUserLicenseInfoEnum.OfficePlus];
                    }
                }
            }
            else
            {
                user = new Atlas.User.ATUserSerial(Atlas.ATGuid.EmptyGuid(), userGuid);
                name = "User not found.";
            }
            // The list item's key is the member ID, which InitCallCenterGroupFromParam compares
            // with agent IDs and turns back into a Guid for each user.
            var item = new ATVisualListItem(member.ID, name, false);
            item.Properties.Add("AccountLocked", accountLocked.ToString());
            item.Properties.Add("ConfigGroup", configGroupPath);
            item.Properties.Add("CanBeAssignedAgentRole", member.CanBeAssignedAgentRole.ToString());
            item.Properties.Add("HasAnalystRole", member.HasAnalystRole.ToString());
            item.Properties.Add("HasSupervisorRole", member.HasSupervisorRole.ToString());
            item.Properties.Add("MissingTeamDeskLicenses_Analytics", missingTeamDeskLicenses_Analytics.ToString());
            item.Properties.Add("MissingTeamDeskLicenses_Office", missingTeamDeskLicenses_Office.ToString());
            item.Properties.Add("MissingTeamDeskLicenses_OfficePlus", missingTeamDeskLicenses_OfficePlus.ToString());
            item.Properties.Add("ObjectType", objectType);
            return item;
        }

        /// <summary>
        /// Combines the manager's queue defaults with default sound IDs for eight usages in German
        /// and in English, 16 lookups in all, and a new extended-settings info table. Each call
        /// builds everything again, including that DataSet.
        /// </summary>
        private CFGCallCenterQueueDefaultValuesDto GetQueueDefaultValues()
        {
            var qdv = CallCenter.CCConfigurationManager.GetQueueDefaultValues();

            return new CFGCallCenterQueueDefaultValuesDto
            {
                QueueDistributionStrategy = qdv.DistributionStrategy,
                QueuePostProcessingTime = qdv.PostProcessingTime,
                SoundGreetingDE = CallCenter.CCConfigurationManager.GetDefaultSoundID(ATCallCenterSoundLanguage.German, ATCallCenterSoundUsage.Greeting),
                SoundInBusinessDE = CallCenter.CCConfigurationManager.GetDefaultSoundID(ATCallCenterSoundLanguage.German, ATCallCenterSoundUsage.InBusiness),
                SoundWaitingDE = CallCenter.CCConfigurationManager.GetDefaultSoundID(ATCallCenterSoundLanguage.German, ATCallCenterSoundUsage.Wait),
                SoundForwardingDE = CallCenter.CCConfigurationManager.GetDefaultSoundID(ATCallCenterSoundLanguage.German, ATCallCenterSoundUsage.Forwarding),
                SoundFallbackDE = CallCenter.CCConfigurationManager.GetDefaultSoundID(ATCallCenterSoundLanguage.German, ATCallCenterSoundUsage.Fallback),
                SoundExitDE = CallCenter.CCConfigurationManager.GetDefaultSoundID(ATCallCenterSoundLanguage.German, ATCallCenterSoundUsage.Exit),
                SoundExclusionDE = CallCenter.CCConfigurationManager.GetDefaultSoundID(ATCallCenterSoundLanguage.German, ATCallCenterSoundUsage.Exclusion),
                SoundRecordingDE = CallCenter.CCConfigurationManager.GetDefaultSoundID(ATCallCenterSoundLanguage.German, ATCallCenterSoundUsage.Recording),
                SoundGreetingEN = CallCenter.CCConfigurationManager.GetDefaultSoundID(ATCallCenterSoundLanguage.English, ATCallCenterSoundUsage.Greeting),
                SoundInBusinessEN = CallCenter.CCConfigurationManager.GetDefaultSoundID(ATCallCenterSoundLanguage.English, ATCallCenterSoundUsage.InBusiness),
                SoundWaitingEN = CallCenter.CCConfigurationManager.GetDefaultSoundID(ATCallCenterSoundLanguage.English, ATCallCenterSoundUsage.Wait),
                SoundForwardingEN = CallCenter.CCConfigurationManager.GetDefaultSoundID(ATCallCenterSoundLanguage.English, ATCallCenterSoundUsage.Forwarding),
                SoundFallbackEN = CallCenter.CCConfigurationManager.GetDefaultSoundID(ATCallCenterSoundLanguage.English, ATCallCenterSoundUsage.Fallback),
                SoundExitEN = CallCenter.CCConfigurationManager.GetDefaultSoundID(ATCallCenterSoundLanguage.English, ATCallCenterSoundUsage.Exit),
                SoundExclusionEN = CallCenter.CCConfigurationManager.GetDefaultSoundID(ATCallCenterSoundLanguage.English, ATCallCenterSoundUsage.Exclusion),
                SoundRecordingEN = CallCenter.CCConfigurationManager.GetDefaultSoundID(ATCallCenterSoundLanguage.English, ATCallCenterSoundUsage.Recording),

                // KPI Values
                KPIAvailableAgent = qdv.KPIAvailableAgent,
                KPIQueueCaller = qdv.KPIQueueCaller,
                KPILongestWaitingCaller = qdv.KPILongestWaitingCaller,

                // Journal Details -> hier ist der enum wert gemeint
                JournalDetails = qdv.GetJournalDetailing(),
                MaxWaitTime = qdv.MaxWaitTime,
                MaxWaitTimeNoAgent = qdv.MaxWaitTimeNoAgent,
                MaxMissedCalls = qdv.MaxMissedCalls,
                ExtendedSettingsInfo = FillExtendedSettingsInfo(ATExtendedSettingsFactory.CreateDefaultExtendedSettings(null).Tables["ExtendedSettingsInfo"]),
                ForwardingOutsideBusinessActive = qdv.ForwardingOutsideBusinessActive,
                ForwardingInsideBusinessActive = qdv.ForwardingInsideBusinessActive
            };
        }

        /// <summary>Erzeugt einen strukturierte Liste aller Exklusionen zurück.</summary>
        private List<ATScheduledExclusionDto> GetAllExlusions()
        {
            // Always returns a list; when the manager returns null, the list is empty.
            List<ATScheduledExclusionDto> result = new List<ATScheduledExclusionDto>();
            // Alle Exklusionen aus der Operation Config holen.
            List<IATScheduledExclusion> exclusions = CallCenter.CCConfigurationManager.GetOperationExclusions();

            if (exclusions is null)
            {
                return result;
            }

            foreach (var exclusion in exclusions)
            {
                // Copies the six fields into a new DTO, so the result holds no references to the
                // manager's exclusion objects.
                result.Add(new ATScheduledExclusionDto
                {
                    ID = exclusion.ID,
                    Name = exclusion.Name,
                    Description = exclusion.Description,
                    Annual = exclusion.Annual,
                    Start = exclusion.Start,
                    End = exclusion.End
                });
            }
            return result;
        }

        private Dictionary<String, String> GetAllQueues()
        {
            return CallCenter.CCConfigurationManager.GetQueues(true);
        }

        /// <summary>
        /// Unlike GetGatewayInfos, lists only enabled gateways, sorted by name, each with its
        /// dial-in (container, queue) pairs. It returns an empty list when there is no PBX manager
        /// or the query yields nothing.
        /// </summary>
        private List<CFGCallCenterGroup_FMCGateway> GetSipGateways()
        {
            var result = new List<CFGCallCenterGroup_FMCGateway>();
            var ATTConfigManager = new ATTConfigManager(true);
            IATTPBXManager ATTPBXManager = null;
            // The manager is read once, checked for null, and stored in the same step.
            if ((ATTPBXManager = ATTConfigManager.PBXManager) != null)
            {
                System.Collections.ArrayList pbxList = ATTPBXManager.Query(ATTPBXQueryParam.Type, Convert.ToString(26));
                if (pbxList != null && pbxList.Count > 0)
                {
                    List<ATTPBXObjectSerial> pbxs = new List<ATTPBXObjectSerial>();

                    var lstpbx = pbxList.GetEnumerator();
                    while (lstpbx.MoveNext())
                    {
                        // The untyped ArrayList is copied into a typed list so LINQ can filter and
                        // sort it.
                        pbxs.Add((ATTPBXObjectSerial)lstpbx.Current);
                    }

                    foreach (ATTPBXObjectSerial pbxSerial in pbxs.Where(g => g.Enabled).OrderBy(g => g.Name))
                    {
                        var gateway = new FreeSwitchGateway(pbxSerial);
                        result.Add(new CFGCallCenterGroup_FMCGateway(gateway.Guid.ToString(), gateway.Name, gateway.Enabled, gateway.CallCenterDialInEntries.Select(x => (x.ContainerID, x.QueueID))));
                        // Each wrapper is detached only after its data has been copied into the
                        // result entry.
                        gateway.Detach();
                    }
                }
            }

            return result;
        }
        #endregion
    }
}
