using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using CALBEREL.Atlas.ScheduleCollection.Public.DTOs;

namespace CALBEREL.Atlas.Visualization.Config.Telephony
{
    /// <summary>
    /// Parameter of a call-center group: its settings, the queue tables, the members and the
    /// choices the editor offers.
    /// </summary>
    public class CFGCallCenterGroup : ATVisualParamObject
    {
        /// <summary>
        /// Creates a group parameter with the editor's choices; DataProtectionLevel starts at the
        /// given default.
        /// </summary>
        public CFGCallCenterGroup(Dictionary<string, string> a_strategies, Dictionary<string, string> a_postProcessingTimes,
            Dictionary<string, string> a_journalDetailsOptions, Dictionary<string, string> a_daysOfWeek,
            int a_dataProtectionLevelDefault, List<DictionaryEntry> a_dataProtectionLevels,
            List<CFGCallCenterSoundDto> a_exitSounds, List<CFGCallCenterSoundDto> a_fallbackSounds, List<CFGCallCenterSoundDto> a_greetingSounds,
            List<CFGCallCenterSoundDto> a_jingleSounds, List<CFGCallCenterSoundDto> a_waitingSounds, List<CFGCallCenterSoundDto> a_forwardingSounds,
            List<CFGCallCenterSoundDto> a_inBusinessSounds, List<CFGCallCenterSoundDto> a_exclusionSounds, List<CFGCallCenterSoundDto> a_recordingSounds,
            CFGCallCenterQueueDefaultValuesDto a_queueDefaultValues, List<ATScheduledExclusionDto> a_allExclusions,
            Dictionary<string, string> a_allQueues, List<CFGCallCenterGroup_FMCGateway> a_gateways, bool a_hasTeamDesk, bool a_hasStats)
        {
            Strategies = a_strategies;
            PostProcessingTimes = a_postProcessingTimes;
            JournalDetailsOptions = a_journalDetailsOptions;
            DaysOfWeek = a_daysOfWeek;
            DataProtectionLevel = a_dataProtectionLevelDefault;
            DataProtectionLevels = a_dataProtectionLevels;
            ExitSounds = a_exitSounds;
            FallbackSounds = a_fallbackSounds;
            GreetingSounds = a_greetingSounds;
            JingleSounds = a_jingleSounds;
            WaitingSounds = a_waitingSounds;
            ForwardingSounds = a_forwardingSounds;
            InBusinessSounds = a_inBusinessSounds;
            ExclusionSounds = a_exclusionSounds;
            RecordingSounds = a_recordingSounds;
            QueueDefaultValues = a_queueDefaultValues;
            AllExclusions = a_allExclusions;
            AllQueues = a_allQueues;
            Gateways = a_gateways;
            HasTeamDesk = a_hasTeamDesk;
            HasStats = a_hasStats;
        }

        /// <summary>ID of the group.</summary>
        public Guid ContainerId { get; set; }
        /// <summary>Name of the group.</summary>
        public string Name { get; set; }
        /// <summary>Description of the group.</summary>
        public string Description { get; set; }
        /// <summary>Data protection level (EnumStatsDataProtectionLevel value).</summary>
        public int DataProtectionLevel { get; set; }
        /// <summary>True when existing statistics data is discarded.</summary>
        public bool DiscardExistingData { get; set; }
        /// <summary>True when the group works as call center.</summary>
        public bool IsActive { get; set; }
        /// <summary>True when analytics is on for the group.</summary>
        public bool IsActiveAnalytics { get; set; }
        /// <summary>True when direct calls are handled.</summary>
        public bool IsDirectCallsEnabled { get; set; }
        /// <summary>Time of the last change (UTC).</summary>
        public DateTime LastModified { get; set; }
        /// <summary>Tables Queues, QueueAgents, QueueSounds, QueueTimes, QueueExclusions and the two forwarding tables.</summary>
        public DataSet Queues { get; set; }
        /// <summary>Extended settings per queue ID.</summary>
        public Dictionary<string, DataSet> QueuesExtendedSettings { get; set; } = new Dictionary<string, DataSet>();
        /// <summary>Members of the group; Key is the user GUID.</summary>
        public List<ATVisualListItem> Users { get; set; } = new List<ATVisualListItem>();

