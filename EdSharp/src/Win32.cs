/*
 * Imports user32's SetForegroundWindow to bring a window forward by handle.
 */
using System;
using System.Runtime.InteropServices;

namespace EdSharp
{
public static class Win32
{
    [DllImport("user32.dll")]
    public static extern bool SetForegroundWindow(IntPtr hWnd);
}
}
