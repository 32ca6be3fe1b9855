/*
 * Loads every language from the Languages resource and serves text in the language chosen by
 * country name, falling back to English. Init builds a country-to-language table and parses the
 * resource into Language objects. ChangeLang and GetString call Init when nothing is loaded yet,
 * and GetString looks up the current language with English as its fallback.
 */
using System;
using System.Collections.Generic;
using Registration.Properties;

namespace Registration.Model
{
    public class l10n
    {
        private static Dictionary<string, Language> _lanuages;
        private static Dictionary<string, string> _langTable;
        private static Language _currentLang;
        private static Language _defLang;
        public static void Init()
        {
            _langTable = new Dictionary<string, string>();
            _langTable.Add("Default", "English");
            _langTable.Add("United Kingdom", "English");
            _langTable.Add("United States", "English");
            _langTable.Add("Russia", "Russian");

            _lanuages = new Dictionary<string, Language>();

            // The resource uses this format: a line "Lang=Name" opens a language, and each
            // following non-empty line holds a key, a tab and a value. The escape sequences
            // backslash-r, backslash-n, backslash-t and backslash-quote become real characters.
            // Init throws on a text line before the first Lang= line, on a line without a tab, or
            // on a repeated key or language name.
            string[] str = Registration.Properties.Resources.Languages.Replace("\r\n", "\n").Split('\n');
            Dictionary<string, string> cons = null;
            string lang = "";
            for (int i = 0; i < str.Length; i++)
            {
                string s = str[i];
                s = s.Replace("\\r", "\r");
                s = s.Replace("\\n", "\n");
                s = s.Replace("\\\"", "\"");

                if (!string.IsNullOrEmpty(s))
                {
                    if (s.IndexOf("Lang=") == 0)
                    {
                        if (cons != null)
                        {
                            _lanuages.Add(lang, new Language(lang, cons));
                        }
                        lang = s.Remove(0, 5);
                        cons = new Dictionary<string, string>();
                    }
                    else
                    {
                        cons.Add(s.Split('\t')[0], s.Split('\t')[1].Replace("\\t", "\t"));
                    }
                }
            }

            // The last block has no Lang= line after it, so it is saved here.
            if (cons != null)
            {
                _lanuages.Add(lang, new Language(lang, cons));
            }

            // The resource must contain an English block, or this lookup throws.
            _currentLang = _lanuages[_langTable["Default"]];
            _defLang = _lanuages[_langTable["Default"]];
        }

        public static void ChangeLang(string country)
        {
            if(_lanuages == null)
            {
                Init();
            }

            // For example, "Russia" selects Russian if that block was loaded, while "France", or a
            // country mapped to an absent language, falls back to English.
            if(!_langTable.ContainsKey(country))
            {
                country = "Default";
            }
            if (!_lanuages.ContainsKey(_langTable[country]))
            {
                country = "Default";
            }
            _currentLang = _lanuages[_langTable[country]];
        }

        public static string GetString(string param)
        {
            if (_lanuages == null)
            {
                Init();
            }
            return _currentLang.GetLoclizeString(param, _defLang);
        }
    }
}
