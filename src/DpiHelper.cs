using System;
using System.Runtime.InteropServices;

namespace TalraVan
{
    internal static class DpiHelper
    {
        /// <summary>
        /// These are the Win32 pseudo-handle values for the awareness contexts.
        /// </summary>
        private static readonly IntPtr DPI_AWARENESS_CONTEXT_PER_MONITOR_AWARE_V2 = new IntPtr(-4);
        private static readonly IntPtr DPI_AWARENESS_CONTEXT_SYSTEM_AWARE = new IntPtr(-2);

        [DllImport("user32.dll", SetLastError = true)]
        private static extern IntPtr SetThreadDpiAwarenessContext(IntPtr dpiContext);

        private static bool _initialized;

        /// <summary>
        /// Sets the thread DPI awareness to PER_MONITOR_AWARE_V2 before opening any forms,
        /// falling back to SYSTEM_AWARE when that context is rejected.
        /// Only the calling thread is changed.
        /// </summary>
        internal static void Initialize()
        {
            // Runs once per process, even though only the calling thread is changed; later calls
            // on another thread skip the setup.
            if (_initialized) return;
            _initialized = true;

            try
            {
                // A zero result means the context was rejected, which leads to the fallback.
                if (SetThreadDpiAwarenessContext(DPI_AWARENESS_CONTEXT_PER_MONITOR_AWARE_V2) != IntPtr.Zero)
                    return; // successfully set DPI awareness, no need to fall through
            }
            catch { }

            // Fallback: SYSTEM_AWARE if PerMonitorV2 not supported
            try
            {
                SetThreadDpiAwarenessContext(DPI_AWARENESS_CONTEXT_SYSTEM_AWARE);
            }
            catch
            {
                // No context API on this system - nothing we can do.
            }
        }
    }
}
