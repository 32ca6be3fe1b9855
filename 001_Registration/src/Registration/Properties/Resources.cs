/*
 * Gives the helper's strings from the Registration.Properties.Resources resources of this
 * assembly. The manager is created on first use and kept. Culture, once set, chooses the language
 * of each string that is read; while it is null, the manager falls back to the current UI culture.
 */
namespace Registration.Properties
{
    internal class Resources
    {
        private static System.Resources.ResourceManager _resMgr;
        private static System.Globalization.CultureInfo _resCulture;

        internal Resources()
        {
        }

        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Advanced)]
        public static System.Resources.ResourceManager ResourceManager
        {
            get
            {
                // The manager is built once, on the first read, and reused after that.
                if (object.ReferenceEquals(_resMgr, null))
                {
                    // The base name must match the name of the embedded resources, or reading a
                    // string fails.
                    System.Resources.ResourceManager temp = new System.Resources.ResourceManager("Registration.Properties.Resources", typeof(global::Registration.Properties.Resources).Assembly);
                    _resMgr = temp;
                }
                return _resMgr;
            }
        }

        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Advanced)]
        public static System.Globalization.CultureInfo Culture
        {
            get
            {
                return _resCulture;
            }
            set
            {
                _resCulture = value;
            }
        }

        /// <summary>
        /// Every language of the helper: "Lang=Name" opens a block of key TAB text lines.
        /// </summary>
        internal static string Languages
        {
            get
            {
                // _resCulture stays null unless Culture was set, and in that case the manager uses
                // the current UI culture.
                return ResourceManager.GetString("Languages", _resCulture);
            }
        }
    }
}
