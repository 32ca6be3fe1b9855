/*
 * Reads update details from a per-user registry key, decides whether a newer version is offered
 * and, if the user agrees, downloads it beside the main executable and swaps it in once the
 * download checks out, then starts the main executable. LoadSettings must run first because
 * TestVersion, DownloadFile and UpdateBar all read the static fields it fills. The progress form
 * must exist before DownloadFile runs, since UpdateBar writes to it on every chunk.
 */
using System;
using System.Windows.Forms;
using System.Reflection;
using System.IO;
using System.Net;
using System.Diagnostics;
using Microsoft.Win32;
using System.Security.Cryptography;

namespace Touch_Themes_Launcher
{
    static class Program
    {

        /// <summary>
        /// Created only after the user accepts the update; UpdateBar writes to it directly.
        /// </summary>
        static public UpdateForm form = null;
        static string curent_version = "";
        static string new_version = "";
        static string new_version_link = "";
        static string new_version_md5 = "";
        static int new_version_size = 0;
        /// <summary>
        /// Day of month (1 to 31) of the last check, read from the "update" value; stays 0 when
        /// that value is absent.
        /// </summary>
        static int date_of_update = 0;

        [MTAThread]
        static void Main()
        {
            // Both paths are built from the directory of the launcher's own module, so the main
            // executable is expected beside it.
            string pathname = Path.GetDirectoryName(Assembly.GetExecutingAssembly().GetModules()[0].FullyQualifiedName) + @"\Touch Themes.exe";
            string pathname_new = Path.GetDirectoryName(Assembly.GetExecutingAssembly().GetModules()[0].FullyQualifiedName) + @"\Touch Themes_new.exe";

            try
            {
                // A file left from an earlier download, including one that failed its hash check,
                // is removed first.
                if (File.Exists(pathname_new))
                {
                    File.Delete(pathname_new);
                }

                // Short-circuit order matters: TestVersion compares fields that LoadSettings
                // fills, and it is skipped when a required value is missing or a check already ran
                // today.
                if (LoadSettings() && TestVersion())
                {
                    // Storing today's day of month makes LoadSettings return false for the rest of
                    // the day, whether the user answers yes or no. The day number alone is kept,
                    // so a stored 5 also blocks the 5th of a later month.
                    RegistryKey regKey = Registry.CurrentUser.CreateSubKey(@"Software\JalnoVex\Catalog");
                    regKey.SetValue("update", DateTime.Now.Day);
                    regKey.Close();

                    if (MessageBox.Show("Do you whant to download new version of Touch Themes?", "Update", MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button1) == DialogResult.Yes)
                    {
                        form = new UpdateForm();
                        // The maximum is in bytes, matching the running byte count that UpdateBar
                        // receives.
                        form.progressBar1.Maximum = new_version_size;
                        form.Show();

                        // Lets the form paint before the download blocks this thread.
                        Application.DoEvents();

                        // The old executable is replaced only on a true result; on false it stays
                        // untouched.
                        if (DownloadFile(new_version_link, pathname_new, new_version_md5, new_version_size.ToString()))
                        {
                            File.Delete(pathname);
                            File.Move(pathname_new, pathname);
                        }

                        form.Close();
                    }
                }

            }
            catch (Exception)
            {
                MessageBox.Show("Error");

                RegistryKey regKey = Registry.CurrentUser.CreateSubKey(@"Software\JalnoVex\Catalog");
                // DateTime.Now.Day is 1 to 31, so 1000 never matches it and the next run is not
                // held back by the once-a-day check.
                regKey.SetValue("update", 1000);
                regKey.Close();
            }

            int ResID = 10;

            // Runs whether or not an update happened, just before launch.
            Microsoft.Win32.Registry.SetValue("HKEY_CURRENT_USER\\Software\\mActivor", "ReselerID", ResID, Microsoft.Win32.RegistryValueKind.DWord);


            //запускаем Touch Themes
            Process.Start(pathname, "");
        }

        public static void UpdateBar(int data)
        {
            // Setting Value above Maximum makes ProgressBar throw, which DownloadFile's catch
            // turns into a deleted file and a false result.
            form.progressBar1.Value = data;
            // Integer division truncates, so 5000 bytes shows as "4 Kb".
            form.lblInfo.Text = (data / 1024).ToString() + " Kb / " + (new_version_size/1024).ToString() + " Kb";
            Application.DoEvents();
        }

