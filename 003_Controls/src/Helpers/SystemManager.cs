/*
 * Wraps Windows CE system calls used by the application through the coredll P/Invoke declarations
 * at the top. It covers power state and unattended mode, scheduled program launch and the built-in
 * clock alarm kept in the registry. It also handles vibration, storage and folder lookups, and
 * identifiers such as a hashed device ID and file MD5 hashes. All methods are static. The device
 * ID is computed once and cached in a static field. The vibration methods share one LED instance
 * created with the class.
 */
using System;
using System.Diagnostics;

using System.Runtime.InteropServices;
using System.Reflection;
using System.IO;
using System.Security.Cryptography;

using Microsoft.Win32;

using System.Globalization;

namespace Helpers
{
    public class SystemManager
    {
        #region P/Invoke
        
        /// <summary>
        /// Returns in deviceIDOuput an identifier for this device combined with the application
        /// data passed in.
        /// </summary>
        [DllImport("coredll.dll")]
        private static extern int GetDeviceUniqueID([In, Out] byte[] appdata,
                     int cbApplictionData, int dwDeviceIDVersion,
                     [In, Out] byte[] deviceIDOuput, out uint pcbDeviceIDOutput);
        
        [DllImport("coredll")]
        public extern static bool GetDiskFreeSpaceEx(
            string directoryName,       // directory name
            ref long freeBytesAvailable,    // bytes available to caller
            ref long totalBytes,        // bytes on disk
            ref long totalFreeBytes);   // free bytes on disk


        /// <summary>
        /// Milliseconds since the system started, as a uint that wraps after about 49.7 days.
        /// </summary>
        [DllImport("coredll.dll")]
        public static extern uint GetTickCount();

        /// <summary>
        /// Asks the system to start the named program at the given local time; used by
        /// SetTimeToRun.
        /// </summary>
        [DllImport("coredll.dll", SetLastError = true)]
        private extern static bool CeRunAppAtTime(string pwszAppName, ref SYSTEMTIME lpTime);
        
        [DllImport("coredll.dll", SetLastError = true)]
        private extern static void SystemIdleTimerReset();
        

        /// <summary>
        /// Field order must match the native SYSTEMTIME layout, day of week before day, because it
        /// is passed by reference to CeRunAppAtTime.
        /// </summary>
        private struct SYSTEMTIME
        {
            public ushort wYear;
            public ushort wMonth;
            public ushort wDayOfWeek;
            public ushort wDay;
            public ushort wHour;
            public ushort wMinute;
            public ushort wSecond;
            public ushort wMilliseconds;
        }

        /// <summary>
        /// This overload takes the state name as a number, which lets WakeUp pass 0 instead of a
        /// name.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("Coredll.dll", CharSet = CharSet.Unicode)]
        private static extern void SetSystemPowerState(uint systemState, uint stateFalgs, uint options);

        [DllImport("coredll.dll")]
        private static extern int ShowWindow(IntPtr hWnd, int nCmdShow);
        private const int SW_MINIMIZED = 6;


        [DllImport("coredll.dll", CharSet = CharSet.Auto)]
        public extern static IntPtr SendMessage(IntPtr hWnd, uint Msg, IntPtr wParam, IntPtr lParam);
        private const int HWND_BROADCAST = 0xffff;
        private const int WM_SETTINGCHANGE = 0x1a;



        [System.Runtime.InteropServices.DllImport("Coredll.dll", CharSet = CharSet.Unicode)]
        private extern static void SetSystemPowerState(string psState, int StateFlags, int Options);

        public enum PowerState
        {
            //request full on: screen, keyboard, cpu on
            POWER_STATE_ON = 0x00010000,
            //requestr off: screen, keyboard, cpu (and external power) off
            POWER_STATE_OFF = 0x00020000,
            //crital off: forces system off no notifications sent
            POWER_STATE_CRITICAL = 0x00040000,
            //boot off: forces system off, boot notification sent
            POWER_STATE_BOOT = 0x00080000,
            //idle request: similar to POWER_STATE_OFF but devices in lower power state and system still running
            POWER_STATE_IDLE = 0x00100000,
            //suspend off: suspend resume notification sent, peripheral and cpu power removed
            POWER_STATE_SUSPEND = 0x00200000,
            //unattended mode power state (UPS). Devices in low power state
            POWER_STATE_UNATTENDED = 0x00400000,
            //Factory Reset. Deletes all storages, system partitions. some states are not supported
            POWER_STATE_RESET = 0x00800000,
            //POWER_USER_IDLE
            POWER_STATE_USERIDLE = 0x01000000,   //Backlight can be in a dimmed state when
            //in POWER_STATE_USERIDLE.  In all other states it can't be.
            //Clients may need to explicitly set the brightness when
            //resuming from POWER_STATE_USERIDLE, depending on if the
            //device implements automatic dimming or not.
            POWER_STATE_PASSWORD = 0x10000000
        }

