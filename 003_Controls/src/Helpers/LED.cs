/*
 * Drives the device notification LED through the coredll NLed calls. The constructor counts LEDs
 * once, and SetLedStatus switches the last LED on or off. The blink methods alternate on and off
 * using a half-period kept in _timeout. Vibrate starts a background thread that loops in
 * StartVibrate until StopVibrate clears isVibrate under locker. The Once variants block the
 * calling thread instead of starting one.
 */
using System.Runtime.InteropServices;
using System.Threading;
using Microsoft.WindowsMobile.Status;


namespace Helpers
{
    class LED
    {
        [DllImport("coredll.dll")]
        private static extern bool NLedGetDeviceInfo(uint nID, NLED_COUNT_INFO pOutput);

        [DllImport("coredll.dll")]
        private static extern bool NLedSetDevice(uint nID, NLED_SETTINGS_INFO pOutput);

        private const int NLED_COUNT_INFO_ID = 0;
        private const int NLED_SETTINGS_INFO_ID = 2;

        /// <summary>
        /// Passed by reference to NLedSetDevice, so field order and types follow the native
        /// settings layout. Only LedNum and OffOnBlink are ever set here; the timing fields stay
        /// zero.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        private class NLED_SETTINGS_INFO
        {
            public uint LedNum = 0;
            public uint OffOnBlink = 0;
            public int TotalCycleTime = 0;
            public int OnTime = 0;
            public int OffTime = 0;
            public int MetaCycleOn = 0;
            public int MetaCycleOff = 0;
        }

        [StructLayout(LayoutKind.Sequential)]
        private class NLED_COUNT_INFO
        {
            public int cLeds = 0;
        }

        /// <summary>
        /// Cast straight into OffOnBlink, so this order fixes the codes sent to the device: OFF 0,
        /// ON 1, BLINK 2.
        /// </summary>
        public enum Status
        {
            OFF,    //The LED is off.
            ON,     //The LED is on and does not blink, overriding any previous blink requests.
            BLINK   //Blinking the LED according to the given parameters.
        }
        private Thread th;
        private bool isVibrate;

        private int _ledCount;

        /// <summary>
        /// Half-period in milliseconds shared by all blink methods; Vibrate(int) overwrites it.
        /// </summary>
        private int _timeout = 200;
        
        public LED()
        {
            _ledCount = GetLedCount();
        }

        public void SetLedStatus(Status status)
        {
            NLED_SETTINGS_INFO info = new NLED_SETTINGS_INFO();
            info.OffOnBlink = (uint)status;
            // Targets the highest LED index: a device reporting two LEDs gets LED 1.
            info.LedNum = (uint)(_ledCount - 1);
            NLedSetDevice(NLED_SETTINGS_INFO_ID, info);
        }

        #region 
        private object locker = new object();
        /// <summary>
        /// Each pass lasts two timeouts, 400 ms at the default 200. The flag is checked again under
        /// the lock, so a StopVibrate that lands after the loop test cannot switch the LED on
        /// again. A pass already under way still ends with OFF.
        /// </summary>
        public void StartVibrate()
        {
            while (isVibrate)
            {
                lock (locker)
                {
                    if (isVibrate)
                        SetLedStatus(Status.ON);
                }
                Thread.Sleep(_timeout);
                SetLedStatus(Status.OFF);
                Thread.Sleep(_timeout);
            }
        }

        /// <summary>
        /// Blocks the caller for two timeouts and always ends with the LED off.
        /// </summary>
        public void StartVibrateOnce()
        {
            SetLedStatus(Status.ON);
            Thread.Sleep(_timeout);
            SetLedStatus(Status.OFF);
            Thread.Sleep(_timeout);
        }

        public void StopVibrate()
        {
            lock (locker)
            {
                isVibrate = false;
            }
        }

        public void Vibrate()
        {
            Vibrate(200);
        }
        public void Vibrate(int millisecondsTimeout)
        {
            // The flag and half-period are set before the thread starts, so its first loop test
            // sees them. Each call starts another thread; StopVibrate ends all of them because
            // they share the flag.
            isVibrate = true;
            _timeout = millisecondsTimeout;

            th = new Thread(new ThreadStart(StartVibrate));
            th.IsBackground = true;
            th.Priority = ThreadPriority.Normal;
            th.Start();

            
        }

        /// <summary>
        /// Blocks the caller for millisecondsTimeout and leaves isVibrate set to true afterwards.
        /// </summary>
        public void VibrateOnce(int millisecondsTimeout)
        {
            isVibrate = true;
            lock (locker)
            {
                if (isVibrate)
                    SetLedStatus(Status.ON);
            }
            Thread.Sleep(millisecondsTimeout);
            SetLedStatus(Status.OFF);
        }
        #endregion

        private int GetLedCount()
        {
            int cLeds = 0;
            NLED_COUNT_INFO info = new NLED_COUNT_INFO();
            // A failed query leaves the count at 0.
            if (NLedGetDeviceInfo(NLED_COUNT_INFO_ID, info))
                cLeds = info.cLeds;
            return cLeds;
        }
    }
}
