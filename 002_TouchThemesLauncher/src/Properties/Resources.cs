/*
 * Lazily creates and caches a ResourceManager for the resources embedded under this type's full
 * name, and holds a culture setting that is only stored here.
 */
namespace Touch_Themes_Launcher.Properties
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
                // ReferenceEquals avoids any overloaded equality; the manager is built on first
                // access and reused afterwards.
                if (object.ReferenceEquals(_resMgr, null))
                {
                    System.Resources.ResourceManager temp = new System.Resources.ResourceManager("Touch_Themes_Launcher.Properties.Resources", typeof(global::Touch_Themes_Launcher.Properties.Resources).Assembly);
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
    }
}
