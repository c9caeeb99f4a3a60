/*
 * Sets the Windows execution state for the calling thread. PreventSleep asks for the system and
 * the display to stay on until AllowSleep clears the request, and on other platforms both calls
 * return without effect.
 */
using System;
using System.Runtime.InteropServices;

namespace SelnoRa.Framework
{
    // Keeps the PC awake during playback; does nothing off Windows.
    public static class SleepUtil
    {
        private const uint ES_CONTINUOUS = 0x80000000, ES_SYSTEM_REQUIRED = 0x1, ES_DISPLAY_REQUIRED = 0x2;

        [DllImport("kernel32.dll")]
        private static extern uint SetThreadExecutionState(uint flags);

        public static void PreventSleep()
        {
            if (Environment.OSVersion.Platform == PlatformID.Win32NT)
                SetThreadExecutionState(ES_CONTINUOUS | ES_SYSTEM_REQUIRED | ES_DISPLAY_REQUIRED);
        }

        public static void AllowSleep()
        {
            // ES_CONTINUOUS alone clears the earlier flags, so the idle timers apply again.
            if (Environment.OSVersion.Platform == PlatformID.Win32NT)
                SetThreadExecutionState(ES_CONTINUOUS);
        }
    }
}
