/*
 * Stand-in for the phone SDK assembly Microsoft.WindowsCE.Forms: the message window base class
 * and the message posted to other windows. No program here listens for the posted broadcast, so
 * PostMessage delivers it nowhere.
 */
using System;

namespace Microsoft.WindowsCE.Forms
{
    public struct Message
    {
        public IntPtr HWnd;
        public int Msg;
        public IntPtr WParam;
        public IntPtr LParam;

        public static Message Create(IntPtr hWnd, int msg, IntPtr wparam, IntPtr lparam)
        {
            Message m = new Message();
            m.HWnd = hWnd;
            m.Msg = msg;
            m.WParam = wparam;
            m.LParam = lparam;
            return m;
        }
    }

    public class MessageWindow
    {
        public static void PostMessage(ref Message m)
        {
        }
    }
}
