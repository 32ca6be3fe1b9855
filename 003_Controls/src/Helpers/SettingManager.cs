/*
 * Holds application settings as static properties, most of them persisted in one current-user
 * registry key that is opened or created when the class is first used. Each persisted getter
 * returns a fixed default when its value is absent, and each setter writes its value and flushes
 * the key at once. Booleans are stored as text and read back with Boolean.Parse, while integers
 * are stored as DWORD values and read with a direct cast. The selected content, group and page
 * live only in memory.
 */
using System;


using Microsoft.Win32;

namespace Helpers
{
	public class SettingManager
	{
        /// <summary>
        /// A static initialiser creates the key on first access of any member, and it is never
        /// closed here.
        /// </summary>
        static RegistryKey _rKey = Registry.CurrentUser.CreateSubKey(@"Software\JalnoVex\Catalog");
        //выбранный моделе
        private static Catalog.Model.Content _selectedContent;
        /// <summary>
        /// Not persisted, so it is null again after the process restarts.
        /// </summary>
        public static Catalog.Model.Content SelectedContent
        {
            get { return SettingManager._selectedContent; }
            set { SettingManager._selectedContent = value; }
        }
        //название каталога
        private static string _selectedGroop = "";
        public static string SelectedGroop
        {
            get { return SettingManager._selectedGroop; }
            set { SettingManager._selectedGroop = value; }
        }
        //номер страницы в каталоге
        private static int _page = 1;
        /// <summary>
        /// In-memory only, starting at 1.
        /// </summary>
        public static int Page
        {
            get { return SettingManager._page; }
            set { SettingManager._page = value; }
        }
        static int _maxKey = 0;
                public static bool ResolutionFilter
                {
                    get
                    {
                        object result = null;
                        result = _rKey.GetValue("res_filter");
                        if (result == null)
                        {
                            return true;
                        }
                        // Boolean.Parse accepts only "True" or "False" in any case, which is what
                        // SetValue writes for a bool. Any other stored text throws
                        // FormatException.
                        return Boolean.Parse(result.ToString());
                    }
                    set
                    {
                        // SetValue with a bool stores its text form as a string value. Flush
                        // commits it at once instead of waiting until the key is closed.
                        _rKey.SetValue("res_filter", value);
                        _rKey.Flush();
                    }
                }

		public static bool AutoChange
		{
			get
			{
				object result = null;
				result = _rKey.GetValue("auto_change");
				if (result == null)
				{
                    return false;
				}
				return Boolean.Parse(result.ToString());
			}
			set
			{
				_rKey.SetValue("auto_change", value);
				_rKey.Flush();
			}
		}

		public static int ChangeTime
		{
			get
			{
				object result = _rKey.GetValue("change_time");
				if (result == null)
				{
					// A missing change_time gives 15. The direct cast throws InvalidCastException
					// if the value was stored as anything other than a DWORD.
					return 15;
				}
				return (int)result;
			}
			set
			{
				_rKey.SetValue("change_time", value);
				_rKey.Flush();
			}
		}

		public static int CountOfNotify
		{
			get
			{
				object result = _rKey.GetValue("notify");
				if (result == null)
				{
					return 0;
				}
				return (int)result;
			}
			set
			{
				_rKey.SetValue("notify", value);
				_rKey.Flush();
			}
		}

		public static bool SendSms
		{
			get
			{
				object result = null;
				result = _rKey.GetValue("send_sms");
				if (result == null)
				{
					return false;
				}
				return Boolean.Parse(result.ToString());
			}
			set
			{
				_rKey.SetValue("send_sms", value);
				_rKey.Flush();
			}
		}

		public static bool InternetConnection
		{
			get
			{
				object result = null;
				result = _rKey.GetValue("internet_connection");
				if (result == null)
				{
					return true;
				}
				return Boolean.Parse(result.ToString());
			}
			set
			{
				_rKey.SetValue("internet_connection", value);
				_rKey.Flush();
			}
		}

		public static bool StandardFont
		{
			get
			{
				object result = null;
				result = _rKey.GetValue("std_font");
				if (result == null)
				{
					return false;
				}
				return Boolean.Parse(result.ToString());
			}
			set
			{
				_rKey.SetValue("std_font", value);
				_rKey.Flush();
			}
		}

		public static bool DownHeader
		{
			get
			{
				// The stored flag is ignored, and false is returned, while the current skin has no
				// down variant.
				if (!SkinManager.HaveDownSkin())
				{
					return false;
				}
				object result = null;
				result = _rKey.GetValue("down_header");
				if (result == null)
				{
					return false;
				}
				return Boolean.Parse(result.ToString());
			}
			set
			{
				_rKey.SetValue("down_header", value);
				_rKey.Flush();
			}
		}

		public static bool RoolShadow
		{
			get
			{
				object result = null;
				result = _rKey.GetValue("roll_shadow");
				if (result == null)
				{
					return true;
				}
				return Boolean.Parse(result.ToString());
			}
			set
			{
				_rKey.SetValue("roll_shadow", value);
				_rKey.Flush();
			}
		}

		public static bool ViboEffect
		{
			get
			{
				object result = null;
				result = _rKey.GetValue("vibro_effect");
				if (result == null)
				{
					return true;
				}
				return Boolean.Parse(result.ToString());
			}
			set
			{
				_rKey.SetValue("vibro_effect", value);
				_rKey.Flush();
			}
		}

		public static bool HeaderShadow
		{
			get
			{
				object result = null;
				result = _rKey.GetValue("header_shadow");
				if (result == null)
				{
					return false;
				}
				return Boolean.Parse(result.ToString());
			}
			set
			{
				_rKey.SetValue("header_shadow", value);
				_rKey.Flush();
			}
		}

