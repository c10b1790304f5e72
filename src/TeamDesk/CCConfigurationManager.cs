using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using CALBEREL.Atlas.Config;
using CALBEREL.Atlas.ScheduleCollection.Public;
using CALBEREL.Atlas.ScheduleCollection.Public.DTOs;

namespace CALBEREL.Atlas.TeamDesk
{
    /// <summary>
    /// In-memory call-center configuration for the life of the process. Sound contents are files in
    /// the data folder named by the sound's GUID. The first sound stored for a language and usage
    /// is the default sound of that pair.
    /// </summary>
    public class CCConfigurationManager : ICCConfigurationManager
    {
        private readonly object m_lock = new object();
        private readonly List<CCConfigurationContainer> m_containers = new List<CCConfigurationContainer>();
        private readonly List<CCConfigurationSound> m_sounds = new List<CCConfigurationSound>();
        private readonly List<ATScheduledExclusionDto> m_operationExclusions = new List<ATScheduledExclusionDto>();
        private readonly List<CCConfigurationGlobalSetting> m_globalSettings = new List<CCConfigurationGlobalSetting>
        {
            new CCConfigurationGlobalSetting(Guid.Parse("00000000-0000-0000-0000-000000000001"), "agentcalltimeout", 15),
            new CCConfigurationGlobalSetting(Guid.Parse("00000000-0000-0000-0000-000000000002"), "AgentRejectDelayTime", 10),
            new CCConfigurationGlobalSetting(Guid.Parse("00000000-0000-0000-0000-000000000003"), "AgentBusyDelayTime", 10),
            new CCConfigurationGlobalSetting(Guid.Parse("00000000-0000-0000-0000-000000000004"), "AgentNoAnswerDelayTime", 3)
        };
        private readonly CCConfigurationQueue m_queueDefaultValues = new CCConfigurationQueue(Guid.Empty, String.Empty, String.Empty, Guid.Empty, String.Empty);

        /// <summary>Display texts of the week days.</summary>
        public IEnumerable<KeyValuePair<ATScheduledDaysOfWeek, string>> DayOfWeekToString { get; } = new Dictionary<ATScheduledDaysOfWeek, string>
        {
            { ATScheduledDaysOfWeek.Monday, "Monday" }, { ATScheduledDaysOfWeek.Tuesday, "Tuesday" }, { ATScheduledDaysOfWeek.Wednesday, "Wednesday" },
            { ATScheduledDaysOfWeek.Thursday, "Thursday" }, { ATScheduledDaysOfWeek.Friday, "Friday" }, { ATScheduledDaysOfWeek.Saturday, "Saturday" },
            { ATScheduledDaysOfWeek.Sunday, "Sunday" }
        };

        /// <summary>Display texts of the distribution strategies.</summary>
        public IEnumerable<KeyValuePair<ATCallCenterQueueStrategy, string>> DistributionStrategyToString { get; } = new Dictionary<ATCallCenterQueueStrategy, string>
        {
            { ATCallCenterQueueStrategy.RoundRobin, "Round robin" }, { ATCallCenterQueueStrategy.TopDown, "Top down" },
            { ATCallCenterQueueStrategy.LongestIdle, "Longest idle agent" }, { ATCallCenterQueueStrategy.Random, "Random" },
            { ATCallCenterQueueStrategy.RingAll, "Ring all" }
        };

        /// <summary>Display texts of the post-processing times.</summary>
        public IEnumerable<KeyValuePair<ATCallCenterPostProcessingTime, string>> PostProcessingTimesToString { get; } = new Dictionary<ATCallCenterPostProcessingTime, string>
        {
            { ATCallCenterPostProcessingTime.None, "None" }, { ATCallCenterPostProcessingTime.Seconds15, "15 seconds" },
            { ATCallCenterPostProcessingTime.Seconds30, "30 seconds" }, { ATCallCenterPostProcessingTime.Seconds60, "60 seconds" },
            { ATCallCenterPostProcessingTime.Seconds120, "120 seconds" }
        };

