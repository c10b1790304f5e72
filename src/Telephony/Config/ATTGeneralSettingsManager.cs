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
            get { return ReadTemplate(ref m_store.m_userLineFormatTemplate); }
            set { WriteTemplate(ref m_store.m_userLineFormatTemplate, value); }
        }

        /// <summary>
        /// Name template of a user's main line; must not be empty.
        /// </summary>
        public string UserMasterLineFormatTemplate
        {
            get { return ReadTemplate(ref m_store.m_userMasterLineFormatTemplate); }
            set { WriteTemplate(ref m_store.m_userMasterLineFormatTemplate, value); }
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

        /// <summary>
        /// Reads a template field of the store under its lock.
        /// </summary>
        private string ReadTemplate(ref string a_field)
        {
            lock (m_store.m_sync)
            {
                return a_field;
            }
        }

        /// <summary>
        /// Checks a template and writes it, trimmed, to a template field of the store under its lock.
        /// </summary>
        private void WriteTemplate(ref string a_field, string a_template)
        {
            string l_template = CheckTemplate(a_template);
            lock (m_store.m_sync)
            {
                a_field = l_template;
            }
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
