/*
 * Wraps the Win32 private-profile functions to read and write key values in one ini file, whose
 * path is fixed at construction.
 */
using System;
using System.Text;
using System.Runtime.InteropServices;

namespace BelvaVik
{
    class inifile
    {
        public String FilePath
        {
            get { return this.filePath; }
            set { this.filePath = value; }
        }

        /// <summary>
        /// Both functions come from kernel32 through P/Invoke, so this class works only on Windows.
        /// </summary>
        [DllImport("kernel32", EntryPoint = "WritePrivateProfileString")]
        static extern long WritePrivateProfileString(string section, string key, string val, string filePath);

        [DllImport("kernel32", EntryPoint = "GetPrivateProfileString")]
        static extern int GetPrivateProfileString(string section, string key, string def, System.Text.StringBuilder retVal, int size, string filePath);

        private String filePath;
        public inifile(String filePath) { this.filePath = filePath; }
        public void Write(String section, String key, String value)
        {
            // The native return value is ignored, so a failed write is not reported.
            WritePrivateProfileString(section, key, value, this.filePath);
        }
        /// <summary>
        /// Returns the value under [section] key, or "" when the file, section or key is missing,
        /// because "" is passed as the default.
        /// </summary>
        public String Read(String section, String key)
        {
            // The buffer holds 255 characters including the terminator, so values longer than 254
            // characters come back truncated.
            System.Text.StringBuilder retVal = new System.Text.StringBuilder(255);
            GetPrivateProfileString(section, key, "", retVal, 255, this.filePath);
            return retVal.ToString();
        }
    }
}