        public enum PowerRequirement
        {
            //name is a device, not a request id
            POWER_NAME = 0x00000001,

            //Transition the device to the requested state immediately
            POWER_FORCE = 0x00001000,
            //dump device information if this device fails
            POWER_DUMPDW = 0x00002000
        }

        public enum PPN_Message
        {
            PPN_REEVALUATESTATE = 0x00000001,
            PPN_POWERCHANGE = 0x00000002,
            PPN_SUSPENDKEYPRESSED = 0x00000004,
            PPN_SUSPENDKEYRELEASED = 0x00000005,
            PPN_APPBUTTONPRESSED = 0x00000006,
            PPN_POWERBUTTONPRESSED = 0x00000004,
            PPN_UNATTENDEDMODE = 0x00000003,
            PPN_OEMBASE = 0x00010000,
        }
        /// <summary>
        /// Reports a power-policy event; Start and FinishCriticalSection send the unattended-mode
        /// message with true and false.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("coredll.dll", CharSet = CharSet.Unicode)]
        private static extern bool PowerPolicyNotify(int dwMessage, bool dwData);


        #endregion

        /// <summary>
        /// Minimize programm
        /// </summary>
        public static void Minimize()
        {
            // Show command 6 minimizes the main window while the program keeps running.
            ShowWindow(System.Diagnostics.Process.GetCurrentProcess().MainWindowHandle, SW_MINIMIZED);
        }

        private static string _devID = "";

        public static void WakeUp()
        {
            // With no state name, the POWER_STATE_ON flag selects the full-on state; resetting the
            // idle timer then delays the next automatic power-down.
            SetSystemPowerState(0, POWER_STATE_ON, 0);
            SystemIdleTimerReset();
        }

        private static LED vibrator = new LED();

        public static void SetStandartAlarm(DateTime wakeuptime)
        {
            RegistryKey key = Registry.LocalMachine.CreateSubKey("\\Software\\Microsoft\\Clock\\0");
            
            DateTime now = DateTime.Now;
            // Only a future time outside the year of DateTime.MaxValue writes the alarm text, day,
            // time and AlarmFlags 1; otherwise only AlarmFlags is written, as 0.
            if ((now.Ticks < wakeuptime.Ticks) && (wakeuptime.Year != DateTime.MaxValue .Year))
            {
                string name = "Touch Alarm (Don't touch!)";

                key.SetValue("AlarmText", name);
                key.SetValue("Len_AlarmText", name.Length);

                // One bit per weekday with Monday as bit 0: % binds tighter than <<, so the shift
                // is (DayOfWeek + 6) % 7, giving 1 for Monday and 64 for Sunday.
                byte day = (byte)(1 << ((byte)wakeuptime.DayOfWeek + 7 - 1 ) % 7);
                key.SetValue("AlarmDays", new byte[] { day }, RegistryValueKind.Binary);

                // Minutes after midnight as two little-endian bytes: 07:30 is 450, stored as 194
                // then 1.
                int time = wakeuptime.Hour * 60 + wakeuptime.Minute;
                byte[] aTime = new byte[2] { (byte)((byte)(time % 256)), (byte)((byte)(time >> 8) % 256)};
                key.SetValue("AlarmTime", aTime, RegistryValueKind.Binary);

                key.SetValue("AlarmFlags", new byte[] { 0x01 }, RegistryValueKind.Binary);
            }
            else
            {
                key.SetValue("AlarmFlags", new byte[] { 0x00 }, RegistryValueKind.Binary);
            }

            // Flush commits the values before the key is closed.
            key.Flush();
            key.Close();
        }

        /// <summary>
        /// Set's standart WinCE alarm. Don't use this for alarming, 'cause System can be wake up
        /// before alarm and set alarm to next time...
        /// </summary>
        /// <param name="wakeuptime">DateTime, when application must start</param>
        public static void SetTimeToRun(DateTime wakeuptime, string programmPath)
        {
            SYSTEMTIME wt = new SYSTEMTIME();

            wt.wYear = (ushort)wakeuptime.Year;
            wt.wMonth = (ushort)wakeuptime.Month;
            wt.wDay = (ushort)wakeuptime.Day;
            wt.wDayOfWeek = (ushort)wakeuptime.DayOfWeek;
            wt.wHour = (ushort)wakeuptime.Hour;
            wt.wMinute = (ushort)wakeuptime.Minute;
            wt.wSecond = (ushort)wakeuptime.Second;
            wt.wMilliseconds = (ushort)wakeuptime.Millisecond;

            // The result is only logged; the caller gets no success flag.
            bool res = CeRunAppAtTime(programmPath, ref wt);

            Loger.WriteToLog("Set wake up time: \"" + programmPath + "\" (" + wakeuptime.ToString() + ")");
            Loger.WriteToLog("Set wake up time is: " + res.ToString());
        }

