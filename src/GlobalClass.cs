/*
 * Holds the process-wide static state and helpers that other classes read and write. Connection
 * fields are filled from Settings.ini by ReadSetting, while the other fields are left for callers
 * to set. lisansayarla turns a numeric license code, a day count and a start date into a display
 * text and a status keyword. apiReadWrite encrypts a query with SirelemeClass, posts it to a fixed
 * HTTPS endpoint, then decrypts the reply and checks that it is JSON, retrying once on failure.
 * generateUser, RastgeleSayi and RasteleHarf share the static Random rnd, and only generateUser
 * creates it.
 */
using System;
using System.Linq;
using System.Text;
using System.Reflection;
using System.IO;
using Newtonsoft.Json.Linq;
using System.Net;
using System.Windows.Forms;
using SolretorCryptLibrary;

namespace BelvaVik
{
    public class GlobalClass
    {
        /// <summary>
        /// apiReadWrite returns "ApiError- Url Gerekli" while this is empty, so it must be set
        /// before any API call is made.
        /// </summary>
        public static String apiurl_value = "";
        public static string musteriverginumarasi = "";
        public static string musteriack = "";
        public static string LisansData = "";
        public static string musterilisansid = "";

        public static string secilenservis = "";
        public static string servislisansid = "";

        public static string secilenterminalid = "";
        public static string secilenterminaladi = "";

        public static string uygulamalisansid = "";

        public static bool servislisans = false;
        public static string servislisans_aciklama = "Bulunamadı";

        public static string BAYI_ID = "0";
        public static string ALTBAYI_ID = "0";
        public static string BAYI_UNVAN = "";

        public static string reglisansanahtar = "";

        public static string LisansErrorStr = "";
        public static string pcconnectionname ="";

        public static bool Net8Proje = false;


        /// <summary>
        /// The block from SqlServer to ObjectPassword is filled by ReadSetting; a key missing from
        /// Settings.ini leaves its field as an empty string.
        /// </summary>
        public static string SqlServer = "";
        public static string SqlUser = "";
        public static string SqlPassword = "";
        public static string LogoDatabase = "";
        public static string LogoFirmaDatabase = "";
        public static string Firma = "";
        public static string Donem = "";
        public static string FirmaNo = "";
        public static string DonemNo = "";
        public static string SolretorDatabase1 = "";
        public static string SolretorDatabase2 = "";
        public static string ObjectFlag = "";
        public static string ObjectUser = "";
        public static string ObjectPassword = "";

        /// <summary>
        /// Returns the folder of the executing assembly, or an empty string if the location cannot
        /// be resolved, so callers get no exception.
        /// </summary>
        public static string ApplicationPath()
        {
            String apppath;
            try
            {
                apppath = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
            }
            catch (System.Exception)
            {
                apppath = "";
            }
            return apppath;
        }

        #region ReadSetting
        /// <summary>
        /// Loads the [Sql] and [obj] sections of Settings.ini, found beside the assembly, into the
        /// static connection fields. It must run before those fields are used, because until then
        /// they hold their empty defaults.
        /// </summary>
        public static void ReadSetting()
        {
            try
            {
                inifile ini = new inifile(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location) + "\\Settings.ini");
                SqlServer = ini.Read("Sql", "server");
                SqlUser = ini.Read("Sql", "sa");
                SqlPassword = ini.Read("Sql", "password");
                LogoDatabase = ini.Read("Sql", "logodatabase");
                LogoFirmaDatabase = ini.Read("Sql", "logofirmadatabase");
                Firma = ini.Read("Sql", "firma");
                Donem = ini.Read("Sql", "donem");
                FirmaNo = ini.Read("Sql", "firmano");
                DonemNo = ini.Read("Sql", "donemno");
                SolretorDatabase1 = ini.Read("Sql", "rstdatabase1");
                SolretorDatabase2 = ini.Read("Sql", "rstdatabase2");
                ObjectFlag = ini.Read("obj", "objflag");
                ObjectUser = ini.Read("obj", "objuser");
                // The key is read exactly as "objpasword", so the ini file must use that spelling
                // or ObjectPassword stays empty.
                ObjectPassword = ini.Read("obj", "objpasword");
            }
            catch (Exception)
            {

            }
        }
        #endregion [ReadSetting]

        public static String GenelData { get; set; }

