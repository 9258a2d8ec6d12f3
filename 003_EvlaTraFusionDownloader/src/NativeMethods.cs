/*
 * Declares Windows API functions called through P/Invoke: reading and writing INI-file profile
 * strings, moving a file with options, and destroying an icon handle. The window uses DestroyIcon
 * to free the handle that GetHicon created for the tray icon. MoveFileFlags holds bit values for
 * MoveFileEx that can be combined.
 */
using System.Runtime.InteropServices;
using System.Text;
using System.Security;

namespace EvlaTra.FusionDownloader
{
    internal static class NativeMethods
    {
        [DllImport("kernel32", CharSet = CharSet.Unicode)]
        public static extern int WritePrivateProfileString(string section, string key,
            string val, string filePath);

        [DllImport("kernel32", CharSet = CharSet.Unicode)]
        public static extern int GetPrivateProfileString(string section, string key,
            string def, StringBuilder retVal, int size, string filePath);

        [DllImport("kernel32.dll", CharSet = CharSet.Unicode)]
        internal static extern bool MoveFileEx(string lpExistingFileName,
          string lpNewFileName, MoveFileFlags dwFlags);

        [DllImport("user32.dll")]
        internal static extern bool DestroyIcon(System.IntPtr hIcon);

        internal enum MoveFileFlags
        {
            MOVEFILE_REPLACE_EXISTING = 0x01,
            MOVEFILE_COPY_ALLOWED = 0x02,
            MOVEFILE_DELAY_UNTIL_REBOOT = 0x04,
            MOVEFILE_WRITE_THROUGH = 0x08
        }
    }
}
