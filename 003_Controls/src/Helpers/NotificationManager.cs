/*
 * Finds and removes Windows CE user notifications through coredll. Each notification is matched by
 * the application it launches and by text in its dialog. DeleteAlarmNotification drives
 * UnscheduleApplicationLaunch. That loops over FindApplicationNotification, which reads every
 * notification's header, trigger and user-notification block from an unmanaged buffer, and clears
 * each match until none is left.
 */
using System;
using System.Runtime.InteropServices;

namespace Helpers
{
    class NotificationManager
    {
        #region notify

        [DllImport("coredll.dll", SetLastError = true, EntryPoint = "CeClearUserNotification")]
        private static extern bool CeClearUserNotification(IntPtr hNotification);

        [DllImport("coredll.dll", SetLastError = true, EntryPoint = "CeGetUserNotificationHandles")]
        private static extern bool CeGetUserNotificationHandles(IntPtr[] rghNotifications, int cHandles, out int pcHandlesNeeded);

        [StructLayout(LayoutKind.Sequential)]
        private struct SystemTime
        {
            public ushort wYear;
            public ushort wMonth;
            public ushort wDayOfWeek;
            public ushort wDay;
            public ushort wHour;
            public ushort wMinute;

            public ushort wSecond;

            public ushort wMilliseconds;

            [DllImport("CoreDLL.dll")]
            private static extern int FileTimeToSystemTime(ref long lpFileTime,
            ref SystemTime lpSystemTime);

            [DllImport("CoreDLL.dll")]
            private static extern int FileTimeToLocalFileTime(ref long lpFileTime,
            ref long lpLocalFileTime);

            /// <summary>
            /// ToFileTime gives a UTC file time, and FileTimeToLocalFileTime turns it back into
            /// local time before it is split into fields. The native return values are not checked,
            /// so a failed call leaves zeroed fields.
            /// </summary>
            public static SystemTime FromDateTime(DateTime dateTime)
            {
                long fileTime = dateTime.ToFileTime();
                long localFileTime = 0;
                FileTimeToLocalFileTime(ref fileTime, ref localFileTime);
                SystemTime result = new SystemTime();
                FileTimeToSystemTime(ref localFileTime, ref result);
                return result;
            }

            /// <summary>
            /// Copies the fields directly with no time-zone step. wDayOfWeek follows DayOfWeek,
            /// where Sunday is 0.
            /// </summary>
            public static SystemTime FromDateTime2(DateTime dateTime)
            {
                SystemTime result = new SystemTime();
                result.wYear = (ushort)dateTime.Year;
                result.wMonth = (ushort)dateTime.Month;
                result.wDayOfWeek = (ushort)dateTime.DayOfWeek;
                result.wDay = (ushort)dateTime.Day;
                result.wHour = (ushort)dateTime.Hour;
                result.wMinute = (ushort)dateTime.Minute;
                result.wSecond = (ushort)dateTime.Second;
                result.wMilliseconds = (ushort)dateTime.Millisecond;
                return result;
            }
        }

        /// <summary>
        /// Bit flags that can be combined, such as LED and sound giving 9.
        /// </summary>
        private enum NotificationFlags : int { PUN_LED = 1, PUN_VIBRATE = 2, PUN_DIALOG = 4, PUN_SOUND = 8, PUN_REPEAT = 16, PUN_PRIVATE = 32 };

        [StructLayout(LayoutKind.Sequential)]
        private struct UserNotificationType
        {
            public NotificationFlags ActionFlags;
            public IntPtr pwszDialogTitle;
            public IntPtr pwszDialogText;
            public IntPtr pwszSound;
            public Int32 nMaxSound;
            public Int32 dwReserved;
        }

        private enum NotificationType : int { CNT_EVENT = 1, CNT_TIME = 2, CNT_PERIOD = 3 };

        [StructLayout(LayoutKind.Sequential)]
        private struct UserNotificationTrigger
        {
            public Int32 dwSize;
            public NotificationType dwType;
            public Int32 dwEvent;
            public IntPtr lpszApplication;
            public IntPtr lpszArguments;
            public SystemTime stStartTime;
            public SystemTime stEndTime;
        }

