/*
 * Reports screen geometry as if in portrait orientation and scales sizes written for a VGA layout
 * to the current screen. Width and height are read from the system metrics on each access. The
 * shape class, its name and the size divisor are found on first use and cached for the rest of the
 * process.
 */
using System.Runtime.InteropServices;

namespace Helpers
{
    class ScreenManager
    {
        [DllImport("coredll.dll")]
        private static extern int GetSystemMetrics(uint mtc);

        private const uint SM_CXSCREEN = 0;
        private const uint SM_CYSCREEN = 1;

        /// <summary>
        /// Returns the shorter side whatever the rotation, and ScreenHeight the longer, so a
        /// 320x240 landscape screen reads as width 240, height 320.
        /// </summary>
        public static int ScreenWidht
        {
            get
            {
                if (GetSystemMetrics(SM_CXSCREEN) >= GetSystemMetrics(SM_CYSCREEN))
                {
                    return GetSystemMetrics(SM_CYSCREEN);
                }
                return GetSystemMetrics(SM_CXSCREEN);
            }
        }
        public static int ScreenHeight
        {
            get
            {
                if (GetSystemMetrics(SM_CXSCREEN) >= GetSystemMetrics(SM_CYSCREEN))
                {
                    return GetSystemMetrics(SM_CXSCREEN);
                }
                return GetSystemMetrics(SM_CYSCREEN);
            }
        }

        /// <summary>
        /// 0 means not yet detected; Size fills it through DetectScreen.
        /// </summary>
        private static int multipayer = 0;

        private static ScreenType _DeviceResolution = ScreenType.None;

        private static ScreenTypeName _DeviceResolutionName = ScreenTypeName.NONE;
        public static ScreenTypeName DeviceResolutionName
        {
            get
            {
                if (_DeviceResolutionName != ScreenTypeName.NONE)
                {
                    return _DeviceResolutionName;
                }
                if (DeviceResolution == ScreenType.None)
                {
                    return ScreenTypeName.NONE;
                }
                if (DeviceResolution == ScreenType.Standard)
                {
                    // A width of 240 picks the quarter-size name of each shape; any other width
                    // picks the full-size one.
                    if (ScreenWidht == 240)
                    {
                        _DeviceResolutionName = ScreenTypeName.QVGA;
                    }
                    else
                    {
                        _DeviceResolutionName = ScreenTypeName.VGA;
                    }
                }
                if (DeviceResolution == ScreenType.Wide)
                {
                    if (ScreenWidht == 240)
                    {
                        _DeviceResolutionName = ScreenTypeName.WQVGA;
                    }
                    else
                    {
                        _DeviceResolutionName = ScreenTypeName.WVGA;
                    }
                }
                if (DeviceResolution == ScreenType.Square)
                {
                    if (ScreenWidht == 240)
                    {
                        _DeviceResolutionName = ScreenTypeName.SQVGA;
                    }
                    else
                    {
                        _DeviceResolutionName = ScreenTypeName.SVGA;
                    }
                }

                return _DeviceResolutionName;
            }
        }
        public static ScreenType DeviceResolution
        {
            get
            {
                if (_DeviceResolution != ScreenType.None)
                {
                    return _DeviceResolution;
                }

                _DeviceResolution = ScreenType.Standard;
                // Wide is tested last, so it wins over Square: it applies when height exceeds 1.5
                // times width, e.g. 480x800 gives 720 < 800, while 480x640 (720) and 240x320 (360)
                // stay Standard.
                if (ScreenWidht == ScreenHeight)
                {
                    _DeviceResolution = ScreenType.Square;
                }
                if ((ScreenWidht * 9 / 6) < ScreenHeight)
                {
                    _DeviceResolution = ScreenType.Wide;
                }

                return _DeviceResolution;
            } 
        }

        private static void DetectScreen()
        {
            // Screens whose sides add up to more than 800 keep VGA sizes; smaller ones such as 240
            // + 320 = 560 halve them.
            if (ScreenWidht + ScreenHeight > 800)
            {
                multipayer = 1;
            }
            else
            {  
                multipayer = 2;
            }
        }

        public static int Size(int VGA_Size)
        {
            if (multipayer == 0)
            {
                ScreenManager.DetectScreen();
            }
            // Integer division truncates: with divisor 2, Size(16) is 8 and Size(9) is 4.
            return VGA_Size / multipayer;
        }
    }
}
