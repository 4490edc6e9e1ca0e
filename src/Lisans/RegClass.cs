/*
 * Copies seven public string fields into same-named values under HKEY_CURRENT_USER\software\rpos
 * when regyaz is called; callers set the fields first, and any field left untouched is written as
 * an empty string.
 */
using Microsoft.Win32;

namespace BelvaVik.Lisans
{
    public class RegClass
    {
        public string Logodatabase = "";
        public string Rstdatabase = "";
        public string SqlUser = "";
        public string SqlPasword = "";
        public string SqlServer = "";
        public string Logofirma = "";
        public string Logodonem = "";
        /// <summary>
        /// Each value is written in its own try block, so a write that throws is skipped and the
        /// remaining values are still written; Registry.SetValue creates the key when it is
        /// missing, and nothing is reported back to the caller.
        /// </summary>
        public void regyaz()
        {

            try
            {
                Registry.SetValue(@"HKEY_CURRENT_USER\software\rpos\", "Logodatabase", Logodatabase);
            }
            catch { }
            try
            {
                Registry.SetValue(@"HKEY_CURRENT_USER\software\rpos\", "Rstdatabase", Rstdatabase);
            }
            catch { }
            try
            {
                Registry.SetValue(@"HKEY_CURRENT_USER\software\rpos\", "SqlUser", SqlUser);
            }
            catch { }
            try
            {
                Registry.SetValue(@"HKEY_CURRENT_USER\software\rpos\", "SqlPasword", SqlPasword);
            }
            catch { }
            try
            {
                Registry.SetValue(@"HKEY_CURRENT_USER\software\rpos\", "SqlServer", SqlServer);
            }
            catch { }
            try
            {
                Registry.SetValue(@"HKEY_CURRENT_USER\software\rpos\", "Logofirma", Logofirma);
            }
            catch { }
            try
            {
                Registry.SetValue(@"HKEY_CURRENT_USER\software\rpos\", "Logodonem", Logodonem);
            }
            catch { }


        }
    }
}