        [StructLayout(LayoutKind.Sequential)]
        private struct UserNotificationInfoHeader
        {
            public IntPtr hNotification;
            public Int32 dwStatus;
            public IntPtr pcent;
            public IntPtr pceun;
        }
        [DllImport("Coredll", SetLastError = false)]
        private static extern bool CeGetUserNotification(
            IntPtr hNotification,
            Int32 cBufferSize,
            out Int32 pcBytesNeeded,
            IntPtr buffer
            );
        /*
         * Summary:
         *  Look through existing notifications and find and deactivate them.
         */

        private static void UnscheduleApplicationLaunch(String application, string dialogText)
        {
            // Each pass searches again from scratch after clearing one match, so the loop ends
            // only when no matching notification is left.
            for (IntPtr notify = FindApplicationNotification(application, dialogText); notify != IntPtr.Zero; notify = FindApplicationNotification(application, dialogText))
            {
                CeClearUserNotification(notify);
            }
        }

        /*
         * Summary:
         *  Look through existing notifications, find any that are launching a specific application
         *  and return its handle.
         */

        private static IntPtr FindApplicationNotification(String application, string dialogText)
        {
            // A first guess of 100 handles. If the system reports more, the array is reallocated
            // to the exact count and filled again.
            IntPtr[] list = new IntPtr[100];
            int pcHandlesNeeded = 0;

            CeGetUserNotificationHandles(list, list.Length, out pcHandlesNeeded);
            if (pcHandlesNeeded > list.Length)
            {
                list = new IntPtr[pcHandlesNeeded];
                CeGetUserNotificationHandles(list, list.Length, out pcHandlesNeeded);
            }

            // Only as many handles as the system reported are read, not the whole array.
            for (int i = 0; i < pcHandlesNeeded; i++)
            {
                IntPtr buffer = IntPtr.Zero;
                IntPtr h = list[i];
                int b = 0;

                // The first call passes a zero size only to learn how many bytes the second call
                // needs.
                CeGetUserNotification(h, 0, out b, buffer);

                buffer = Marshal.AllocHGlobal(b);
                CeGetUserNotification(h, b, out b, buffer);

                UserNotificationInfoHeader infohdr = new UserNotificationInfoHeader();
                UserNotificationType typeinfo = new UserNotificationType();
                UserNotificationTrigger trigger = new UserNotificationTrigger();


                infohdr = (UserNotificationInfoHeader)Marshal.PtrToStructure(buffer, typeof(UserNotificationInfoHeader));
                trigger = (UserNotificationTrigger)Marshal.PtrToStructure(
                infohdr.pcent,
                typeof(UserNotificationTrigger)
                );
                // Without a user-notification block, typeinfo keeps zero pointers, so its dialog
                // strings stay empty and the notification cannot match.
                if (infohdr.pceun != IntPtr.Zero)
                {
                    typeinfo = (UserNotificationType)Marshal.PtrToStructure(infohdr.pceun, typeof(UserNotificationType));
                }

                string dlgTitle = Marshal.PtrToStringUni(typeinfo.pwszDialogTitle);
                string dlgText = Marshal.PtrToStringUni(typeinfo.pwszDialogText);
                string triggerApp = Marshal.PtrToStringUni(trigger.lpszApplication);
                string triggerArgs = Marshal.PtrToStringUni(trigger.lpszArguments);

                // All strings are copied out before the buffer is freed, because the pointers used
                // above were read from it.
                Marshal.FreeHGlobal(buffer);

                // The application is matched case-insensitively as a substring, and the dialog
                // text case-sensitively as a substring. A notification with empty dialog text
                // never matches.
                if (triggerApp != null && triggerApp.ToLower().IndexOf(application.ToLower()) != -1)
                {
                    if (!string.IsNullOrEmpty(dlgText) && dlgText.IndexOf(dialogText) != -1)
                        return h;
                }
            }

            return IntPtr.Zero;
        }
        #endregion

        /// <summary>
        /// Removes every notification that launches the system clock with the alarm marker text in
        /// its dialog.
        /// </summary>
        public static void DeleteAlarmNotification()
        {
                    NotificationManager.UnscheduleApplicationLaunch(@"Windows\clock.exe", "Touch Alarm (Don't touch!)");
        }
    }
}