        /// <summary>Offered distribution strategies.</summary>
        public Dictionary<string, string> Strategies { get; }
        /// <summary>Offered post-processing times.</summary>
        public Dictionary<string, string> PostProcessingTimes { get; }
        /// <summary>Offered journal details.</summary>
        public Dictionary<string, string> JournalDetailsOptions { get; }
        /// <summary>Week days.</summary>
        public Dictionary<string, string> DaysOfWeek { get; }
        /// <summary>Data protection levels with their texts.</summary>
        public List<DictionaryEntry> DataProtectionLevels { get; }
        /// <summary>Exit sounds.</summary>
        public List<CFGCallCenterSoundDto> ExitSounds { get; }
        /// <summary>Fallback sounds.</summary>
        public List<CFGCallCenterSoundDto> FallbackSounds { get; }
        /// <summary>Greeting sounds.</summary>
        public List<CFGCallCenterSoundDto> GreetingSounds { get; }
        /// <summary>Jingle sounds.</summary>
        public List<CFGCallCenterSoundDto> JingleSounds { get; }
        /// <summary>Waiting sounds.</summary>
        public List<CFGCallCenterSoundDto> WaitingSounds { get; }
        /// <summary>Forwarding sounds.</summary>
        public List<CFGCallCenterSoundDto> ForwardingSounds { get; }
        /// <summary>In-business sounds.</summary>
        public List<CFGCallCenterSoundDto> InBusinessSounds { get; }
        /// <summary>Exclusion sounds.</summary>
        public List<CFGCallCenterSoundDto> ExclusionSounds { get; }
        /// <summary>Recording sounds.</summary>
        public List<CFGCallCenterSoundDto> RecordingSounds { get; }
        /// <summary>Default values of a new queue.</summary>
        public CFGCallCenterQueueDefaultValuesDto QueueDefaultValues { get; }
        /// <summary>All operation exclusions.</summary>
        public List<ATScheduledExclusionDto> AllExclusions { get; }
        /// <summary>All queues, ID to name.</summary>
        public Dictionary<string, string> AllQueues { get; }
        /// <summary>Enabled FMC gateways.</summary>
        public List<CFGCallCenterGroup_FMCGateway> Gateways { get; }
        /// <summary>True with a TeamDesk licence.</summary>
        public bool HasTeamDesk { get; }
        /// <summary>True with a Stats licence.</summary>
        public bool HasStats { get; }

        /// <summary>
        /// Reads a date written in the invariant culture (MM/dd/yyyy HH:mm:ss) or in the server's
        /// culture; blank or unreadable text gives null.
        /// </summary>
        public static DateTime? ToDateTime(string a_text)
        {
            if (String.IsNullOrWhiteSpace(a_text))
            {
                return null;
            }
            if (DateTime.TryParse(a_text, CultureInfo.InvariantCulture, DateTimeStyles.AssumeLocal, out DateTime l_date)
                || DateTime.TryParse(a_text, CultureInfo.CurrentCulture, DateTimeStyles.AssumeLocal, out l_date))
            {
                return l_date;
            }
            return null;
        }

        /// <summary>
        /// Joins the day of a date text with a time text "H:mm" or "H:mm:ss"; a blank time gives
        /// midnight, an unreadable date or time gives null.
        /// </summary>
        public static DateTime? GetDateTimeFromStrings(string a_date, string a_time)
        {
            DateTime? l_date = ToDateTime(a_date);
            if (!l_date.HasValue || String.IsNullOrWhiteSpace(a_time))
            {
                return l_date?.Date;
            }
            if (TimeSpan.TryParseExact(a_time.Trim(), new[] { @"h\:m", @"h\:m\:s" }, CultureInfo.InvariantCulture, out TimeSpan l_time))
            {
                return l_date.Value.Date + l_time;
            }
            return null;
        }
    }
}
