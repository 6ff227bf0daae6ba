using System;
using System.Runtime.InteropServices;

namespace Branelia.DiagnosticTool.Desktop.Helpers
{
    public static class WebBrowserHelper
    {
        private const int INTERNET_OPTION_SUPPRESS_BEHAVIOR = 81;
        private const int INTERNET_SUPPRESS_COOKIE_PERSIST = 3;

        [DllImport("wininet.dll", SetLastError = true)]
        private static extern bool InternetSetOption(IntPtr hInternet, int dwOption, ref int lpBuffer, int dwBufferLength);

        /// <summary>
        /// Keeps the embedded browser's cookies (the sign-in portal's session) in memory only, so
        /// a later login starts without the former user's session.
        /// </summary>
        public static void SuppressCookiePersistence()
        {
            var option = INTERNET_SUPPRESS_COOKIE_PERSIST;
            InternetSetOption(IntPtr.Zero, INTERNET_OPTION_SUPPRESS_BEHAVIOR, ref option, sizeof(int));
        }
    }
}
