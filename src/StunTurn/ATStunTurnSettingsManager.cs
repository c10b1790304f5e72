using System;
using System.Collections.Generic;
using System.Linq;

namespace CALBEREL.Atlas.StunTurn
{
    /// <summary>
    /// The STUN/TURN server entries, in memory, with the result of the last reachability check.
    /// </summary>
    public class ATStunTurnSettingsManager
    {
        private readonly object m_lock = new object();
        private readonly List<ATStunTurnSettingSerial> m_settings = new List<ATStunTurnSettingSerial>();
        private readonly Dictionary<ATGuid, bool> m_lastCheck = new Dictionary<ATGuid, bool>();

        /// <summary>
        /// The process-wide instance.
        /// </summary>
        public static ATStunTurnSettingsManager Instance { get; } = new ATStunTurnSettingsManager();

        /// <summary>
        /// Removes all entries.
        /// </summary>
        public void Clear()
        {
            lock (m_lock)
            {
                m_settings.Clear();
                m_lastCheck.Clear();
            }
        }

        /// <summary>
        /// Adds an entry (a new GUID when it has none) and gives its GUID.
        /// </summary>
        public ATGuid Create(ATStunTurnSettingSerial a_setting)
        {
            ATStunTurnSettingSerial l_copy = a_setting.Clone();
            if (l_copy.Guid.IsEmptyGuid)
            {
                l_copy.Guid = ATGuid.NewGuid();
            }
            lock (m_lock)
            {
                if (m_settings.Any(s => s.Guid == l_copy.Guid))
                {
                    throw new Exception($"The STUN/TURN server {l_copy.Guid.ToString()} exists already.");
                }
                m_settings.Add(l_copy);
            }
            return l_copy.Guid;
        }

        /// <summary>
        /// Replaces an entry; throws for an unknown one.
        /// </summary>
        public void Modify(ATStunTurnSettingSerial a_setting)
        {
            lock (m_lock)
            {
                int l_index = m_settings.FindIndex(s => s.Guid == a_setting.Guid);
                if (l_index < 0)
                {
                    throw new Exception($"The STUN/TURN server {a_setting.Guid.ToString()} does not exist.");
                }
                m_settings[l_index] = a_setting.Clone();
                m_lastCheck.Remove(a_setting.Guid);
            }
        }

        /// <summary>
        /// Removes an entry; false when there is none.
        /// </summary>
        public bool Delete(ATGuid a_guid)
        {
            lock (m_lock)
            {
                m_lastCheck.Remove(a_guid);
                return m_settings.RemoveAll(s => s.Guid == a_guid) > 0;
            }
        }

        /// <summary>
        /// Copies of the entries of a kind (Turn includes the provider relays; null: all) with their
        /// state; with a_checkState the enabled STUN/TURN servers are checked for reachability now.
        /// </summary>
        public List<(ATStunTurnSettingSerial, ATStunTurnState)> GetSettings(ATStunTurnType? a_type, bool a_checkState)
        {
            List<ATStunTurnSettingSerial> l_settings;
            lock (m_lock)
            {
                l_settings = m_settings.Where(s => a_type == null || s.Type == a_type.Value || (a_type.Value == ATStunTurnType.Turn && s.Type != ATStunTurnType.Stun))
                    .Select(s => s.Clone()).ToList();
            }
            var l_result = new List<(ATStunTurnSettingSerial, ATStunTurnState)>();
            foreach (ATStunTurnSettingSerial l_setting in l_settings)
            {
                bool l_relay = l_setting.Type != ATStunTurnType.Stun && l_setting.Type != ATStunTurnType.Turn;
                ATStunTurnState l_state;
                if (a_checkState)
                {
                    if (l_relay)
                    {
                        l_state = ATStunTurnState.Default;
                    }
                    else if (!l_setting.Enabled)
                    {
                        l_state = ATStunTurnState.NotCheckedYet;
                    }
                    else
                    {
                        bool l_reached = StunTurnReachability.IsReachable(l_setting.ToStunTurnUri());
                        lock (m_lock)
                        {
                            m_lastCheck[l_setting.Guid] = l_reached;
                        }
                        l_state = l_reached ? ATStunTurnState.Reachable : ATStunTurnState.Unreachable;
                    }
                }
                else
                {
                    bool l_checked, l_reached;
                    lock (m_lock)
                    {
                        l_checked = m_lastCheck.TryGetValue(l_setting.Guid, out l_reached);
                    }
                    l_state = !l_setting.Enabled ? ATStunTurnState.Unknown : !l_checked ? ATStunTurnState.Ready : l_reached ? ATStunTurnState.Running : ATStunTurnState.Failed;
                }
                l_result.Add((l_setting, l_state));
            }
            return l_result;
        }
    }
}
