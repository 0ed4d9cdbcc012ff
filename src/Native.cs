/*
 * Win32 user32 declarations for cursor position, screen-to-client conversion, asynchronous key
 * state and window lookup. KEY_STATE is the high bit GetAsyncKeyState sets while a key is down.
 */
using System;
using System.Runtime.InteropServices;

namespace CGE
{
    public static class Native
    {
        [DllImport("User32.dll")]
        public static extern bool GetCursorPos(out Point lpPoint);
        [DllImport("User32.dll")]
        public static extern short ScreenToClient(IntPtr hwnd, out Point lpPoint);
        [DllImport("User32.dll")]
        public static extern short GetAsyncKeyState(int vKey);
        [DllImport("user32.dll")]
        public static extern IntPtr FindWindow(string lpClassName, string lpWindowName);
        internal const int KEY_STATE = 0x8000;
    }
}
