using System;
using System.Collections.Generic;
using System.IO;
using System.Xml.Linq;

namespace CALBEREL.Atlas.Config
{
    /// <summary>
    /// Settings of the program, read from Atlas.settings.xml (flat
    /// &lt;Settings&gt;&lt;Setting name="..." value="..."/&gt;&lt;/Settings&gt;). Without a Load call the
    /// file beside the program is read on first use.
    /// </summary>
    public static class ATConfigFile
    {
        /// <summary>
        /// Name of the settings file shipped beside the program.
        /// </summary>
        public const string FileName = "Atlas.settings.xml";

        private static readonly object s_lock = new object();
        private static Dictionary<string, string> s_values;

        /// <summary>
        /// Reads the settings from a_path, replacing those read before; throws when the file is
        /// missing or not valid XML.
        /// </summary>
        public static void Load(string a_path)
        {
            Dictionary<string, string> l_values = new Dictionary<string, string>(StringComparer.Ordinal);
            foreach (XElement l_setting in XDocument.Load(a_path).Root.Elements("Setting"))
            {
                l_values[(string)l_setting.Attribute("name")] = (string)l_setting.Attribute("value") ?? string.Empty;
            }
            lock (s_lock)
            {
                s_values = l_values;
            }
        }

        /// <summary>
        /// The named setting, or a_default when it is missing.
        /// </summary>
        public static string GetValue(string a_name, string a_default)
        {
            lock (s_lock)
            {
                if (s_values == null)
                {
                    string l_path = Path.Combine(AppContext.BaseDirectory, FileName);
                    s_values = new Dictionary<string, string>(StringComparer.Ordinal);
                    if (File.Exists(l_path))
                    {
                        Load(l_path);
                    }
                }
                string l_value;
                return s_values.TryGetValue(a_name, out l_value) ? l_value : a_default;
            }
        }

        /// <summary>
        /// The named setting as bool ("true"/"false", any case), or a_default.
        /// </summary>
        public static bool GetBool(string a_name, bool a_default)
        {
            bool l_value;
            return bool.TryParse(GetValue(a_name, null), out l_value) ? l_value : a_default;
        }

        /// <summary>
        /// The named setting as int, or a_default.
        /// </summary>
        public static int GetInt(string a_name, int a_default)
        {
            int l_value;
            return int.TryParse(GetValue(a_name, null), out l_value) ? l_value : a_default;
        }

        /// <summary>
        /// Writable folder for data and logs (setting DataFolder, relative to the program's folder),
        /// created on demand.
        /// </summary>
        public static string DataFolder
        {
            get
            {
                string l_folder = Path.GetFullPath(Path.Combine(AppContext.BaseDirectory, GetValue("DataFolder", "data")));
                System.IO.Directory.CreateDirectory(l_folder);
                return l_folder;
            }
        }

        /// <summary>
        /// Whether mobile control configuration (mobile PBX contexts, lines, warnings) is shown.
        /// </summary>
        public static bool MobileControlConfigurationEnabled
        {
            get { return GetBool("MobileControlConfigurationEnabled", true); }
        }

        /// <summary>
        /// Whether the "delete all lines" action is offered.
        /// </summary>
        public static bool EnableDeleteAllLines
        {
            get { return GetBool("EnableDeleteAllLines", false); }
        }
    }
}
