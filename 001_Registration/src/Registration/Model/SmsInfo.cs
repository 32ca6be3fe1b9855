/*
 * The countries of the product's configuration and the one chosen for the purchase. Setting the
 * list picks the phone's own country (SystemManager.LocalCountry), or none when the list lacks it.
 */
using System;
using System.Collections.Generic;

namespace Registration.Model
{
    /// <summary>
    /// One country of the configuration; two entries with the same name are equal.
    /// </summary>
    class Country
    {
        public string FrendlyName = "";
        public string Price = "";
        public string[] Numbers = new string[0];
        public string SmsBody = "";
        public string Terms = "";

        public override bool Equals(object obj)
        {
            Country c = obj as Country;
            return c != null && c.FrendlyName == FrendlyName;
        }

        public override int GetHashCode()
        {
            return FrendlyName == null ? 0 : FrendlyName.GetHashCode();
        }
    }

    class SmsInfo
    {
        private static List<Country> _countries;

        public static List<Country> Countries
        {
            get { return _countries; }
            set
            {
                _countries = value;
                CurrentCountry = FindCountryByName(SystemManager.LocalCountry);
            }
        }

        public static Country CurrentCountry;

        public static Country FindCountryByName(string name)
        {
            if (_countries == null || name == null) return null;
            foreach (Country c in _countries)
            {
                if (string.Equals(c.FrendlyName, name, StringComparison.OrdinalIgnoreCase))
                    return c;
            }
            return null;
        }

        /// <summary>
        /// The start of a reply that carries a key: "Purchased &lt;productId&gt; key: &lt;key&gt;".
        /// </summary>
        public static string PurchasedSmsConditionalSmsText
        {
            get { return "Purchased"; }
        }
    }
}