        /// <summary>Display texts of the journal details.</summary>
        public IEnumerable<KeyValuePair<CCConfigurationQueueJournalDetails, string>> JournalDetailsToString { get; } = new Dictionary<CCConfigurationQueueJournalDetails, string>
        {
            { CCConfigurationQueueJournalDetails.Default, "Default" }, { CCConfigurationQueueJournalDetails.None, "No journal" },
            { CCConfigurationQueueJournalDetails.Full, "Full journal" }
        };

        /// <summary>The sounds of the given usage, without content.</summary>
        public IEnumerable<CCConfigurationSound> GetSounds(ATCallCenterSoundUsage a_usage)
        {
            lock (m_lock)
            {
                return m_sounds.Where(s => s.SoundUsage == a_usage).Select(s => CopySound(s, null)).ToList();
            }
        }

        /// <summary>ID of the first sound stored for the language and usage, Guid.Empty when there is none.</summary>
        public Guid GetDefaultSoundID(ATCallCenterSoundLanguage a_language, ATCallCenterSoundUsage a_usage)
        {
            lock (m_lock)
            {
                return m_sounds.FirstOrDefault(s => s.SoundLanguage == a_language && s.SoundUsage == a_usage)?.ID ?? Guid.Empty;
            }
        }

        /// <summary>The sound with its content read from its file, or null when the ID is unknown.</summary>
        public CCConfigurationSound GetSound(Guid a_id)
        {
            lock (m_lock)
            {
                CCConfigurationSound l_sound = m_sounds.FirstOrDefault(s => s.ID == a_id);
                if (l_sound == null)
                {
                    return null;
                }
                string l_file = SoundFile(a_id);
                return CopySound(l_sound, File.Exists(l_file) ? File.ReadAllBytes(l_file) : Array.Empty<byte>());
            }
        }

        /// <summary>Adds or replaces a sound; non-null content replaces its file.</summary>
        public void AddOrUpdateSound(CCConfigurationSound a_sound)
        {
            lock (m_lock)
            {
                if (a_sound.Content != null)
                {
                    File.WriteAllBytes(SoundFile(a_sound.ID), a_sound.Content);
                }
                int l_index = m_sounds.FindIndex(s => s.ID == a_sound.ID);
                if (l_index < 0)
                {
                    m_sounds.Add(CopySound(a_sound, null));
                }
                else
                {
                    m_sounds[l_index] = CopySound(a_sound, null);
                }
            }
        }

        /// <summary>
        /// Removes a sound and its file. An unknown ID does nothing: the multi-delete calls this even
        /// when its lookup found no sound, and an exception would stop the rest of its batch.
        /// </summary>
        public void RemoveSound(Guid a_id)
        {
            lock (m_lock)
            {
                m_sounds.RemoveAll(s => s.ID == a_id);
                File.Delete(SoundFile(a_id));
            }
        }

        /// <summary>A queue holding the default values of new queues; callers must not change it.</summary>
        public CCConfigurationQueue GetQueueDefaultValues()
        {
            return m_queueDefaultValues;
        }

        /// <summary>Queue ID to queue name, of every group or only of active call centers.</summary>
        public Dictionary<string, string> GetQueues(bool a_includeInactive)
        {
            lock (m_lock)
            {
                return m_containers.Where(c => a_includeInactive || c.IsActiveCallCenter).SelectMany(c => c.Queues)
                    .ToDictionary(q => q.ID.ToString(), q => q.Name ?? String.Empty);
            }
        }

        /// <summary>The group with the given ID, its forwardings checked; an unknown ID throws.</summary>
        public CCConfigurationContainer GetContainer(Guid a_id)
        {
            lock (m_lock)
            {
                CCConfigurationContainer l_container = m_containers.FirstOrDefault(c => c.ID == a_id);
                if (l_container == null)
                {
                    throw new KeyNotFoundException("Unknown call-center group " + a_id + ".");
                }
                HashSet<Guid> l_queueIds = new HashSet<Guid>(m_containers.SelectMany(c => c.Queues).Select(q => q.ID));
                foreach (CCConfigurationForwarding l_forwarding in l_container.Queues.SelectMany(q => q.Forwardings))
                {
                    l_forwarding.ForwardingInvalid = l_forwarding.TargetType == ATCallCenterForwardingTargetType.Hotline
                        ? !l_queueIds.Contains(l_forwarding.TargetQueue) : String.IsNullOrWhiteSpace(l_forwarding.TargetNumber);
                }
                return l_container;
            }
        }

