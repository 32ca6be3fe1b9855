/*
 * The phone calls of the activation helper: its folder, the phone's country, the device ID and
 * the power state. The helper runs alone from \Program Files\galreLin, so it has its own copy of
 * these calls rather than Touch Themes' Helpers.SystemManager.
 */
using System;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Security.Cryptography;

namespace Registration.Model
{
    class SystemManager
    {
        [DllImport("coredll.dll")]
        private static extern int GetDeviceUniqueID([In, Out] byte[] appdata, int cbApplictionData, int dwDeviceIDVersion,
                     [In, Out] byte[] deviceIDOuput, out uint pcbDeviceIDOutput);

        [DllImport("coredll.dll", SetLastError = true)]
        private extern static void SystemIdleTimerReset();

        [DllImport("Coredll.dll", CharSet = CharSet.Unicode)]
        private static extern void SetSystemPowerState(uint systemState, uint stateFalgs, uint options);

        [DllImport("coredll.dll", CharSet = CharSet.Unicode)]
        private static extern bool PowerPolicyNotify(int dwMessage, bool dwData);

        private const uint POWER_STATE_ON = 0x10000;
        private const int PPN_UNATTENDEDMODE = 0x00000003;

        private static string _devID = "";

        /// <summary>
        /// The folder in the phone's form, with backslashes (\Program Files\galreLin).
        /// </summary>
        public static string GetProgrammPath()
        {
            string file = Assembly.GetExecutingAssembly().GetModules()[0].FullyQualifiedName;
            // A program started by its phone path (\Program Files\...) is taken by Mono as
            // relative to the working folder: the phone path starts at its first backslash.
            int phone = file.IndexOf("/\\");
            if (phone >= 0) file = file.Substring(phone + 1);
            file = file.Replace('/', '\\');
            return file.Substring(0, file.LastIndexOf('\\'));
        }

        public static string LocalCountry
        {
            get { return new RegionInfo(CultureInfo.CurrentCulture.LCID).EnglishName; }
        }

        public static string DeviceID
        {
            get
            {
                if (string.IsNullOrEmpty(_devID))
                {
                    byte[] appdata = new byte[20];
                    byte[] deviceOutput = new byte[20];
                    uint outputSize = 20;
                    GetDeviceUniqueID(appdata, appdata.Length, 1, deviceOutput, out outputSize);
                    string md5 = "";
                    byte[] hash = new MD5CryptoServiceProvider().ComputeHash(deviceOutput, 0, deviceOutput.Length);
                    for (int i = 0; i < hash.Length; i++)
                        md5 += hash[i].ToString("X2");
                    _devID = md5.ToLower();
                }
                return _devID;
            }
        }

        public static void WakeUp()
        {
            SetSystemPowerState(0, POWER_STATE_ON, 0);
            SystemIdleTimerReset();
        }

        public static void StartCriticalSection()
        {
            PowerPolicyNotify(PPN_UNATTENDEDMODE, true);
        }

        public static void FinishCriticalSection()
        {
            PowerPolicyNotify(PPN_UNATTENDEDMODE, false);
        }
    }
}