        //функция загрузки файла по указанному http пути и запись его по указанному пути
        public static bool DownloadFile(string path, string filename, string MD5, string size)
        {
            // Streams the response into the file in 5000-byte chunks, reporting the running total
            // after each chunk, then optionally checks the MD5 of what was written.
            WebRequest request = null;
            WebResponse response = null;
            FileStream sw = null;

            try
            {
                request = WebRequest.Create(path);
                response = request.GetResponse();


                Stream stream = response.GetResponseStream();

                int sizeOfData = 0;

                // Starts at the buffer size so the loop is entered; the loop ends after Read
                // returns 0, which writes nothing and reports the same total again.
                int read = 5000;

                byte[] bytes = new byte[read];

                if (!Directory.Exists(Path.GetDirectoryName(filename)))
                {
                    Directory.CreateDirectory(Path.GetDirectoryName(filename));
                }

                // Read access lets the same stream be rewound and hashed after writing.
                sw = new FileStream(filename, FileMode.Create, FileAccess.ReadWrite);

                while (read > 0)
                {
                    read = stream.Read(bytes, 0, bytes.Length);

                    sw.Write(bytes, 0, read);

                    sizeOfData += read;

                    UpdateBar(sizeOfData);
                }

                stream.Close();
                response.Close();

                // A null or empty expected hash skips verification and counts as success.
                if (!String.IsNullOrEmpty(MD5))
                {
                    string MD5string = "";
                    HashAlgorithm hashAlgorithm = new MD5CryptoServiceProvider();
                    sw.Position = 0;
                    byte[] hashBytes = hashAlgorithm.ComputeHash(sw);
                    sw.Close();

                    for (int r = 0; r < hashBytes.Length; r++)
                    {
                        MD5string += hashBytes[r].ToString("X2");
                    }

                    // Both sides are lowercased, so the hash comparison ignores case.
                    if (MD5string.ToLower() == MD5.ToLower())
                    {
                        return true;
                    }
                    else
                    {
                        return false;
                    }
                }
                else
                {
                    sw.Close();
                    return true;
                }

            }
            catch
            {
                // Every failure releases whatever was opened and deletes the partial file; errors
                // during that cleanup are swallowed and the result is false.
                try
                {
                    if (request != null)
                    {
                        request.Abort();
                    }

                    if (response != null)
                    {
                        response.Close();
                    }
                    if (sw != null)
                    {
                        sw.Close();
                    }
                    if (File.Exists(filename))
                    {
                        File.Delete(filename);
                    }
                }
                catch
                {
                }
            }
            return false;
        }

        public static bool TestVersion()
        {
            if (curent_version == new_version)
                return false;
            try
            {
                string v1 = curent_version.Split(' ')[0];
                string v2 = new_version.Split(' ')[0];

                for (int i = 0; i < 4; i++)
                {
                    if (int.Parse(v2.Split('.')[i]) > int.Parse(v1.Split('.')[i]))
                        return true;
                    if (int.Parse(v2.Split('.')[i]) < int.Parse(v1.Split('.')[i]))
                        return false;
                }
            }
            catch
            { }

            return false;
        }

        /// <summary>
        /// Five values are required and any missing one gives false; a value of the wrong type
        /// makes its cast throw, which also gives false.
        /// </summary>
        private static bool LoadSettings()
        {
            try
            {
                RegistryKey regKey = Registry.CurrentUser.CreateSubKey(@"Software\JalnoVex\Catalog");

                object val = regKey.GetValue("curent_version");

                if (val != null)
                {
                    curent_version = (string)val;
                }
                else
                {
                    return false;
                }

                val = regKey.GetValue("new_version");

                if (val != null)
                {
                    new_version = (string)val;
                }
                else
                {
                    return false;
                }

                val = regKey.GetValue("new_version_link");

                if (val != null)
                {
                    new_version_link = (string)val;
                }
                else
                {
                    return false;
                }

                val = regKey.GetValue("new_version_md5");

                if (val != null)
                {
                    new_version_md5 = (string)val;
                }
                else
                {
                    return false;
                }

                val = regKey.GetValue("new_version_size");

                if (val != null)
                {
                    new_version_size = (int)val;
                }
                else
                {
                    return false;
                }

                val = regKey.GetValue("update");

                // The "update" value is optional; without it date_of_update stays 0, which never
                // equals a day of month.
                if (val != null)
                {
                    date_of_update = (int)val;
                }

                if (date_of_update == DateTime.Now.Day)
                {
                    return false;
                }

                return true;
            }
            catch
            {
            }

            return false;
        }
    }
}
