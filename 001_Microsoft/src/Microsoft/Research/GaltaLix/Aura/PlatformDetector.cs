/*
 * Maps the running operating system to a Platform value. On Windows CE it also asks coredll's
 * SystemParametersInfo for the platform-type string, which tells Pocket PC and Smartphone apart
 * from plain Windows CE.
 */
using System;
using System.Runtime.InteropServices;
using System.Text;

namespace Microsoft.Research.GaltaLix.Aura
{
    /// <summary>
    /// Detects the platform the application is running on.
    /// </summary>
    public class PlatformDetector
    {
        public const uint SPI_GETPLATFORMTYPE = 257;

        [DllImport("coredll.dll")]
        public static extern bool SystemParametersInfo(uint uiAction, uint uiParam, StringBuilder pvParam, uint fWinIni);

        public static Platform GetPlatform()
        {
            switch (Environment.OSVersion.Platform)
            {
                // Only WinCE leaves the switch to reach the native query; any other ID, Unix
                // included, returns at once, and unknown ones give Unknown.
                case PlatformID.WinCE: break;
                case PlatformID.Win32NT: return Platform.Win32NT;
                case PlatformID.Win32S: return Platform.Win32S;
                case PlatformID.Win32Windows: return Platform.Win32Windows;
                default: return Platform.Unknown;
            }

            // On Windows CE the shell reports "PocketPC" or "SmartPhone".
            StringBuilder sb = new StringBuilder(200);
            SystemParametersInfo(SPI_GETPLATFORMTYPE, (uint)sb.Capacity, sb, 0);
            switch (sb.ToString())
            {
                case "PocketPC": return Platform.PocketPC;
                case "SmartPhone": return Platform.Smartphone;
                // Any other text, including an empty buffer the call did not fill, counts as plain
                // Windows CE.
                default: return Platform.WindowsCE;
            }
        }
    }
}
