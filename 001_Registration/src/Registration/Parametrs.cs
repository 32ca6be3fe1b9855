/*
 * Holds the helper's startup settings as static state: Init parses launch arguments of the form
 * name=value into private fields, and read-only properties expose them, with built-in defaults for
 * anything not given. User preferences (reseller, auto-restore, auto-update, default parameter)
 * are stored as named values under one registry key, read on demand and written back by their
 * setters. Until Init runs, the launch-option properties return their defaults.
 */
using System;
using System.Windows.Forms;
using Registration.Model;

namespace Registration
{
    class Parametrs
    {
        /// <summary>
        /// Every stored preference below reads and writes its named value under this one key.
        /// </summary>
        private const string REGISTRY_PATH = "HKEY_CURRENT_USER\\Software\\mActivor";

        /// <summary>
        /// Each argument is split on '='. The part before it selects a ParametrType
        /// case-insensitively, and the part after it is the value. A failing entry is logged with
        /// its text, the log is sent, and parsing moves on to the next argument. Failing entries
        /// include an unknown name, a missing '=' where a value is read, and a non-integer
        /// product_id. A later duplicate overwrites an earlier one, and a null array keeps every
        /// default.
        /// </summary>
        public static void Init(string[] param)
        {
            if (param != null)
            {
                foreach (string p in param)
                {
                    try
                    {
                        switch ((ParametrType)Enum.Parse(typeof(ParametrType), p.Split('=')[0], true))
                        {
                            case ParametrType.action:
                                _action = (ActionType)Enum.Parse(typeof(ActionType), p.Split('=')[1], true);
                                break;
                            case ParametrType.body:
                                _errorBody = p.Split('=')[1];
                                break;
                            // not_update takes no value; its presence alone turns updating off.
                            case ParametrType.not_update:
                                _update = false;
                                break;
                            case ParametrType.path_to_program:
                                _pathToProgram = p.Split('=')[1];
                                break;
                            case ParametrType.product_id:
                                _ProductID = int.Parse(p.Split('=')[1]);
                                break;
                            case ParametrType.reg_param:
                                _RegistrationParam = p.Split('=')[1];
                                break;
                            case ParametrType.support_name:
                                _supportName = p.Split('=')[1];
                                break;
                        }
                    }
                    catch (Exception e)
                    {
                        Loger.WriteToLog("ParamError:" + p);
                        Loger.WriteToLog(e);
                        Loger.SendLog();
                    }
                }
            }
        }

        private static ActionType _action = ActionType.activation;
        public static ActionType Action
        {
            get
            {
                return _action;
            }
        }

        private static string _supportName = "mActivor support";
        public static string SupportName
        {
            get
            {
                return _supportName;
            }
        }

        /// <summary>
        /// Evaluated once, when the class is first used; a path_to_program argument replaces it.
        /// </summary>
        private static string _pathToProgram = SystemManager.GetProgrammPath();
        public static string PathToProgram
        {
            get
            {
                return _pathToProgram;
            }
        }

        private static bool _update = true;
        public static bool Update
        {
            get
            {
                // Bug reports and feedback never update, whatever the flag says.
                return _update && Action != ActionType.bug_report && Action != ActionType.feedback;
            }
        }

        private static string _errorBody = "";
        public static string ErrorBody
        {
            get
            {
                return _errorBody;
            }
        }

        private static string _RegistrationParam = ""; 
        public static string RegistrationParam
        {
            get
            {
                return _RegistrationParam;
            }
        }

        private static int _ProductID = -1;
        public static int ProductID
        {
            get
            {
                return _ProductID;
            }
        }

        /// <summary>
        /// Read from the registry on every access and never cached. A missing key yields 0, because
        /// null cannot be unboxed, and so does a value stored as anything other than an integer; an
        /// absent value name yields 0 through the default.
        /// </summary>
        public static int ReselerID
        {
            get
            {
                try
                {
                    return (int)Microsoft.Win32.Registry.GetValue(REGISTRY_PATH, "ReselerID", 0);
                }
                catch
                {
                    return 0;
                }
            }
        }

        private static bool _Test = false;
        public static bool TestMode
        {
            get
            {
                return _Test;
            }
            set
            {
                _Test = value;
            }
        }

        private static bool _Autorestore = true;
        /// <summary>
        /// While the cached value is true, each read checks the registry again; once it becomes
        /// false, through storage or the setter, later reads return false without looking. The
        /// setter stores "True" or "False", which bool.Parse reads back; any other stored text
        /// makes the getter throw.
        /// </summary>
        public static bool Autorestore
        {
            get
            {
                if (_Autorestore)
                {
                    string restore = (string)Microsoft.Win32.Registry.GetValue(REGISTRY_PATH, "Autorestore", "");
                    if (!string.IsNullOrEmpty(restore))
                    {
                        _Autorestore = bool.Parse(restore);
                    }
                }
                return _Autorestore;
            }
            set
            {
                _Autorestore = value;
                Microsoft.Win32.Registry.SetValue(REGISTRY_PATH, "Autorestore", _Autorestore.ToString());
            }
        }

        private static bool _HasSubscrable = false;
        /// <summary>
        /// Kept in memory only, unlike the registry-backed preferences around it.
        /// </summary>
        public static bool HasSubscrable
        {
            get
            {
                return _HasSubscrable;
            }
            set
            {
                _HasSubscrable = value;
            }
        }

        #region Autoupdate.. отключает автообновление

        private static bool _Autoupdate = true;
        /// <summary>
        /// Behaves like Autorestore against its own value name: it is read again while true, stays
        /// false once false, and the setter stores it as "True" or "False".
        /// </summary>
        public static bool Autoupdate
        {
            get
            {
                if (_Autoupdate)
                {
                    string restore = (string)Microsoft.Win32.Registry.GetValue(REGISTRY_PATH, "Autoupdate", "");
                    if (!string.IsNullOrEmpty(restore))
                    {
                        _Autoupdate = bool.Parse(restore);
                    }
                }
                return _Autoupdate;
            }
            set
            {
                _Autoupdate = value;
                Microsoft.Win32.Registry.SetValue(REGISTRY_PATH, "Autoupdate", _Autoupdate.ToString());
            }
        }
        #endregion

        private static string _DefaultParam = "";
        /// <summary>
        /// The value is cached only once it is non-empty, so an empty or missing stored value is
        /// looked up again on each read. The null check covers a missing registry key.
        /// </summary>
        public static string DefaultParam
        {
            get
            {
                if (string.IsNullOrEmpty(_DefaultParam))
                {
                    string response = (string)Microsoft.Win32.Registry.GetValue(REGISTRY_PATH, "DefaultParam", "");
                    if (response != null)
                        _DefaultParam = response;
                }
                return _DefaultParam;
            }
            set
            {
                _DefaultParam = value;
                Microsoft.Win32.Registry.SetValue(REGISTRY_PATH, "DefaultParam", _DefaultParam);
            }
        }
    }
}
