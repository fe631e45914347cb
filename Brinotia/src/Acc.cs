using System;
using System.Diagnostics;
using System.Runtime.InteropServices;

namespace Brinotia
{
    // Window and screen reader helpers. The user32 calls are mapped to stubs/native by
    // Brinotia.dll.config; the screen reader is absent here, so Say is a plain stand-in that prints
    // what it would say.
    public static class Acc
    {
        [DllImport("user32.dll", EntryPoint = "FindWindow")]
        static extern IntPtr FindWindowNative(string sClass, string sTitle);

        [DllImport("user32.dll")]
        static extern bool SetForegroundWindow(IntPtr h);

        public static int FindWindow(string sClass, string sTitle)
        {
            return FindWindowNative(sClass, sTitle).ToInt32();
        }

        public static bool ForceWindow(int h)
        {
            return SetForegroundWindow(new IntPtr(h));
        }

        public static void Say(string sText)
        {
            Console.WriteLine("Say: " + sText);
        }

        public static bool IsWinEyesActive()
        {
            return Process.GetProcessesByName("WinEyes").Length > 0;
        }
    }
}
