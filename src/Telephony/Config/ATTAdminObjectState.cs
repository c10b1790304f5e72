using System.Collections.Generic;
using System.Linq;

namespace CALBEREL.Atlas.Telephony.Config
{
    /// <summary>
    /// State of a PBX or line as the PBX system reports it, with a description in detail levels.
    /// </summary>
    public class ATTAdminObjectState
    {
        /// <summary>
        /// Whether an admin action (restart, line test, reopen) is running on the object.
        /// </summary>
        public enum ATTAdminObjectStatesState
        {
            AdminIdle = 0,
            AdminRunning = 1
        }

        private readonly List<KeyValuePair<int, string>> m_details = new List<KeyValuePair<int, string>>();

        /// <summary>
        /// Creates the state of one object.
        /// </summary>
        public ATTAdminObjectState(ATGuid a_guid, string a_name)
        {
            Guid = a_guid;
            Name = a_name ?? string.Empty;
        }

        /// <summary>Guid of the PBX or line.</summary>
        public ATGuid Guid { get; private set; }

        /// <summary>Name of the PBX or line.</summary>
        public string Name { get; private set; }

        /// <summary>An <see cref="ATTAdminObjectStatesState"/> value as int.</summary>
        public int State { get; set; }

        /// <summary>State of the PBX (of the line's PBX for a line).</summary>
        public ATTPBXState PBXState { get; set; }

        /// <summary>State of the line (Unknown for a PBX).</summary>
        public ATTPBXLineState PBXLineState { get; set; }

        /// <summary>Text of the outcome of the last action, else the state in one line.</summary>
        public string StateDescription { get; set; }

        /// <summary>
        /// Adds a description line shown from the given detail level on.
        /// </summary>
        public void AddDetail(int a_level, string a_text)
        {
            m_details.Add(new KeyValuePair<int, string>(a_level, a_text));
        }

        /// <summary>
        /// The description lines up to the given detail level (1 short, 3 full), joined by the separator.
        /// </summary>
        public string GetStateDescription(int a_level, string a_separator)
        {
            return string.Join(a_separator ?? "\n", m_details.Where(d => d.Key <= a_level).Select(d => d.Value));
        }
    }
}