		public static bool TextShadow
		{
			get
			{
				object result = null;
				result = _rKey.GetValue("text_shadow");
				if (result == null)
				{
					return false;
				}
				return Boolean.Parse(result.ToString());
			}
			set
			{
				_rKey.SetValue("text_shadow", value);
				_rKey.Flush();
			}
		}

		public static string Language
		{
			get
			{
				object result = null;
				result = _rKey.GetValue("language");
                // With no stored language, Russian is chosen when the local country name equals
                // "russia" in any case, and English otherwise. The choice is written back through
                // the setter, so the first read flushes to the registry and later reads come from
                // it.
                if (result == null)
                {
                    string country = SystemManager.LocalCountry;
                    if (country.ToLower() == "russia")
                    {
                        Language = "Russian";
                        return "Russian";
                    }
                    Language = "English";
                    return "English";
                }
				// A stored language is returned as-is, without being checked against Russian or
				// English.
				return (string)result;
			}
			set
			{
				_rKey.SetValue("language", value);
				_rKey.Flush();
			}
		}

		public static string InstallDir
		{
			get
			{
				// There is no setter, so this class only reads InstallDir, returning an empty
				// string when it is absent.
				object result = _rKey.GetValue("InstallDir");
				if (result == null)
				{
					return "";
				}
				return (string)result;
			}
		}

        public static string Skin
        {
            get
            {
                // Returns an empty string until a skin name is written.
                object result = _rKey.GetValue("skin");
                if (result == null)
                {
                    return "";
                }
                return (string)result;
            }
            set
            {
                _rKey.SetValue("skin", value);
                _rKey.Flush();
            }
        }

        public static string Country
        {
            get
            {
                object result = _rKey.GetValue("country");
                if (result == null)
                {
                    return "";
                }
                return (string)result;
            }
            set
            {
                _rKey.SetValue("country", value);
                _rKey.Flush();
            }
        }

		public static bool RoolSound
		{
			get
			{
				object result = null;
				result = _rKey.GetValue("roll_sound");
				if (result == null)
				{
					return true;
				}
				return Boolean.Parse(result.ToString());
			}
			set
			{
				_rKey.SetValue("roll_sound", value);
				_rKey.Flush();
			}
		}

		public static int DateOfUpdate
		{
			get
			{
				// Stored as a DWORD, with 0 returned until a value is written. The upload and
				// registration dates below follow the same pattern under their own names.
				object result = _rKey.GetValue("update");
				if (result == null)
				{
					return 0;
				}
				return (int)result;
			}
			set
			{
				_rKey.SetValue("update", value);
				_rKey.Flush();
			}
		}

		public static int DateOfLastUpload
		{
			get
			{
				object result = _rKey.GetValue("upload");
				if (result == null)
				{
					return 0;
				}
				return (int)result;
			}
			set
			{
				_rKey.SetValue("upload", value);
				_rKey.Flush();
			}
		}

		public static int DateOfLastRegistrate
		{
			get
			{
				object result = _rKey.GetValue("reg");
				if (result == null)
				{
					return 0;
				}
				return (int)result;
			}
			set
			{
				_rKey.SetValue("reg", value);
				_rKey.Flush();
			}
		}

		public static string Version
		{
			get
			{
				// Reads the version from Helpers.Version.Value rather than the registry; only the
				// setter touches the key.
				return Helpers.Version.Value;
            }
			set
			{
				_rKey.SetValue("curent_version", value);
				_rKey.Flush();
			}
		}

		public static int VersionOnSiteSize
		{
			get
			{
				// GetValue supplies 0 itself when new_version_size is missing.
				object result = _rKey.GetValue("new_version_size", 0);
				if (result == null)
				{
					return 0;
				}
				return (int)result;
			}
			set
			{
				_rKey.SetValue("new_version_size", value);
				_rKey.Flush();
			}
		}

		public static string VersionOnSiteMD5
		{
			get
			{
				// Strings come back as stored. An absent value yields an empty string, which a
				// caller cannot tell apart from a stored empty value.
				object result = _rKey.GetValue("new_version_md5");
				if (result == null)
				{
					return "";
				}
				return (string)result;
			}
			set
			{
				_rKey.SetValue("new_version_md5", value);
				_rKey.Flush();
			}
		}

		public static string VersionOnSite
		{
			get
			{
				// The site version, its size, its MD5 and its link are four separate values, each
				// written and flushed on its own, so a read between writes can see a mix of old
				// and new.
				object result = _rKey.GetValue("new_version");
				if (result == null)
				{
					return "";
				}
				return (string)result;
			}
			set
			{
				_rKey.SetValue("new_version", value);
				_rKey.Flush();
			}
		}

		public static string Number
		{
			get
			{
				object result = _rKey.GetValue("number");
				if (result == null)
				{
					return "";
				}
				return (string)result;
			}
			set
			{
				_rKey.SetValue("number", value);
				_rKey.Flush();
			}
		}

		public static string LinkOnNewVersion
		{
			get
			{
				object result = _rKey.GetValue("new_version_link");
				if (result == null)
				{
					return "";
				}
				return (string)result;
			}
			set
			{
				_rKey.SetValue("new_version_link", value);
				_rKey.Flush();
			}
		}

		public static bool ThemsStartPage
		{
			get
			{
				object result = null;
				result = _rKey.GetValue("main_start_page");
				if (result == null)
				{
					// Defaults to true when unset, like ResolutionFilter, InternetConnection,
					// RoolShadow, ViboEffect and RoolSound. The remaining boolean flags default to
					// false.
					return true;
				}
				return Boolean.Parse(result.ToString());
			}
			set
			{
				_rKey.SetValue("main_start_page", value);
				_rKey.Flush();
			}
		}
	}
}
