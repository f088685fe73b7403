// Stand-in for SmartLocalization (a Unity asset store package): not the real package.
// Reads the game's language file, Resources/Language.en.json (a flat JSON object of key -> text) beside the program.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace SmartLocalization
{
    public class LanguageManager
    {
        private static LanguageManager _instance;
        private readonly Dictionary<string, string> _texts;

        public static LanguageManager Instance
        {
            get
            {
                if (_instance == null)
                    _instance = new LanguageManager(Path.Combine(AppContext.BaseDirectory, "Resources", "Language.en.json"));
                return _instance;
            }
        }

        private LanguageManager(string path)
        {
            _texts = JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(path));
        }

        public string GetTextValue(string key)
        {
            string text;
            return _texts.TryGetValue(key, out text) ? text : key;
        }
    }
}
