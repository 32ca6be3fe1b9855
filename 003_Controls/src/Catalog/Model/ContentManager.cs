/*
 * Manages theme and program catalog content: it downloads and parses the catalog lists, caches
 * preview images, and installs a theme on the device. LoadThemes and LoadPrograms fill the static
 * themes, groopList and programs fields. GetThemeGroops, GetThemeGroop, GetProgramsGroop and
 * UpdateTheme read those fields and return null or do nothing until a load has succeeded.
 * AplayTheme records the installed theme's path under the Today registry key. SetupTheme reads
 * that path back, and GetPreviewFromFile uses it to pick the wallpaper files left by the current
 * theme as that theme's preview.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Drawing;
using Helpers;
using Microsoft.Win32;
using System.Diagnostics;
using System.Threading;
using System.Windows.Forms;
using System.Runtime.InteropServices;

namespace Catalog.Model
{
    public class ContentManager
    {
        /// <summary>
        /// Standard Windows constants: a message sent to this handle reaches all top-level windows,
        /// and this message tells them that system settings changed.
        /// </summary>
        public const int HWND_BROADCAST = 0xFFFF;
        public const int WM_WININICHANGE = 0x001A;

        /// <summary>
        /// Used only at the end of AplayTheme to announce the new theme.
        /// </summary>
        [DllImport("coredll.dll")]
        private static extern int SendMessage(IntPtr hWnd, uint msg, int wParam, int lParam);

        /// <summary>
        /// Installs the theme file at path and waits for each external step before starting the
        /// next. Up to 30 seconds are allowed for cusTSK.exe and up to 60 for the installer,
        /// because of the polling loop followed by WaitForExit. Application.DoEvents in the loops
        /// keeps the UI pumping messages during the waits.
        /// </summary>
        public static void AplayTheme(string path)
        {
            // Arguments for wceload, with the theme path quoted so paths with spaces stay one
            // argument.
            string param = string.Format("/safe /noui /nouninstall /delete 0 \"{0}\"", path);

            // Every value under the machine's Color key is removed before the new theme is
            // installed.
            RegistryKey key = Registry.LocalMachine.OpenSubKey(@"Software\Microsoft\Color", true);
            foreach (string valueName in key.GetValueNames())
            {
                key.DeleteValue(valueName, false);
            }
            key.Close();

            // Old wallpaper files are removed first. Any tdywater or stwater file that
            // GetPreviewFromFile finds later therefore came from a later install and not from an
            // earlier theme. Failures here are ignored.
            try
            {
                DirectoryInfo di = new DirectoryInfo(@"\Windows");
                FileInfo[] files = di.GetFiles("tdywater*.*");
                foreach (FileInfo fi in files)
                {
                    fi.Delete();
                }

                files = di.GetFiles("stwater*.*");
                foreach (FileInfo fi in files)
                {
                    fi.Delete();
                }
            }
            catch { }

            // time counts only the sleep intervals, so 3000 passes of 10 ms end the wait even if
            // the process is still running.
            int time = 0;
            Process p;
            try
            {
                p = new Process();
                // cusTSK.exe is run from the program folder with the theme path as its only quoted
                // argument. Any failure to start it is swallowed, and installation continues.
                p.StartInfo = new ProcessStartInfo(SystemManager.GetProgrammPath() + @"\cusTSK.exe", @"""" + path + @"""");
                p.Start();
                while (time < 30000 && !p.HasExited)
                {
                    Thread.Sleep(10);
                    time += 10;
                    Application.DoEvents();
                }
                p.Dispose();
            }
            catch
            {
            }

            // The DPI and UseStartImage values are removed if present; the false argument stops a
            // missing value from throwing.
            RegistryKey todayKey = Registry.CurrentUser.OpenSubKey("Software\\Microsoft\\Today", true);

            todayKey.DeleteValue("DPI", false);
            todayKey.DeleteValue("UseStartImage", false);

            todayKey.Flush();

            Process p2 = new Process();
            p2.StartInfo = new ProcessStartInfo(@"\Windows\wceload.exe", param);
            p2.Start();
            time = 0;
            while (time < 30000 && !p2.HasExited)
            {
                Thread.Sleep(10);
                time += 10;
                Application.DoEvents();
            }

            // After the polling loop, the process gets up to another 30 seconds to exit.
            p2.WaitForExit(30000);
            p2.Dispose();
            // Skin is written only after the installer has finished, so SetupTheme returns the new
            // path from here on.
            todayKey.SetValue("Skin", path, RegistryValueKind.String);

            todayKey.Close();
            // The broadcast follows Close so that windows reloading settings see the flushed Skin
            // value.
            SendMessage((IntPtr)HWND_BROADCAST, WM_WININICHANGE, 242, 0);
        }

        /// <summary>
        /// The program is always given a scheduled launch. With auto change on, it runs ChangeTime
        /// minutes from now, so 15 gives now plus 15 minutes. Otherwise the launch is moved a year
        /// ahead, which pushes back any earlier schedule.
        /// </summary>
        public static void SetupAutoChange()
        {
            if (SettingManager.AutoChange)
            {
                DateTime now = System.DateTime.Now;
                SystemManager.SetTimeToRun(now.AddMinutes(SettingManager.ChangeTime), @"""" + Path.Combine(SystemManager.GetProgrammPath(), "Touch Themes.exe") + @"""");
            }
            else
            {
                SystemManager.SetTimeToRun(DateTime.Now.AddYears(1),@"""" + Path.Combine(SystemManager.GetProgrammPath(), "Touch Themes.exe") + @"""");
            } 
        }

        /// <summary>
        /// Fills in group, resolution and description for a theme found on the device by matching
        /// its hash against the catalog. Catalog themes and an unloaded catalog are left untouched.
        /// The first matching entry in dictionary order wins, and any exception leaves the theme as
        /// it is.
        /// </summary>
        public static void UpdateTheme(Theme targetTheme)
        {
            try
            {
                if (!targetTheme.isSystem || themes == null) return;
                // The hash is computed once and stored on the theme, so later calls reuse it.
                if (string.IsNullOrEmpty(targetTheme.Hash)) targetTheme.Hash = SystemManager.CalculateHash(targetTheme.Path);
                foreach (KeyValuePair<string, List<Theme>> kvp in themes)
                {
                    foreach (Theme tempTheme in kvp.Value)
                    {
                        if (tempTheme.Hash == targetTheme.Hash)
                        {
                            targetTheme.Groop = tempTheme.Groop;
                            targetTheme.Resoltion = tempTheme.Resoltion;
                            targetTheme.Description = tempTheme.Description;
                            return;
                        }
                    }
                }
            }
            catch{}
            return;
        }

        public static string SetupTheme()
        {
            // Returns the Skin value written by AplayTheme, or null when the value is absent.
            return (string)Registry.CurrentUser.OpenSubKey(@"Software\Microsoft\Today").GetValue("Skin");
        }

        public static bool ThemesIsLoaded
        {
            get
            {
                // A dictionary that exists but holds no groups counts as not loaded.
                if (themes != null && themes.Count > 0)
                    return true;
                else
                    return false;
            }
        }
        static List<Program> programs = null;
        /// <summary>
        /// Maps a group name to its themes. Free themes all sit under the key "Free", whatever
        /// their own group is.
        /// </summary>
        static Dictionary<string, List<Theme>> themes = null;
        /// <summary>
        /// Holds the same names as the keys of themes in insertion order until GetThemeGroops sorts
        /// it in place.
        /// </summary>
        static List<string> groopList = new List<string>();

        /// <summary>
        /// Loads the theme catalog once. Later calls return true at once while at least one group
        /// exists. The file is downloaded only when its local hash differs from the server's md5,
        /// so an up-to-date content.dat is reused. Any exception is logged and gives false.
        /// </summary>
        public static bool LoadThemes()
        {
            if (themes != null && themes.Count > 0) return true;
            groopList.Clear();
            string path = SystemManager.GetProgrammPath() + @"\content.dat";
            try
            {
                //Download content list from internet
                string url = "";
                string refPageUrl = "";
                string md5 = "";
                // Fills url and md5 for the latest "Content" list. An empty url means no list is
                // available, and the method gives up.
                WebProvider.GetLastVersion("Content", ref url, ref refPageUrl, ref md5);
                if (string.IsNullOrEmpty(url)) return false;
                string localMd5 = "";
                if (File.Exists(path))
                    localMd5 = SystemManager.CalculateHash(path);
                // A missing local file gives an empty localMd5. That never equals a server hash,
                // so the file is downloaded.
                if ((localMd5 != md5) && !WebProvider.DownloadFile(url, path, md5)) return false;
                //Load content list from file
                themes = new Dictionary<string, List<Theme>>();
                FileStream file = new FileStream(path, FileMode.Open, FileAccess.Read);
                StreamReader sr = new StreamReader(file);
                string contentList = sr.ReadToEnd();
                sr.Close();
                file.Close();
                // Both CRLF and LF line endings are accepted. Blank lines, and lines with fewer
                // than seven tab-separated fields, are skipped.
                contentList = contentList.Replace("\r\n", "\n");
                string[] lines = contentList.Split('\n');
                foreach (string line in lines)
                {
                    if (string.IsNullOrEmpty(line)) continue;
                    string[] words = line.Split('\t');
                    if (words.Length < 7) continue;
                    Theme theme = new Theme();
                    theme.isSystem = false;
                    theme.Name = words[0];
                    theme.Hash = words[1];
                    theme.Groop = words[2];
                    theme.Description = words[3];
                    theme.Resoltion = words[4];
                    // Only a seventh field of exactly "1" makes a theme free. For example,
                    // "Sea\tab12\tNature\tBlue\t320*240\tx\t1" goes to "Free" instead of "Nature".
                    theme.IsFree = words[6] == "1";
                    theme.Path = "";
                    if (theme.IsFree)
                    {
                        if (!groopList.Contains("Free"))
                        {
                            groopList.Add("Free");
                            themes.Add("Free", new List<Theme>());
                        }
                        themes["Free"].Add(theme);
                    }
                    else
                    {
                        if (!groopList.Contains(theme.Groop))
                        {
                            groopList.Add(theme.Groop);
                            themes.Add(theme.Groop, new List<Theme>());
                        }
                        themes[theme.Groop].Add(theme);
                    }
                }
            }
            catch (Exception e)
            {
                Loger.WriteToLog(e);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Same caching, version check and download rules as LoadThemes, applied to the "Program"
        /// list in programs.dat. The result is a flat list with no grouping.
        /// </summary>
        public static bool LoadPrograms()
        {
            if (programs != null && programs.Count > 0) return true;
            string path = SystemManager.GetProgrammPath() + @"\programs.dat";
            try
            {
                string url = "";
                string refPageUrl = "";
                string md5 = "";
                WebProvider.GetLastVersion("Program", ref url, ref refPageUrl, ref md5);
                if (string.IsNullOrEmpty(url)) return false;
                string localMd5 = "";
                if (File.Exists(path))
                    localMd5 = SystemManager.CalculateHash(path);
                if ((localMd5 != md5) && !WebProvider.DownloadFile(url, path, md5)) return false;
                //Load content list from file
                programs = new List<Program>();
                FileStream file = new FileStream(path, FileMode.Open, FileAccess.Read);
                StreamReader sr = new StreamReader(file);
                string contentList = sr.ReadToEnd();
                sr.Close();
                file.Close();
                contentList = contentList.Replace("\r\n", "\n");
                string[] lines = contentList.Split('\n');
                foreach (string line in lines)
                {
                    if (string.IsNullOrEmpty(line)) continue;
                    string[] words = line.Split('\t');
                    if (words.Length < 7) continue;
                    Program program = new Program();
                    program.isSystem = false;
                    program.Name = words[0];    
                    program.Hash = words[1];    
                    program.Groop = words[2];    
                    program.Description = words[3];    
                    program.Resoltion = words[4];   
                    program.IsFree = words[6] == "1";
                    program.Path = "";
                    // Programs whose group is "Erotik" are dropped from the list.
                    if (program.Groop == "Erotik")
                        continue;
                    programs.Add(program);
                }
            }
            catch (Exception e)
            {
                Loger.WriteToLog(e);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Returns the shared list itself, or null before LoadPrograms has succeeded.
        /// </summary>
        public static List<Program> GetProgramsGroop()
        {
            return programs;
        }

        /// <summary>
        /// Sorts the shared group list in place and moves "Free" to the front. For example, Nature,
        /// Free, Cars becomes Cars, Free, Nature, and then Free, Cars, Nature.
        /// </summary>
        public static List<string> GetThemeGroops()
        {
            if (themes == null) return null;
            groopList.Sort();
            if(groopList.Remove("Free"))
                groopList.Insert(0, "Free");
            return groopList;
        }

        /// <summary>
        /// Groop must be a key from GetThemeGroops, or the dictionary indexer throws. With the
        /// resolution filter off, the stored list itself is returned. With it on, a new list holds
        /// only themes whose Resoltion text contains the screen size.
        /// </summary>
        public static List<Theme> GetThemeGroop(string Groop)
        {
            if (themes == null) return null;
            List<Theme> retList = themes[Groop];
            if (!SettingManager.ResolutionFilter) return retList;
            List<Theme> answer = new List<Theme>();
            // Height comes first. For example, a 320-high, 240-wide screen gives "320*240", which
            // matches any Resoltion containing that text.
            string res = ScreenManager.ScreenHeight + "*" + ScreenManager.ScreenWidht;
            foreach (Theme theme in retList)
            {
                if (string.IsNullOrEmpty(theme.Resoltion)) continue;
                if (theme.Resoltion.IndexOf(res) == -1) continue;
                answer.Add(theme);
            }
            return answer;
        }

        /// <summary>
        /// Loads a cached preview image, first creating its folder if needed. A missing preview for
        /// the currently applied skin is created by copying the first tdywater file from \Windows,
        /// or failing that the first stwater file. A width of 0 returns the image at full size, and
        /// a missing file gives null.
        /// </summary>
        static Image GetPreviewFromFile(Content targetContent,int width, string previewName)
        {
            if(!Directory.Exists(Path.GetDirectoryName(previewName))) 
                Directory.CreateDirectory(Path.GetDirectoryName(previewName));
            string skin = SetupTheme();
            if (!File.Exists(previewName) && targetContent.Path.ToLower() == skin.ToLower())
            {
                DirectoryInfo di = new DirectoryInfo(@"\Windows");
                FileInfo[] files = di.GetFiles("tdywater*.*");
                foreach (FileInfo fi in files)
                {
                    fi.CopyTo(previewName);
                    break;
                }
                if (!File.Exists(previewName))
                {
                    files = di.GetFiles("stwater*.*");
                    foreach (FileInfo fi in files)
                    {
                        fi.CopyTo(previewName);
                        break;
                    }
                }
            }
            if (File.Exists(previewName))
            { 
                if(width!=0)
                    return SkinManager.ResizePicture(new Bitmap(File.OpenRead(previewName)),width);
                else
                    return new Bitmap(File.OpenRead(previewName));
            }
            return null; 
        }

        /// <summary>
        /// True only for a non-empty name without any directory part. For example, "ab12" passes
        /// and "..\ab12" fails.
        /// </summary>
        private static bool IsPlainFileName(string name)
        {
            return !string.IsNullOrEmpty(name) && Path.GetFileName(name) == name;
        }

        public static Image GetContentPreview(Content targetContent, ContentIconType type)
        {
            return GetContentPreview(targetContent, type, 0);
        }

        /// <summary>
        /// Returns a preview image of the given kind, caching it on the storage card when one
        /// exists and otherwise in the program folder. Device themes use previews built from their
        /// wallpaper and named by their file hash. Catalog content is downloaded by hash when no
        /// cached copy exists. Failures are logged and give null.
        /// </summary>
        public static Image GetContentPreview(Content targetContent, ContentIconType type, int width)
        {
            Loger.WriteToLog("GetIcon: " + targetContent.Name);
            string prevTemp = "";
            string preview = "";
            string previewStorage = "";
            try
            {
                string storageCard = SystemManager.GetStorageCard();
                if (targetContent.isSystem)
                {
                    if (string.IsNullOrEmpty(targetContent.Hash)) targetContent.Hash = SystemManager.CalculateHash(targetContent.Path);
                    if (!string.IsNullOrEmpty(storageCard))
                    {
                        // The storage-card cache is tried first, and the program folder is used
                        // only when it gives no image.
                        previewStorage = prevTemp = storageCard + @"\Program Files\Touch Themes\preview\" + targetContent.Hash + ".jpg";
                        Image preview2 = GetPreviewFromFile(targetContent, width, prevTemp);
                        if (preview2 != null)
                            return preview2;
                    }

                    preview = SystemManager.GetProgrammPath() + @"\preview\" + targetContent.Hash + ".jpg";
                    return GetPreviewFromFile(targetContent, width, preview);
                }

              
                // The hash is used in local paths and in the download address, so a hash with any
                // directory part gives no preview.
                if (!IsPlainFileName(targetContent.Hash)) return null;
                // For example, an icon with hash "ab12" maps to "<program folder>\icon\ab12.gif",
                // and every other type maps to a .jpg file.
                preview = SystemManager.GetProgrammPath() + @"\" + type.ToString() + @"\" + targetContent.Hash.ToString() + (type == ContentIconType.icon ? ".gif" : ".jpg");
                if (!string.IsNullOrEmpty(storageCard)) previewStorage = storageCard + @"\Program Files\Touch Themes\" + type.ToString() + @"\" + targetContent.Hash.ToString() + (type == ContentIconType.icon ? ".gif" : ".jpg");
                //download the file from the server when it is not cached yet
                if (!File.Exists(preview) && !File.Exists(previewStorage))
                {
                    // The download goes to the storage card when there is one. The program folder
                    // is used only if that did not produce a file.
                    if (!string.IsNullOrEmpty(storageCard))
                    {
                        WebProvider.DownloadFile(@"http://themes.example/downloads/" + type.ToString().ToLower() + @"/" + targetContent.Hash.ToString() + (type == ContentIconType.icon ? ".gif" : ".jpg"), previewStorage);
                    }
                    if (!File.Exists(previewStorage))
                        WebProvider.DownloadFile(@"http://themes.example/downloads/" + type.ToString().ToLower() + @"/" + targetContent.Hash.ToString() + (type == ContentIconType.icon ? ".gif" : ".jpg"), preview);
                }
                // The program-folder copy is preferred over the storage-card copy when both exist.
                if (File.Exists(preview))
                {
                    if (width != 0)
                        return SkinManager.ResizePicture(new Bitmap(File.OpenRead(preview)), width);
                    else
                        return new Bitmap(File.OpenRead(preview));
                }

                if (File.Exists(previewStorage))
                {
                    if (width != 0)
                        return SkinManager.ResizePicture(new Bitmap(File.OpenRead(previewStorage)), width);
                    else
                        return new Bitmap(File.OpenRead(previewStorage));
                }
            }
            catch (Exception e)
            {
                Loger.WriteToLog(e);
                // Unless the thread is being aborted, the cached file is deleted, so the next call
                // downloads it again. The program-folder copy is removed if it exists, otherwise
                // the storage-card copy.
                if (e.GetType() != typeof(ThreadAbortException))
                {
                    try
                    {
                        if (File.Exists(preview))
                            File.Delete(preview);
                        else
                            File.Delete(previewStorage);
                    }
                    catch { }
                }
            }
            return null;
        }
    }
}
