// Stand-in for the Lean Localization plugin: phrases in Application.systemLanguage from
// Localization/<Language>.txt beside the program, lines "Name = Text", "\n" for a line break.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;

namespace Lean.Localization
{
    public class LeanLocalization
    {
        private static Dictionary<SystemLanguage, Dictionary<string, string>> sPhrases = new Dictionary<SystemLanguage, Dictionary<string, string>>();

        /// <summary>
        /// English where the language has no file; null for a name that is missing.
        /// </summary>
        public static string GetTranslationText(string iName)
        {
            SystemLanguage language = Application.systemLanguage;
            if (!sPhrases.ContainsKey(language))
            {
                string path = Path.Combine(AppContext.BaseDirectory, "Localization", language + ".txt");
                if (!File.Exists(path))
                {
                    path = Path.Combine(AppContext.BaseDirectory, "Localization", "English.txt");
                }
                sPhrases[language] = File.ReadAllLines(path).Where(l => l.Contains('='))
                    .ToDictionary(l => l.Substring(0, l.IndexOf('=')).Trim(), l => l.Substring(l.IndexOf('=') + 1).Trim().Replace("\\n", "\n"));
            }
            return sPhrases[language].TryGetValue(iName, out string text) ? text : null;
        }
    }
}