        #region LisansSure
        /// <summary>
        /// Returns a three-item array: [0] is the display text, [1] is the status keyword and [2]
        /// is always "0". lisans selects the mode: 0 closed, 1 licensed, 2 demo, 3 time-limited, 4
        /// "Bayi Seti".
        /// </summary>
        public static string[] lisansayarla(string lisans, string sure, string tarih)
        {
            string[] retstr = { "", "0", "0" };

            int intLisans = 0;
            int intSure = 0;

            DateTime dtTarih = DateTime.Now;

            // Each parse fails silently to its default: a bad lisans gives 0 (closed), a bad sure
            // gives 0 days, and a bad tarih gives the current moment.
            try
            {
                intLisans = int.Parse(lisans);
            }
            catch { }
            try
            {
                intSure = int.Parse(sure);
            }
            catch { }

            try
            {
                dtTarih = Convert.ToDateTime(tarih);
            }
            catch { }

            // These are the defaults, so any code that is not 1 to 4 also reports closed.
            retstr[0] = "Kapalı";
            retstr[1] = "kapali";

            if (intLisans == 0)
            {
                retstr[0] = "Kapalı";
                retstr[1] = "kapali";
            }
            if (intLisans == 1)
            {
                retstr[0] = "Lisanslı";
                retstr[1] = "lisansli";
            }
            if (intLisans == 2)//Demo
            {
                // The end day is tarih plus sure days, set to 23:59:59. It is rebuilt as a
                // "dd.MM.yyyy" string, so the current culture must parse day.month.year order.
                // Example: tarih 10.03, sure 30 gives an end of 09.04 23:59:59.
                DateTime dtLisans = Convert.ToDateTime(dtTarih.AddDays(intSure).Day.ToString("00") + "." + dtTarih.AddDays(intSure).Month.ToString("00") + "." + dtTarih.AddDays(intSure).Year.ToString() + " 23:59:59");
                DateTime dtSistem = Convert.ToDateTime(DateTime.Now.Day.ToString("00") + "." + DateTime.Now.Month.ToString("00") + "." + DateTime.Now.Year.ToString() + " " + "23:59:59");
                // Both ends sit at 23:59:59, so the difference is whole days. With an end of 09.04
                // and a today of 01.04, kalan is 8, giving "Demo Süresi: 8 Gün Kaldı" and "demo".
                int kalan = (int)(dtLisans - dtSistem).TotalDays;

                // kalan 0 means the end day is today, and that already counts as expired. A
                // negative kalan prints its absolute value, so -3 reads "3 Gün Önce Doldu".
                if (kalan == 0)
                {
                    retstr[0] = "Demo Süresi Doldu";
                    retstr[1] = "suredoldu";
                }
                if (kalan > 0)
                {
                    retstr[0] = "Demo Süresi: " + kalan.ToString() + " Gün Kaldı";
                    retstr[1] = "demo";
                }
                if (kalan < 0)
                {
                    retstr[0] = "Demo Süresi: " + kalan.ToString().Replace("-", "") + " Gün Önce Doldu";
                    retstr[1] = "suredoldu";
                }
            }
            // Mode 3 uses the same day arithmetic as the demo branch, but reports "sureli" while
            // days remain.
            if (intLisans == 3)//Süreli
            {
                DateTime dtLisans = Convert.ToDateTime(dtTarih.AddDays(intSure).Day.ToString("00") + "." + dtTarih.AddDays(intSure).Month.ToString("00") + "." + dtTarih.AddDays(intSure).Year.ToString() + " 23:59:59");
                DateTime dtSistem = Convert.ToDateTime(DateTime.Now.Day.ToString("00") + "." + DateTime.Now.Month.ToString("00") + "." + DateTime.Now.Year.ToString() + " " + "23:59:59");
                int kalan = (int)(dtLisans - dtSistem).TotalDays;

                if (kalan == 0)
                {
                    retstr[0] = "Kullanım Süresi Doldu";
                    retstr[1] = "suredoldu";
                }
                if (kalan > 0)
                {
                    retstr[0] = "Kullanım Süresi: " + kalan.ToString() + " Gün Kaldı";
                    retstr[1] = "sureli";
                }
                if (kalan < 0)
                {
                    retstr[0] = "Kullanım Süresi: " + kalan.ToString().Replace("-", "") + " Gün Önce Doldu";
                    retstr[1] = "suredoldu";
                }
            }
            if (intLisans == 4)//Bayi Seti
            {
                retstr[0] = "Bayi Seti";
                retstr[1] = "Bayi Seti";
            }

            return retstr;
        }
        #endregion  [LisansSure]

