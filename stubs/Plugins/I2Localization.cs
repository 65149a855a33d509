/*
 * Stand-in for I2 Localization (I2.Loc): the current language, term translations and the
 * language-change event. Terms come from the plain table Data/Resources/I2Languages.csv beside the player
 * (a header "Key;English;French", then one term per line), the form I2 imports and exports.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

namespace I2.Loc
{
    public class LanguageSourceData { }

    public static class LocalizationManager
    {
        static string _currentLanguage = "English";
        static Dictionary<string, Dictionary<string, string>> _terms;

        public delegate void OnLocalizeCallback();
        public static event OnLocalizeCallback OnLocalizeEvent;

        public static string CurrentLanguage
        {
            get { return _currentLanguage; }
            set
            {
                if (_currentLanguage == value) return;
                _currentLanguage = value;
                OnLocalizeEvent?.Invoke();
            }
        }

        /// <summary>The term's text in the current language, null when the term has none.</summary>
        public static string GetTranslation(string Term)
        {
            Dictionary<string, string> byLanguage;
            string text;
            if (Term != null && Terms.TryGetValue(Term, out byLanguage) && byLanguage.TryGetValue(_currentLanguage, out text) && text.Length > 0)
                return text;
            return null;
        }

        public static string GetTermTranslation(string Term) => GetTranslation(Term);

        static Dictionary<string, Dictionary<string, string>> Terms
        {
            get
            {
                if (_terms != null) return _terms;
                _terms = new Dictionary<string, Dictionary<string, string>>();
                string path = Application.dataPath + "/Resources/I2Languages.csv";
                if (!File.Exists(path)) return _terms;
                string[] lines = File.ReadAllLines(path);
                string[] languages = lines.Length > 0 ? lines[0].Split(';') : new string[0];
                for (int i = 1; i < lines.Length; i++)
                {
                    string[] cells = lines[i].Split(';');
                    var byLanguage = new Dictionary<string, string>();
                    for (int c = 1; c < cells.Length && c < languages.Length; c++)
                        byLanguage[languages[c]] = cells[c];
                    _terms[cells[0]] = byLanguage;
                }
                return _terms;
            }
        }
    }
}

namespace I2.Loc.SimpleJSON
{
}