        /// <summary>All groups.</summary>
        public List<CCConfigurationContainer> GetContainers2()
        {
            lock (m_lock)
            {
                return m_containers.ToList();
            }
        }

        /// <summary>Adds or replaces a group as a whole and stamps its change time; a group needs a name.</summary>
        public void AddOrUpdateContainer(CCConfigurationContainer a_container)
        {
            if (String.IsNullOrWhiteSpace(a_container.Name))
            {
                throw new ArgumentException("A call-center group needs a name.");
            }
            lock (m_lock)
            {
                // Queue IDs key the queue lists of every group, so they must be set and unique.
                List<Guid> l_queueIds = m_containers.Where(c => c.ID != a_container.ID).SelectMany(c => c.Queues).Concat(a_container.Queues).Select(q => q.ID).ToList();
                if (l_queueIds.Contains(Guid.Empty) || l_queueIds.Distinct().Count() != l_queueIds.Count)
                {
                    throw new ArgumentException("Every queue needs its own queue ID.");
                }
                a_container.LastModifiedUTC = DateTime.UtcNow;
                int l_index = m_containers.FindIndex(c => c.ID == a_container.ID);
                if (l_index < 0)
                {
                    m_containers.Add(a_container);
                }
                else
                {
                    m_containers[l_index] = a_container;
                }
            }
        }

        /// <summary>Removes a group; an unknown ID throws.</summary>
        public void RemoveContainer(Guid a_id)
        {
            lock (m_lock)
            {
                if (m_containers.RemoveAll(c => c.ID == a_id) == 0)
                {
                    throw new KeyNotFoundException("Unknown call-center group " + a_id + ".");
                }
            }
        }

        /// <summary>All operation exclusions.</summary>
        public List<IATScheduledExclusion> GetOperationExclusions()
        {
            lock (m_lock)
            {
                return m_operationExclusions.Cast<IATScheduledExclusion>().ToList();
            }
        }

        /// <summary>Adds or replaces an operation exclusion by ID.</summary>
        public void AddOrUpdateOperationExclusion(IATScheduledExclusion a_exclusion)
        {
            ATScheduledExclusionDto l_copy = new ATScheduledExclusionDto
            {
                ID = a_exclusion.ID, Name = a_exclusion.Name, Description = a_exclusion.Description,
                Annual = a_exclusion.Annual, Start = a_exclusion.Start, End = a_exclusion.End
            };
            lock (m_lock)
            {
                int l_index = m_operationExclusions.FindIndex(e => e.ID == l_copy.ID);
                if (l_index < 0)
                {
                    m_operationExclusions.Add(l_copy);
                }
                else
                {
                    m_operationExclusions[l_index] = l_copy;
                }
            }
        }

        /// <summary>The global settings.</summary>
        public List<CCConfigurationGlobalSetting> GetTeamDeskGlobalSettings()
        {
            lock (m_lock)
            {
                return m_globalSettings.ToList();
            }
        }

        /// <summary>Adds or replaces global settings by ID.</summary>
        public void AddOrUpdateGlobalSettings(List<CCConfigurationGlobalSetting> a_settings)
        {
            lock (m_lock)
            {
                foreach (CCConfigurationGlobalSetting l_setting in a_settings)
                {
                    int l_index = m_globalSettings.FindIndex(s => s.ID == l_setting.ID);
                    if (l_index < 0)
                    {
                        m_globalSettings.Add(l_setting);
                    }
                    else
                    {
                        m_globalSettings[l_index] = l_setting;
                    }
                }
            }
        }

        private static string SoundFile(Guid a_id)
        {
            return Path.Combine(ATConfigFile.DataFolder, a_id.ToString());
        }

        private static CCConfigurationSound CopySound(CCConfigurationSound a_sound, byte[] a_content)
        {
            return new CCConfigurationSound(a_sound.ID)
            {
                SoundUsage = a_sound.SoundUsage, SoundLanguage = a_sound.SoundLanguage,
                Description = a_sound.Description, FileName = a_sound.FileName, Content = a_content
            };
        }
    }
}