        #region ApiReadWrite
        /// <summary>
        /// Encrypts query, POSTs it and returns the decrypted response text. Failures are returned
        /// as a string starting with "ApiError- " rather than thrown, so callers must check for
        /// that prefix.
        /// </summary>
        public static string apiReadWrite(string query)
        {
            string responseFromServer="";
            string errorStr = "";

            try
            {
                // A null apiurl_value throws here; it is logged to apierror.txt in the startup
                // folder and returned as an error.
                if (apiurl_value.Equals(""))
                {
                    return "ApiError- Url Gerekli";
                }
            }
            catch (System.Exception ex)
            {
                File.WriteAllText(Application.StartupPath + "\\apierror.txt", ex.ToString());
                return "ApiError- " + ex.ToString();
            }

            try
            {
                string requrl = "";

                // Encryption uses Rijndael with UTF-8 through SirelemeClass, and the reply is
                // decrypted with the same key and settings, so both must match the server.
                string encquery = SirelemeClass.Sifrele(query, "CRYPT_KEY_PLACEHOLDER", SirelemeClass.Algorithm.Rijndael, SirelemeClass.EncodingType.UTF8);

                WebClient client = new WebClient();
                // These ServicePointManager settings are process-wide, so they also affect every
                // other HTTP call in the application.
                ServicePointManager.Expect100Continue = true;
                ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls | SecurityProtocolType.Tls11 | SecurityProtocolType.Tls12;
                client.Headers.Add("user-agent", "Mozilla/4.0 (compatible; MSIE 6.0; Windows NT 5.2; .NET CLR 1.0.3705;)");
                client.Headers[HttpRequestHeader.ContentType] = "application/x-www-form-urlencoded";

                // The body is form-encoded with an empty key, so the whole ciphertext arrives as a
                // single unnamed value.
                string postData = "=" + encquery;

                string apiUrl = "";
                apiUrl = "https://lisans.example/api/SolretorRestApi";

                requrl = apiUrl;
                string strRset = client.UploadString(requrl, "POST", postData);

                // Double quotes around the reply are removed so that only the ciphertext is
                // decrypted.
                strRset = strRset.Trim(new char[] { '\"' });
                responseFromServer = SirelemeClass.Sifrecoz(strRset, "CRYPT_KEY_PLACEHOLDER", SirelemeClass.Algorithm.Rijndael, SirelemeClass.EncodingType.UTF8);

                // Parsing is used only as a check: a reply that is not valid JSON throws and sends
                // control to the retry.
                JObject jObj = JObject.Parse(responseFromServer);
                
            }
            catch (System.Exception ex)
            {
                errorStr = ex.ToString();
            }

            // The first failure triggers one identical second attempt; only the second failure is
            // reported.
            if(!errorStr.Equals(""))
            {
                try
                {
                    string encquery = SirelemeClass.Sifrele(query, "CRYPT_KEY_PLACEHOLDER", SirelemeClass.Algorithm.Rijndael, SirelemeClass.EncodingType.UTF8);

                    WebClient client = new WebClient();
                    ServicePointManager.Expect100Continue = true;
                    ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls | SecurityProtocolType.Tls11 | SecurityProtocolType.Tls12;
                    client.Headers.Add("user-agent", "Mozilla/4.0 (compatible; MSIE 6.0; Windows NT 5.2; .NET CLR 1.0.3705;)");
                    client.Headers[HttpRequestHeader.ContentType] = "application/x-www-form-urlencoded";

                    string postData = "=" + encquery;

                    string apiUrl = "";
                    apiUrl = "https://lisans.example/api/SolretorRestApi";

                    string requrl = apiUrl;
                    string strRset = client.UploadString(requrl, "POST", postData);

                    strRset = strRset.Trim(new char[] { '\"' });
                    responseFromServer = SirelemeClass.Sifrecoz(strRset, "CRYPT_KEY_PLACEHOLDER", SirelemeClass.Algorithm.Rijndael, SirelemeClass.EncodingType.UTF8);

                    JObject jObj = JObject.Parse(responseFromServer);
                    
                }
                catch (System.Exception ex)
                {
                    // apierror.txt is overwritten, not appended, so it holds only the latest
                    // failure.
                    File.WriteAllText(Application.StartupPath+"\\apierror.txt", ex.ToString());
                    return "ApiError- "+ex.ToString();
                }
            }

            // On success this is the decrypted JSON text. It stays empty only if both attempts
            // produced an empty string without throwing.
            return responseFromServer;
        }
        #endregion [ApiReadWrite]


        #region RandomPass
        /// <summary>
        /// Builds a 10-character value: 4 uppercase letters, a number from 100 to 998, then 3
        /// uppercase letters, for example "QWER512TYU".
        /// </summary>
        public static string generateUser(int pLength)
        {
            // A new Random replaces the shared rnd on each call, which also makes RastgeleSayi and
            // RasteleHarf usable afterwards.
            rnd = new Random();
            var passwordBuilder = new StringBuilder();
            passwordBuilder.Append(RasteleHarf(4, false));
            passwordBuilder.Append(rnd.Next(100, 999));
            passwordBuilder.Append(RasteleHarf(3, false));

            return passwordBuilder.ToString();
        }
        #endregion [RandomPass]

        public GlobalClass()
        {
        }

        /// <summary>
        /// rnd is null until generateUser runs, so calling RastgeleSayi or RasteleHarf first throws
        /// NullReferenceException.
        /// </summary>
        public static Random rnd;

        /// <summary>
        /// max is exclusive, so (1, 10) yields 1 through 9.
        /// </summary>
        public static int RastgeleSayi(int min, int max)
        {
            return rnd.Next(min, max);
        }
        /// <summary>
        /// Returns boyut random letters, lowercase when kucukHarf is true; a boyut of 0 or less
        /// gives an empty string.
        /// </summary>
        public static string RasteleHarf(int boyut, bool kucukHarf)
        {
            string sonuc = "";
            int asciiKod;
            int asciiBaslangic = 65;
            if (kucukHarf)
                asciiBaslangic = 97;
            for (int i = 0; i < boyut; i++)
            {
                // The code range is 65–90 (A–Z) or 97–122 (a–z), because the upper bound of Next
                // is exclusive.
                asciiKod = rnd.Next(asciiBaslangic, asciiBaslangic + 26);
                char karakter = Convert.ToChar(asciiKod);
                sonuc += karakter.ToString();
            }
            return sonuc;
        }
        
    }
}
