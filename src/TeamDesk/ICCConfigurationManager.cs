using System;
using System.Collections.Generic;
using CALBEREL.Atlas.ScheduleCollection.Public;

namespace CALBEREL.Atlas.TeamDesk
{
    /// <summary>
    /// Store of the call-center configuration: groups with their queues, sounds, operation
    /// exclusions and global settings.
    /// </summary>
    public interface ICCConfigurationManager
    {
        /// <summary>Display texts of the week days.</summary>
        IEnumerable<KeyValuePair<ATScheduledDaysOfWeek, string>> DayOfWeekToString { get; }
        /// <summary>Display texts of the distribution strategies.</summary>
        IEnumerable<KeyValuePair<ATCallCenterQueueStrategy, string>> DistributionStrategyToString { get; }
        /// <summary>Display texts of the post-processing times.</summary>
        IEnumerable<KeyValuePair<ATCallCenterPostProcessingTime, string>> PostProcessingTimesToString { get; }
        /// <summary>Display texts of the journal details.</summary>
        IEnumerable<KeyValuePair<CCConfigurationQueueJournalDetails, string>> JournalDetailsToString { get; }

        /// <summary>The sounds of the given usage, without content.</summary>
        IEnumerable<CCConfigurationSound> GetSounds(ATCallCenterSoundUsage a_usage);
        /// <summary>ID of the default sound of the given language and usage, Guid.Empty when there is none.</summary>
        Guid GetDefaultSoundID(ATCallCenterSoundLanguage a_language, ATCallCenterSoundUsage a_usage);
        /// <summary>The sound with its content, or null when the ID is unknown.</summary>
        CCConfigurationSound GetSound(Guid a_id);
        /// <summary>Adds or replaces a sound; its content, when given, is stored as file.</summary>
        void AddOrUpdateSound(CCConfigurationSound a_sound);
        /// <summary>Removes a sound and its file.</summary>
        void RemoveSound(Guid a_id);

        /// <summary>A queue holding the default values of new queues.</summary>
        CCConfigurationQueue GetQueueDefaultValues();
        /// <summary>Queue ID to queue name of every queue.</summary>
        Dictionary<string, string> GetQueues(bool a_includeInactive);
        /// <summary>The group with the given ID.</summary>
        CCConfigurationContainer GetContainer(Guid a_id);
        /// <summary>All groups.</summary>
        List<CCConfigurationContainer> GetContainers2();
        /// <summary>Adds or replaces a group.</summary>
        void AddOrUpdateContainer(CCConfigurationContainer a_container);
        /// <summary>Removes a group.</summary>
        void RemoveContainer(Guid a_id);

        /// <summary>All operation exclusions.</summary>
        List<IATScheduledExclusion> GetOperationExclusions();
        /// <summary>Adds or replaces an operation exclusion.</summary>
        void AddOrUpdateOperationExclusion(IATScheduledExclusion a_exclusion);

        /// <summary>The global settings.</summary>
        List<CCConfigurationGlobalSetting> GetTeamDeskGlobalSettings();
        /// <summary>Adds or replaces global settings by ID.</summary>
        void AddOrUpdateGlobalSettings(List<CCConfigurationGlobalSetting> a_settings);
    }
}
