/*
 * Stand-in for the phone SDK assembly Microsoft.WindowsMobile.Status: the owner's details and the
 * device facts that the web providers put into their logs. On this host they report the host's
 * own facts (user, machine id, disk, screen).
 */
using System;
using System.IO;

namespace Microsoft.WindowsMobile.Status
{
    public static class SystemState
    {
        public static string OwnerName { get { return Environment.UserName; } }

        public static string OwnerEmail { get { return Environment.UserName + "@" + Environment.MachineName; } }

        // This host has no phone number.
        public static string OwnerPhoneNumber { get { return ""; } }
    }

    public class DeviceInfo
    {
        public string DeviceID { get { return ReadFirstLine("/etc/machine-id", Environment.MachineName); } }

        public string Device { get { return ReadFirstLine("/sys/class/dmi/id/product_name", Environment.MachineName); } }

        public string Man { get { return ReadFirstLine("/sys/class/dmi/id/sys_vendor", "unknown"); } }

        public string DevLink { get { return ReadFirstLine("/proc/version", Environment.OSVersion.ToString()); } }

        public long FreeSpace
        {
            get { return new DriveInfo(Path.GetPathRoot(Environment.CurrentDirectory)).AvailableFreeSpace; }
        }

        public string getScreenOrientation()
        {
            System.Drawing.Rectangle b = System.Windows.Forms.Screen.PrimaryScreen.Bounds;
            return b.Height >= b.Width ? "Angle0" : "Angle90";
        }

        private static string ReadFirstLine(string path, string fallback)
        {
            try
            {
                string line = File.ReadAllLines(path)[0].Trim();
                return line.Length > 0 ? line : fallback;
            }
            catch (Exception)
            {
                return fallback;
            }
        }
    }
}
