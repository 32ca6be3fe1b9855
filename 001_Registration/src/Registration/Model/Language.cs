/*
 * Wraps one language's table of text keys and translations; a lookup falls back to a default
 * language and then to the key itself.
 */
using System.Collections.Generic;

namespace Registration.Model
{
    class Language
    {
        private Dictionary<string, string> _constants = new Dictionary<string, string>();
        private string _name = "";

        public Language(string name, Dictionary<string, string> constants)
        {
            _name = name;
            _constants = constants;
        }

        public string Name
        {
            get
            {
                return _name;
            }
        }

        private string GetLoclizeString(string str)
        {
            if(_constants != null && _constants.ContainsKey(str))
            {
                return _constants[str];
            }
            return str;
        }

        /// <summary>
        /// There is only one fallback step: the default language's private lookup returns the key
        /// unchanged when it lacks it too, so a missing key shows as its own text.
        /// </summary>
        public string GetLoclizeString(string str, Language defaultLng)
        {
            if (_constants != null && _constants.ContainsKey(str))
            {
                return _constants[str];
            }
            return defaultLng.GetLoclizeString(str);
        }
    }
}
