using System.Collections.Generic;

using CALBEREL.Atlas.Directory;
using CALBEREL.Atlas.Telephony.Config.MXP;
using CALBEREL.Atlas.Telephony.Config.Queue;

namespace CALBEREL.Atlas.Telephony.Config
{
    /// <summary>
    /// Telephony configuration manager. Every connected instance works on the one process-wide
    /// store (ATTConfigStore.Instance); change events reach the instances that registered for them.
    /// </summary>
    public class ATTConfigManager : IATTConfigManager
    {
        private readonly ATTConfigStore m_store;
        private readonly HashSet<ATTConfigObject> m_registered = new HashSet<ATTConfigObject>();
        private readonly IATTPBXManager m_pbxManager;
        private readonly IATTPBXLineManager m_pbxLineManager;
        private readonly IATTDialParamManager m_dialParamManager;
        private readonly IATTVirtualLineManager m_virtualLineManager;
        private readonly IATTGeneralSettingsManager m_generalSettingsManager;

        /// <summary>
        /// Creates a manager; a_connect true attaches it to the process-wide store. An unconnected
        /// manager has no store and no sub-managers.
        /// </summary>
        public ATTConfigManager(bool a_connect)
        {
            if (a_connect)
            {
                m_store = ATTConfigStore.Instance;
                m_pbxManager = new ATTPBXManager(m_store);
                m_pbxLineManager = new ATTPBXLineManager(m_store);
                m_dialParamManager = new ATTDialParamManager(m_store);
                m_virtualLineManager = new ATTVirtualLineManager(m_store);
                m_generalSettingsManager = new ATTGeneralSettingsManager(m_store);
            }
        }

        /// <summary>
        /// Sent after a dial param, PBX or line was created, changed or deleted, for the object
        /// kinds registered with RegisterEvent.
        /// </summary>
        public event ATTOnConfigChangeEventHandler OnConfigChange;

        /// <summary>The store the manager works on; null when not connected.</summary>
        public ATTConfigStore ConfigManager
        {
            get { return m_store; }
        }

        /// <summary>PBX connections.</summary>
        public IATTPBXManager PBXManager
        {
            get { return m_pbxManager; }
        }

        /// <summary>PBX lines.</summary>
        public IATTPBXLineManager PBXLineManager
        {
            get { return m_pbxLineManager; }
        }

        /// <summary>Dial params.</summary>
        public IATTDialParamManager DialParamManager
        {
            get { return m_dialParamManager; }
        }

        /// <summary>Virtual lines of users.</summary>
        public IATTVirtualLineManager VirtualLineManager
        {
            get { return m_virtualLineManager; }
        }

        /// <summary>
        /// Mobile (MXP) settings manager: the process-wide one; null when not connected.
        /// </summary>
        public IATTMXPSettingsManager MXPSettingsManager
        {
            get { return m_store == null ? null : ATTMXPSettingsManager.Instance; }
        }

        /// <summary>General telephony settings.</summary>
        public IATTGeneralSettingsManager GeneralSettingsManager
        {
            get { return m_generalSettingsManager; }
        }

        /// <summary>The container the CTI logs are listed in.</summary>
        public ATDirectoryObject TelephonyLogContainer
        {
            get { return m_store == null ? null : m_store.TelephonyLogContainer; }
        }

        /// <summary>
        /// Registers (a_unregister false) or unregisters this manager for change events of one
        /// object kind.
        /// </summary>
        public void RegisterEvent(ATTConfigObject a_objectType, bool a_unregister)
        {
            if (m_store == null)
            {
                return;
            }
            lock (m_registered)
            {
                if (a_unregister)
                {
                    m_registered.Remove(a_objectType);
                }
                else
                {
                    m_registered.Add(a_objectType);
                }
            }
            m_store.AddListener(this);
        }

        /// <summary>
        /// Raises OnConfigChange when the object kind is registered.
        /// </summary>
        internal void RaiseConfigChange(ATTConfigObject a_objectType, ATGuid a_guid, ATTConfigChangeReason a_reason, ATTConfigObjectChange a_change, ATTConfigObjectSerial a_deletedObject)
        {
            lock (m_registered)
            {
                if (!m_registered.Contains(a_objectType))
                {
                    return;
                }
            }
            ATTOnConfigChangeEventHandler l_handler = OnConfigChange;
            if (l_handler != null)
            {
                l_handler(a_objectType, a_guid, a_reason, a_change, a_deletedObject);
            }
        }
    }
}
