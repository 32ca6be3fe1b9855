/*
 * Broadcasts a registered window message saying a key was stored, with the product ID as wParam.
 * The message ID is registered on the first Send and cached in a static field.
 */
using System;
using System.Runtime.InteropServices;

namespace Registration.Presenter
{
    public class MessagesSender : Microsoft.WindowsCE.Forms.MessageWindow
    {
        [DllImport("coredll.dll")]
        public static extern uint RegisterWindowMessage(
      string lpString);
        public static IntPtr HWND_BROADCAST = (IntPtr)0xffff;

        private static uint GALRELIN_KEY_STORED = 0;

        public static void Send(int prodID)
        {

            if (GALRELIN_KEY_STORED == 0)
            {
                // The same string yields the same ID in every process, so listeners that register
                // this name receive the broadcast. A zero result leaves the field zero, and
                // registration is retried on the next call.
                GALRELIN_KEY_STORED = RegisterWindowMessage("GALRELIN_KEY_STORED");

            }
            Microsoft.WindowsCE.Forms.Message lm = Microsoft.WindowsCE.Forms.Message.Create(HWND_BROADCAST,
              (int)GALRELIN_KEY_STORED, (IntPtr)prodID, System.IntPtr.Zero);
            // Posted rather than sent, so the call returns without waiting for receivers.
            Microsoft.WindowsCE.Forms.MessageWindow.PostMessage(ref lm);
        }

    }
}
