using System;
using System.Collections;
using System.IO;

using CALBEREL.Atlas.Config;

namespace CALBEREL.Atlas.Telephony.Config
{
    /// <summary>
    /// General telephony settings, kept in the process-wide store.
    /// </summary>
    public class ATTGeneralSettingsManager : IATTGeneralSettingsManager
    {
        /// <summary>Default name template of a user's main line.</summary>
        internal const string DefaultMasterLineTemplate = "<LastName>, <FirstName>";
        /// <summary>Default name template of a user's further lines.</summary>
        internal const string DefaultLineTemplate = "<LastName>, <FirstName> (<Index>)";

        private static readonly string[] s_templates =
        {
            "<LastName>, <FirstName>",
            "<FirstName> <LastName>",
            "<LastName>, <FirstName> (<Index>)",
            "<FirstName> <LastName> (<Index>)",
            "<LastName>, <FirstName> (<LineNumber>)",
            "<LineNumber>",
            "<LineName>",
        };

        private readonly ATTConfigStore m_store;

        internal ATTGeneralSettingsManager(ATTConfigStore a_store)
        {
            m_store = a_store;
        }

        /// <summary>
        /// The folder set by the administrator, else the default folder. Setting an empty value
        /// or the default folder returns to the default; other values must be absolute paths.
        /// </summary>
        public string PBXLogFolder
        {
            get
            {
                lock (m_store.m_sync)
                {
                    return m_store.m_pbxLogFolder.Length > 0 ? m_store.m_pbxLogFolder : DefaultPBXLogFolder;
                }
            }
            set
            {
                string l_folder = (value ?? string.Empty).Trim();
                if (l_folder.Length > 0 && !Path.IsPathRooted(l_folder))
                {
                    throw new ATTConfigException("The PBX log folder must be an absolute path: " + l_folder);
                }
                if (string.Equals(l_folder.TrimEnd(Path.DirectorySeparatorChar), DefaultPBXLogFolder.TrimEnd(Path.DirectorySeparatorChar), StringComparison.Ordinal))
                {
                    l_folder = string.Empty;
                }
                lock (m_store.m_sync)
                {
                    m_store.m_pbxLogFolder = l_folder;
                }
            }
        }

        /// <summary>
        /// Days after which PBX logs are deleted; 0 keeps them, negative values are refused.
        /// </summary>
        public int PBXLogAutoDeleteAfterDays
        {
            get
            {
                lock (m_store.m_sync)
                {
                    return m_store.m_pbxLogAutoDeleteAfterDays;
                }
            }
            set
            {
                if (value < 0)
                {
                    throw new ATTConfigException("The number of days after which PBX logs are deleted must not be negative.");
                }
                lock (m_store.m_sync)
                {
                    m_store.m_pbxLogAutoDeleteAfterDays = value;
                }
            }
        }

        /// <summary>
        /// The folder "PBXLogs" in the data folder.
        /// </summary>
        public string DefaultPBXLogFolder
        {
            get { return Path.Combine(ATConfigFile.DataFolder, "PBXLogs"); }
        }

        /// <summary>
        /// Name template of a user's further lines; must not be empty.
        /// </summary>
        public string UserLineFormatTemplate
        {
            get
            {
                lock (m_store.m_sync)
                {
                    return m_store.m_userLineFormatTemplate;
                }
            }
            set
            {
                string l_template = CheckTemplate(value);
                lock (m_store.m_sync)
                {
                    m_store.m_userLineFormatTemplate = l_template;
                }
            }
        }

        /// <summary>
        /// Name template of a user's main line; must not be empty.
        /// </summary>
        public string UserMasterLineFormatTemplate
        {
            get
            {
                lock (m_store.m_sync)
                {
                    return m_store.m_userMasterLineFormatTemplate;
                }
            }
            set
            {
                string l_template = CheckTemplate(value);
                lock (m_store.m_sync)
                {
                    m_store.m_userMasterLineFormatTemplate = l_template;
                }
            }
        }

        /// <summary>
        /// The offered templates. Placeholders: &lt;FirstName&gt;, &lt;LastName&gt;,
        /// &lt;AccountName&gt;, &lt;Index&gt; (line position, from 1), &lt;LineNumber&gt; and
        /// &lt;LineName&gt; (of the PBX line).
        /// </summary>
        public ArrayList UserLineFormatTemplates
        {
            get { return new ArrayList(s_templates); }
        }

        private static string CheckTemplate(string a_template)
        {
            if (string.IsNullOrWhiteSpace(a_template))
            {
                throw new ATTConfigException("The line name template must not be empty.");
            }
            return a_template.Trim();
        }
    }
}
