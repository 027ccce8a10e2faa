// Stand-in for I2 Localization (I2.Loc), written for this game's calls.
using System;
using System.Collections.Generic;

namespace I2.Loc
{
    /// <summary>A language a source holds: its name (as shown and stored) and its code.</summary>
    [Serializable]
    public class LanguageData
    {
        public string Name;
        public string Code;
    }

    /// <summary>A term and its text in each of its source's languages (same order as mLanguages).</summary>
    [Serializable]
    public class TermData
    {
        public string Term;
        public string[] Languages = new string[0];
    }

    /// <summary>A table of languages and terms; LocalizationManager looks terms up in its sources.</summary>
    [Serializable]
    public class LanguageSourceData
    {
        public string name = string.Empty;
        public List<LanguageData> mLanguages = new List<LanguageData>();
        public List<TermData> mTerms = new List<TermData>();

        /// <summary>Adds the term with one empty text per language, or returns it if it is there.</summary>
        public TermData AddTerm(string term)
        {
            TermData data = GetTermData(term);
            if (data != null)
            {
                return data;
            }
            data = new TermData();
            data.Term = term;
            data.Languages = new string[mLanguages.Count];
            mTerms.Add(data);
            return data;
        }

        public TermData GetTermData(string term)
        {
            if (string.IsNullOrEmpty(term))
            {
                return null;
            }
            for (int i = 0; i < mTerms.Count; i++)
            {
                if (mTerms[i] != null && mTerms[i].Term == term)
                {
                    return mTerms[i];
                }
            }
            return null;
        }

        /// <summary>Index of the language by name (case ignored), or -1.</summary>
        public int GetLanguageIndex(string language)
        {
            for (int i = 0; i < mLanguages.Count; i++)
            {
                if (string.Equals(mLanguages[i].Name, language, StringComparison.OrdinalIgnoreCase))
                {
                    return i;
                }
            }
            return -1;
        }

        /// <summary>Adds a language (once) and gives every term an empty text for it.</summary>
        public void AddLanguage(string languageName, string languageCode)
        {
            if (GetLanguageIndex(languageName) >= 0)
            {
                return;
            }
            LanguageData lang = new LanguageData();
            lang.Name = languageName;
            lang.Code = languageCode;
            mLanguages.Add(lang);
            foreach (TermData term in mTerms)
            {
                if (term.Languages == null || term.Languages.Length < mLanguages.Count)
                {
                    string[] texts = new string[mLanguages.Count];
                    if (term.Languages != null)
                    {
                        Array.Copy(term.Languages, texts, term.Languages.Length);
                    }
                    term.Languages = texts;
                }
            }
        }
    }
}
