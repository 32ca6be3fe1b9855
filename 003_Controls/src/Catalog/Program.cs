/*
 * Main runs in one of two modes, chosen by its first argument. With "AppRunAtTime" it runs without
 * UI: it tells the power manager it is in unattended mode and gathers .tsk theme files, other than
 * the current theme, from the documents folder, its Themes subfolder, \Windows and the storage
 * card. It then applies a random one, schedules the next change and leaves unattended mode. With
 * any other argument, or none, it shows WMForm under a wait cursor. Both paths log errors, then
 * log the final theme, send the log, reschedule the change and stop vibration.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using Helpers;
using System.IO;
using Catalog.Model;

namespace Catalog {
    static class Program {

        /// <summary>
        /// Power mode
        /// </summary>
        public enum PowerMode {
            ReevaluateStat = 1,
            PowerChange = 2,
            UnattendedMode = 3,
            SuspendKeyOrPwrButtonPressed = 4,
            SuspendKeyReleased = 5,
            AppButtonPressed = 6
        }

        [DllImport("CoreDll.dll")]
        public static extern int PowerPolicyNotify(PowerMode powerMode, int flags);

        //Общий список тем
        static List<string> TSK;

        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        [MTAThread]
        static void Main(string[] parametrs) {
            SystemManager.WakeUp();

            try {
                if (parametrs != null && parametrs.Length > 0 && parametrs[0] == "AppRunAtTime") {
                    // Flag 1 enters unattended mode; the matching call with flag 0 further down
                    // leaves it.
                    PowerPolicyNotify(PowerMode.UnattendedMode, 1);

                    TSK = new List<string>();
                    string myDocuments = SystemManager.GetMyDocumentsPath();

                    //Поиск тем в папках устройства и на карте памяти
                    SearchFolderToThemes(myDocuments);
                    SearchFolderToThemes(myDocuments + @"\Themes");
                    SearchFolderToThemes(@"\Windows");
                    string sc = SystemManager.GetStorageCard();
                    if (!string.IsNullOrEmpty(sc)) {
                        // The documents path is appended to the card root, so the card is searched
                        // under the same relative Themes folder as the device.
                        SearchFolderToThemes(sc + myDocuments + @"\Themes");
                    }

                    // A theme is applied only when two or more candidates were found; with zero or
                    // one, the current theme stays in place.
                    if(TSK.Count > 1){
                        Random r = new Random();
                        int t = r.Next(TSK.Count);
                        ContentManager.AplayTheme(TSK[t]);
                    }
                    //Всталять в будильник на следующий раз
                    ContentManager.SetupAutoChange();

                    PowerPolicyNotify(PowerMode.UnattendedMode, 0);
                } else {
                    System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.WaitCursor;
                    Application.Run(new WMForm());
                }
            }
            catch (Exception ex) {
                Loger.WriteToLog(ex);
            }
            finally {
                Loger.WriteToLog("FinishTheme = " + ContentManager.SetupTheme());
                Loger.SendLog();
                ContentManager.SetupAutoChange();
                SystemManager.VibrateOff();
            }
        }

        private static void SearchFolderToThemes(string path) {
            if (Directory.Exists(path)) {
                // Paths are compared in lower case, so the theme already set is left out of the
                // candidates whatever its letter case.
                string OldSetup = ContentManager.SetupTheme().ToLower();

                DirectoryInfo di = new DirectoryInfo(path);
                FileInfo[] ArrayOfTemaFiles = di.GetFiles("*.tsk");

                foreach (FileInfo file in ArrayOfTemaFiles) {
                    if (file.FullName.ToLower() != OldSetup) {
                        TSK.Add(file.FullName);
                    }
                }
            }
        }
    }
}