        /// <summary>
        /// Calculate hash of file
        /// </summary>
        /// <param name="path">Path to file</param>
        /// <returns>Hash-string</returns>
        public static string CalculateHash(string path)
        {
            string md5 = "";

            HashAlgorithm ha = new MD5CryptoServiceProvider();
            FileStream fDest = null;
            // If the file cannot be opened, the exception is logged and null is returned instead
            // of a hash.
            try
            {
                fDest = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.Read);
            }
            catch(Exception ex)
            {
                Loger.WriteToLog(ex);
                return null;
            }
            
            fDest.Position = 0;
            Byte[] b = ha.ComputeHash(fDest);
            fDest.Close();

            // Two hex digits per byte give a 32-character lowercase string.
            for (int i = 0; i < b.Length; i++)
                md5 += b[i].ToString("X2");
            
            return md5.ToLower();
        }

        public static string GetProgrammPath()
        {
            // Folder holding the first module of the running assembly.
            return Path.GetDirectoryName(Assembly.GetExecutingAssembly()
                .GetModules()[0].FullyQualifiedName.ToString());
        }

        #region Device properties

        public static string LocalCountry
        {
            get
            {
                // English name of the region for the current culture's LCID.
                CultureInfo ci = CultureInfo.CurrentCulture; RegionInfo RI = new RegionInfo(ci.LCID);
                return RI.EnglishName;
            }
        }

        public static string DeviceID
        {
            get
            {
                // Computed on first read, then returned from _devID.
                if (string.IsNullOrEmpty(_devID))
                {
                    // Zero-filled 20-byte application data and a 20-byte output buffer; the call
                    // asks for ID version 1.
                    byte[] appdata = new byte[20];
                    int cbappdata = appdata.Length;
                    byte[] deviceOutput = new byte[20];
                    uint outputSize = 20;
                    GetDeviceUniqueID(appdata, cbappdata, 1, deviceOutput, out outputSize);
                    string md5 = "";
                    HashAlgorithm ha = new MD5CryptoServiceProvider();
                    // All 20 output bytes are hashed, whatever size the call reports, and written
                    // as lowercase hex.
                    deviceOutput = ha.ComputeHash(deviceOutput, 0, deviceOutput.Length);

                    for (int i = 0; i < deviceOutput.Length; i++)
                        md5 += deviceOutput[i].ToString("X2");

                    _devID = md5.ToLower();
                }

                return _devID;
            }
        }

        public static string GetMyDocumentsPath()
        {
            return Environment.GetFolderPath(System.Environment.SpecialFolder.Personal);
        }

        public static string GetStorageCard()
        {
            string path = "";

            // Get a reference to the root
            DirectoryInfo root = new DirectoryInfo(@"\");

            // Get all the folders & files in the root

            FileSystemInfo[] folders = root.GetFileSystemInfos();

            // Stops at the first match; returns an empty string when no entry qualifies.
            for (int i = 0; (i < folders.Length) && (string.IsNullOrEmpty(path)); i++)
            {
                // Windows CE shows storage cards in the root as directories with the Temporary
                // attribute; paths containing "bluetooth" or "ftp" are skipped, and a candidate
                // counts only if GetDiskFreeSpaceEx succeeds on it.
                if (
                    ((folders[i].Attributes & FileAttributes.Temporary) 
                        == FileAttributes.Temporary) && 
                    (folders[i].FullName.ToLower().IndexOf("bluetooth") == -1) &&
                    (folders[i].FullName.ToLower().IndexOf("ftp") == -1)
                    )
                {
                    // Any exception while probing a candidate is swallowed and the next entry is
                    // tried.
                    try
                    {
                        long lFree = 0;
                        long lTotal = 0;
                        long lTotalFree = 0;
                        if (GetDiskFreeSpaceEx(folders[i].FullName, ref lFree, ref lTotal, ref lTotalFree))
                        {
                            path = folders[i].FullName;
                        }

                    }
                    catch { }
                }
            }

            return path;
        }

        public static void Vibrate()
        {
            // Passes 40 to VibrateOnce on the shared LED instance.
            vibrator.VibrateOnce(40);
        }
        public static void VibrateOn(int mSec)
        {
            vibrator.Vibrate(mSec);
        }
        public static void VibrateOff()
        {
            // Stops the vibration and also sets the LED status to OFF.
            vibrator.StopVibrate();
            vibrator.SetLedStatus(LED.Status.OFF);
        }
        #endregion
        
        #region PowerControl
        
        /// <summary>
        /// Same value as PowerState.POWER_STATE_ON, typed uint for the SetSystemPowerState overload
        /// used by WakeUp.
        /// </summary>
        public const uint POWER_STATE_ON = 0x10000;

        public static void StartCriticalSection()
        {
            // Enters unattended mode; FinishCriticalSection leaves it by sending false.
            PowerPolicyNotify((int)PPN_Message.PPN_UNATTENDEDMODE, true);
        }

        public static void FinishCriticalSection()
        {
            PowerPolicyNotify((int)PPN_Message.PPN_UNATTENDEDMODE, false);
        }
        #endregion
    }
}
