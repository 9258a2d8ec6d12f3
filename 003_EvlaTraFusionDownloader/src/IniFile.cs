using System;
using System.Text;

#pragma warning disable 1591

namespace EvlaTra.FusionDownloader
{
    #region INI File Class

    /// <summary>
    /// INI file handling library.
    /// </summary>
    public class IniFile
    {
        private readonly string _filePath;

        #region Constructor

        /// <summary>
        /// IniFile constructor.
        /// </summary>
        /// <param name="iniFilePath">The path to the INI settings file.</param>
        public IniFile(String iniFilePath)
        {
            _filePath = iniFilePath;
        }
        #endregion

        #region Public Methods

        /// <summary>
        /// Writes a string value to an INI file using the given section and value name.
        /// </summary>
        /// <param name="section">The section of the INI file to write to.</param>
        /// <param name="key">The value name in the INI file to write to.</param>
        /// <param name="value">The value to write to the INI file</param>
        public void IniWriteValue(String section, String key, String value)
        {
            // The Win32 call writes straight to the file at _filePath and creates the section and
            // key if they are absent.
            NativeMethods.WritePrivateProfileString(section, key, value, _filePath);
        }

        /// <summary>
        /// Reads a string value from an INI file using the given section and value name.
        /// </summary>
        /// <param name="section">The section of the INI file to read from.</param>
        /// <param name="key">The value name in the INI file to read from.</param>
        public String IniReadValue(String section, String key)
        {
            // The capacity must match the size passed below, so a stored value of 255 characters
            // or more comes back cut to 254.
            var temp = new StringBuilder(255);
            // A missing file, section or key yields the empty default, never null.
            NativeMethods.GetPrivateProfileString(section, key, "", temp, 255, _filePath);
            return temp.ToString();
        }
        #endregion
    }

    #endregion
}
