/*
 * Asks the running host to show a help topic by posting a registered window message, with the
 * topic number as wParam, to its main window found by class name. NativeMethods holds the user32
 * imports this uses.
 */
using System;
using System.Runtime.InteropServices;

namespace ScriptManager
{
    class HelpMe
    {
        public HelpMe()
        {
        }

        public void DisplayHelpTopic( int helpTopicId )
        {
            IntPtr hWnd = NativeMethods.FindWindow("ZT11MainWindow", IntPtr.Zero);

            // If no such window exists nothing happens; PostMessage returns without waiting for
            // the topic to open.
            if(hWnd != IntPtr.Zero  )
            {
                uint msg;
                msg = NativeMethods.RegisterWindowMessage("ZoomTextHelpDisplayTopicMessage");
                NativeMethods.PostMessage(hWnd, msg, new IntPtr(helpTopicId), IntPtr.Zero);
            }
        }
    }

    internal class NativeMethods
    {
        [DllImport("user32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        public static extern uint RegisterWindowMessage(string lpString);

        [DllImport("user32.dll", CharSet = CharSet.Unicode)]
        public static extern IntPtr FindWindow(string lpClassName, IntPtr ignoreMe);

        [DllImport("user32.dll")]
        public static extern bool PostMessage(IntPtr hWnd, uint Msg, IntPtr wParam, IntPtr lParam);
    }
}
