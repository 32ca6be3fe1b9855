/*
 * Decides whether the version published on the site is newer than the installed one. It compares
 * the first four dot-separated numbers of each value's first word, left to right; equal strings, a
 * site version that is older or the same, or any value that fails to parse all give false, a
 * failure being logged first.
 */
using System;
using System.Windows.Forms;
using Controls;
using Catalog.Model;

namespace Helpers
{
    public class Version
    {
        public static string Value = "1.1.3.2 Beta";

        public static bool TestVersion()
        {
            if (Value == SettingManager.VersionOnSite)
                return false;
            try
            {
                string current = SettingManager.Version.Split(' ')[0];
                string onSite = SettingManager.VersionOnSite.Split(' ')[0];
                for (int i = 0; i < 4; i++)
                {
                    if (int.Parse(onSite.Split('.')[i]) > int.Parse(current.Split('.')[i]))
                        return true;
                    if (int.Parse(onSite.Split('.')[i]) < int.Parse(current.Split('.')[i]))
                        return false;
                }
            }
            catch (Exception ex)
            {
                Loger.WriteToLog("Version=" + Value);
                Loger.WriteToLog("Version on site=" + SettingManager.VersionOnSite);
                Loger.WriteToLog(ex.Message);
                Loger.WriteToLog(ex.StackTrace);
            }
            return false;
        }
    }
}
