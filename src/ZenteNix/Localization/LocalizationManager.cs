using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text.Json;

namespace ZenteNix.Localization
{
    /// <summary>
    /// Localized strings by key, read from Resources/Localization/&lt;language&gt;.json (a flat
    /// object of key to text) beside the game's assembly. The culture starts as the system's;
    /// a language without a file falls back to English texts.
    /// </summary>
    public class LocalizationManager
    {
        private const string FallbackLanguage = "en";
        private const string FallbackCulture = "en-US";

        private static LocalizationManager instance;

        private string currentCultureCode;
        private Dictionary<string, string> strings;

        private LocalizationManager()
        {
            string system = CultureInfo.CurrentUICulture.Name;
            CurrentCultureCode = string.IsNullOrEmpty(system) ? FallbackCulture : system;
        }

        public static LocalizationManager Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new LocalizationManager();
                }
                return instance;
            }
        }

        public event EventHandler CultureChanged;

        /// <summary>
        /// Culture name such as "en-US"; setting it loads that language's texts and raises
        /// CultureChanged.
        /// </summary>
        public string CurrentCultureCode
        {
            get { return currentCultureCode; }
            set
            {
                currentCultureCode = value;
                string language = value.Split('-')[0];
                strings = Load(language) ?? Load(FallbackLanguage) ?? new Dictionary<string, string>();
                if (CultureChanged != null)
                {
                    CultureChanged(this, EventArgs.Empty);
                }
            }
        }

        /// <summary>
        /// A missing key gives defaultValue, or the key itself when there is no default, so the
        /// gap shows on screen.
        /// </summary>
        public string GetString(string key, string defaultValue = null)
        {
            string text;
            if (key != null && strings.TryGetValue(key, out text))
            {
                return text;
            }
            return defaultValue ?? key;
        }

        private static Dictionary<string, string> Load(string language)
        {
            string folder = Path.GetDirectoryName(typeof(LocalizationManager).Assembly.Location);
            string path = Path.Combine(folder, "Resources", "Localization", language + ".json");
            if (!File.Exists(path))
            {
                return null;
            }
            return JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(path));
        }
    }
}
