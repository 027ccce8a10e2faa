// Stand-in for I2 Localization (I2.Loc), written for this game's calls.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace I2.Loc
{
    public delegate void OnLocalizeCallback();

    /// <summary>
    /// Holds the current language and the language sources, and translates terms from them. The
    /// global source ("I2Languages") exists from the first use with the single language English,
    /// the language of the game's own fallback texts; its terms are content and start empty.
    /// Hosts and tests add languages and terms to it, or register more sources with AddSource.
    /// </summary>
    public static class LocalizationManager
    {
        private static readonly List<LanguageSourceData> sources = new List<LanguageSourceData>();
        private static bool initialized;
        private static string currentLanguage;
        private static string currentLanguageCode;

        /// <summary>Raised after the current language changed (before the Localize components update).</summary>
        public static event OnLocalizeCallback OnLocalizeEvent;

        public static List<LanguageSourceData> Sources
        {
            get
            {
                InitializeIfNeeded();
                return sources;
            }
        }

        private static void InitializeIfNeeded()
        {
            if (initialized)
            {
                return;
            }
            initialized = true;
            if (sources.Count == 0)
            {
                LanguageSourceData global = new LanguageSourceData();
                global.name = "I2Languages";
                global.AddLanguage("English", "en");
                sources.Add(global);
            }
        }

        /// <summary>The current language's name; setting an unsupported name changes nothing.</summary>
        public static string CurrentLanguage
        {
            get
            {
                SelectStartLanguageIfNeeded();
                return currentLanguage;
            }
            set
            {
                string supported = GetSupportedLanguage(value);
                if (string.IsNullOrEmpty(supported) || supported == CurrentLanguage)
                {
                    return;
                }
                SetLanguage(supported);
            }
        }

        private static void SelectStartLanguageIfNeeded()
        {
            if (!string.IsNullOrEmpty(currentLanguage))
            {
                return;
            }
            List<string> all = GetAllLanguages();
            if (all.Count > 0)
            {
                currentLanguage = all[0];
                currentLanguageCode = GetLanguageCode(currentLanguage);
            }
        }

        private static void SetLanguage(string language)
        {
            currentLanguage = language;
            currentLanguageCode = GetLanguageCode(language);
            LocalizeAll();
        }

        /// <summary>Every language of every source, once each, in source order.</summary>
        public static List<string> GetAllLanguages()
        {
            List<string> result = new List<string>();
            foreach (LanguageSourceData source in Sources)
            {
                foreach (LanguageData lang in source.mLanguages)
                {
                    if (!string.IsNullOrEmpty(lang.Name) && !result.Contains(lang.Name))
                    {
                        result.Add(lang.Name);
                    }
                }
            }
            return result;
        }

        private static string GetLanguageCode(string language)
        {
            foreach (LanguageSourceData source in Sources)
            {
                int index = source.GetLanguageIndex(language);
                if (index >= 0)
                {
                    return source.mLanguages[index].Code;
                }
            }
            return string.Empty;
        }

        /// <summary>
        /// The supported language that best matches the given name or code: the same name (case
        /// ignored), then the same code, then the same base language ("English (Canada)" and
        /// "English"). Empty when nothing matches.
        /// </summary>
        public static string GetSupportedLanguage(string language)
        {
            if (string.IsNullOrEmpty(language))
            {
                return string.Empty;
            }
            List<string> all = GetAllLanguages();
            foreach (string name in all)
            {
                if (string.Equals(name, language, StringComparison.OrdinalIgnoreCase))
                {
                    return name;
                }
            }
            foreach (string name in all)
            {
                if (string.Equals(GetLanguageCode(name), language, StringComparison.OrdinalIgnoreCase))
                {
                    return name;
                }
            }
            string wanted = BaseLanguage(language);
            foreach (string name in all)
            {
                if (string.Equals(BaseLanguage(name), wanted, StringComparison.OrdinalIgnoreCase))
                {
                    return name;
                }
            }
            return string.Empty;
        }

        private static string BaseLanguage(string name)
        {
            int paren = name.IndexOf('(');
            return (paren >= 0 ? name.Substring(0, paren) : name).Trim();
        }

        /// <summary>Moves to the next supported language, wrapping around.</summary>
        public static void NextLanguage()
        {
            StepLanguage(1);
        }

        /// <summary>Moves to the previous supported language, wrapping around.</summary>
        public static void PreviousLanguage()
        {
            StepLanguage(-1);
        }

        private static void StepLanguage(int step)
        {
            List<string> all = GetAllLanguages();
            if (all.Count == 0)
            {
                return;
            }
            int index = all.IndexOf(CurrentLanguage);
            int next = ((index < 0 ? 0 : index + step) % all.Count + all.Count) % all.Count;
            CurrentLanguage = all[next];
        }

        /// <summary>The term's data from the first source that holds it, or null.</summary>
        public static TermData GetTermData(string term)
        {
            foreach (LanguageSourceData source in Sources)
            {
                TermData data = source.GetTermData(term);
                if (data != null)
                {
                    return data;
                }
            }
            return null;
        }

        /// <summary>The term's text in its source's first (default) language, or null.</summary>
        public static string GetDefaultStringFromTerm(string term)
        {
            TermData data = GetTermData(term);
            if (data == null || data.Languages == null || data.Languages.Length == 0)
            {
                return null;
            }
            return data.Languages[0];
        }

        /// <summary>
        /// Translates prefix + term into the current language (or overrideLanguage). A term that
        /// no source holds, or that has no text for the language, gives defaultValue. The
        /// right-to-left and parameter options are accepted; no right-to-left language or
        /// parameter is handled.
        /// </summary>
        public static string GetTranslation(string prefix, string term, string defaultValue = null, bool FixForRTL = true, int maxLineLengthForRTL = 0, bool ignoreRTLnumbers = true, GameObject localParametersRoot = null, string overrideLanguage = null, bool applyParameters = false)
        {
            string translation;
            if (TryGetTranslation((prefix ?? string.Empty) + (term ?? string.Empty), out translation, overrideLanguage))
            {
                return translation;
            }
            return defaultValue;
        }

        internal static bool TryGetTranslation(string fullTerm, out string translation, string overrideLanguage)
        {
            translation = null;
            if (string.IsNullOrEmpty(fullTerm))
            {
                return false;
            }
            string language = string.IsNullOrEmpty(overrideLanguage) ? CurrentLanguage : overrideLanguage;
            foreach (LanguageSourceData source in Sources)
            {
                TermData data = source.GetTermData(fullTerm);
                if (data == null)
                {
                    continue;
                }
                int index = source.GetLanguageIndex(language);
                if (index >= 0 && data.Languages != null && index < data.Languages.Length && !string.IsNullOrEmpty(data.Languages[index]))
                {
                    translation = data.Languages[index];
                    return true;
                }
            }
            return false;
        }

        /// <summary>Raises OnLocalizeEvent and updates every enabled Localize component.</summary>
        public static void LocalizeAll()
        {
            OnLocalizeCallback handler = OnLocalizeEvent;
            if (handler != null)
            {
                handler();
            }
            Localize.LocalizeActive();
        }
    }
}
