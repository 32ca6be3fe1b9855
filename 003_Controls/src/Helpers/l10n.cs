/*
 * Builds one key-to-text table from tab-separated files in the program's Lang folder. Init loads
 * English.txt first, then the selected language, whose entries replace matching keys, so
 * untranslated keys keep their English text. GetString looks keys up and returns the key itself
 * when absent. GetLanguageList offers the file names that the Language setting can hold.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace Helpers
{
    public class l10n
    {
        private static Dictionary<string, string> _constants = new Dictionary<string, string>();

        /// <summary>
        /// Replaces the table instead of merging, so running it again after a language change drops
        /// the old language's keys.
        /// </summary>
        public static void Init()
        {
            if (_constants != null) 
            { 
                _constants.Clear();
                _constants = null;
            }
            _constants = new Dictionary<string, string>();
            readLocalizationFromFile(SystemManager.GetProgrammPath() + @"\Lang\English.txt");
            readLocalizationFromFile(SystemManager.GetProgrammPath() + @"\Lang\" + SettingManager.Language + ".txt");
         }

        /// <summary>
        /// Each line is a key, a tab and a value; a line without a tab continues the previous value
        /// after a newline. Example: "Title\tHello" followed by "world" stores Title =
        /// "Hello\nworld". Continuations are only taken once an entry has been stored, so until the
        /// second key every line needs a tab.
        /// </summary>
        static void readLocalizationFromFile(string filePath)
        {
            if (File.Exists(filePath))
            {
                Dictionary<string, string> tmpDict = new Dictionary<string, string>();
                StreamReader sr = new StreamReader(filePath);
                string key = "";
                string value = "";
                while (!sr.EndOfStream)
                {
                    string[] str = sr.ReadLine().Split('\t');
                    if (str.Length < 2 && tmpDict.Count > 0)
                    {
                        value = value + "\n" + str[0];
                    }
                    else
                    {
                        // The empty check skips the starting state. An entry is stored when the
                        // next key line begins, and a key repeated within one file makes Add
                        // throw.
                        if (!string.IsNullOrEmpty(key + value)) tmpDict.Add(key, value);
                        key = str[0].Trim();
                        value = str[1].Trim();
                    }
                }
                sr.Close();
                if (!string.IsNullOrEmpty(key + value)) tmpDict.Add(key, value);

                foreach (string str in tmpDict.Keys)
                {
                    // Remove followed by Add lets a later file overwrite an earlier value.
                    _constants.Remove(str);
                    _constants.Add(str, tmpDict[str]);
                }
            }
            else
            {
                Loger.WriteToLog("Language not found:" + filePath);
            }
        }

        public static string GetString(string param)
        {
            // Null gives an empty string, and an unknown key is returned as is, so a missing
            // translation shows the key.
            if (param == null) return "";
            if (_constants.ContainsKey(param))
            {
                return _constants[param];
            }
            else return param;
        }

       public static List<string> GetLanguageList()
        {

            List<string> ret = new List<string>();
            DirectoryInfo dir = new DirectoryInfo(SystemManager.GetProgrammPath() + @"\Lang");
            foreach (FileInfo file in dir.GetFiles("*.txt"))
            {
                // Names are returned without the .txt extension, matching how Init builds the file
                // path from the Language setting.
                ret.Add(Path.GetFileNameWithoutExtension(file.FullName));
            }
            return ret;
        } 
    }
}
