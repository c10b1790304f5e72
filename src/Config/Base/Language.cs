using System;
using System.Collections.Generic;
using System.Linq;

namespace CALBEREL.Atlas.Config.Base
{
    /// <summary>
    /// Languages the program offers.
    /// </summary>
    public static class Language
    {
        /// <summary>
        /// Code and name of each language of setting AvailableLanguages ("de=Deutsch;en=English"),
        /// sorted by name.
        /// </summary>
        public static IEnumerable<KeyValuePair<string, string>> GetAvailableLanguagesSorted()
        {
            return ATConfigFile.GetValue("AvailableLanguages", "en=English")
                .Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries)
                .Select(e => e.Split(new[] { '=' }, 2))
                .Select(p => new KeyValuePair<string, string>(p[0].Trim(), p.Length > 1 ? p[1].Trim() : p[0].Trim()))
                .OrderBy(p => p.Value, StringComparer.CurrentCultureIgnoreCase)
                .ToList();
        }
    }
}
