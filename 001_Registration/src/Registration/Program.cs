/*
 * Makes sure the helper runs from a fixed program folder. A copy started elsewhere copies itself
 * there, runs that copy with the same arguments plus its own path, waits for it, and returns its
 * exit code. Exit code 5 triggers swapping in new_galreLin.exe and running it a second time. Only
 * the copy in the fixed folder goes further: a bug_report action just logs and sends, and any
 * other action builds MainForm and Presenter, whose Result becomes the exit code. Parametrs.Init
 * must run first because every later check reads it.
 */
using System;

namespace Registration
{
    static class Program
    {
        /// <summary>
        /// Holds the child process exit code, which Main returns after a successful redirect.
        /// </summary>
        private static int result = 0; 
        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        [MTAThread]
        static int Main(string[] param)
        {
            Parametrs.Init(param);

            if (!IsMainActivor())
            {
                if (CopyToStandartFolder() && RedirectToMain(param))
                    return result;
                else
                {
                    Model.Loger.WriteToLog("StartError");
                    Model.Loger.SendLog();
                    return 0;
                }
            }
                
            // A ProductID of -1 is treated as missing.
            if (param == null || param.Length == 0 || Parametrs.ProductID == -1)
            {
                System.Windows.Forms.MessageBox.Show("Parametrs is not specified");
                return 0;
            }

            if (Parametrs.Action == ActionType.bug_report)
            {
                Model.Loger.WriteToLog("PROGRAM_BUG: " + Parametrs.ErrorBody);
                Model.Loger.SendLog();
                System.Windows.Forms.Application.Exit();
                return 0;
            }
            foreach (var item in param)
            {
                Model.Loger.WriteToLog("Param: " + item);
            }
            Presenter.Presenter presenter = null;
            View.MainForm form;
            try
            {
                Model.Loger.WriteToLog("Start");

                form = new View.MainForm();
                presenter = new Presenter.Presenter(form);


            }
            catch (Exception e)
            {
                Model.Loger.WriteToLog(e);
                Model.Loger.SendLog();
                System.Windows.Forms.Application.Exit();
            }

            // If construction threw, presenter stays null and the exit code is 0.
            return presenter != null ? presenter.Result : 0;
        }

        static bool IsMainActivor()
        {
            string locPath = Model.SystemManager.GetProgrammPath();
            string mainPath = GetMainActivorFolder();
            // Compared case-insensitively, so "\program files\galrelin" also counts as the main
            // folder. Any other spelling difference, such as a trailing backslash, does not match.
            return locPath.ToLower() == mainPath.ToLower();
            
        }

        static bool CopyToStandartFolder()
        {
            try
            {
                if (!System.IO.Directory.Exists(GetMainActivorFolder()))
                {
                    System.IO.Directory.CreateDirectory(GetMainActivorFolder());
                }
                // Existing files are never overwritten here. Only the update swap in
                // RedirectToMain replaces the executable in the fixed folder.
                if (!System.IO.File.Exists(GetMainActivorFolder() + @"\galreLin.exe"))
                    System.IO.File.Copy(Model.SystemManager.GetProgrammPath() + @"\galreLin.exe", GetMainActivorFolder() + @"\galreLin.exe");
                // MAPI.dll is optional and is copied only if it sits next to the running copy.
                if (!System.IO.File.Exists(GetMainActivorFolder() + @"\MAPI.dll") && System.IO.File.Exists(Model.SystemManager.GetProgrammPath() + @"\MAPI.dll"))
                    System.IO.File.Copy(Model.SystemManager.GetProgrammPath() + @"\MAPI.dll", GetMainActivorFolder() + @"\MAPI.dll");
                return true;
            }
            catch (Exception e)
            {
                Model.Loger.WriteToLog(e);
                Model.Loger.SendLog();
            }
            
            return false;
        }

        static string GetMainActivorFolder()
        {
            return @"\Program Files\galreLin";
        }

        static bool RedirectToMain(string[] parametrs)
        {
            try
            {
                // The launching path is stored under the product ID only when arguments were
                // passed.
                if (parametrs != null && parametrs.Length > 0)
                {
                    WritePath(Model.SystemManager.GetProgrammPath());
                }
                System.Diagnostics.Process process = new System.Diagnostics.Process();
                string parametr = "";
                if(parametrs != null)
                    foreach (string p in parametrs)
                    {
                        // Each argument is wrapped in quotes, followed by the caller's path. For
                        // example, args a and "b c" run from \Storage Card give "a" "b c"
                        // "path_to_program=\Storage Card".
                        parametr += "\"" + p + "\" ";
                    }
                parametr += "\"" + ParametrType.path_to_program.ToString() + "=" + Model.SystemManager.GetProgrammPath() + "\" ";
                process.StartInfo = new System.Diagnostics.ProcessStartInfo(GetMainActivorFolder() + @"\galreLin.exe", parametr);
                process.Start();
                // Blocks until the child exits, so this process's exit code mirrors the child's.
                process.WaitForExit();
                result = process.ExitCode;
                if(result == 5)
                {
                    // The second run gets the same arguments plus not_update. Its exit code
                    // replaces the first, and there is no further retry.
                    parametr += "\"" + ParametrType.not_update.ToString() + "\" ";
                    if (System.IO.File.Exists(GetMainActivorFolder() + @"\new_galreLin.exe"))
                    {
                        // Delete comes before Move because the target name must be free. The swap
                        // happens only if new_galreLin.exe exists.
                        System.IO.File.Delete(GetMainActivorFolder() + @"\galreLin.exe");
                        System.IO.File.Move(GetMainActivorFolder() + @"\new_galreLin.exe", GetMainActivorFolder() + @"\galreLin.exe");
                    }
                    process.StartInfo = new System.Diagnostics.ProcessStartInfo(GetMainActivorFolder() + @"\galreLin.exe", parametr);
                    process.Start();
                    process.WaitForExit();
                    result = process.ExitCode;
                }
                // Returns true whatever exit code the child gave. Only an exception yields false.
                return true;
            }
            catch (Exception e)
            {
                Model.Loger.WriteToLog(e);
                Model.Loger.SendLog();
            }
            return false;
        }

        private static void WritePath(string path)
        {
            try
            {
                // The value name is the product ID and the data is the path. Any failure is
                // ignored.
                Microsoft.Win32.Registry.SetValue(@"HKEY_CURRENT_USER\Software\galreLin\Paths", Parametrs.ProductID.ToString(), path);
            }
            catch {   }
        }
    }
}
