/*
 * Decides at startup whether the application may run by asking a license service, then mirrors the
 * answer into public fields, data sets and per-user registry values. LisansStart reads
 * RstServis.ini beside the executable. Connection type "1" hands the work to LisansOnline and
 * copies its results; otherwise the ip and port drive LisansStart_, which posts a templated
 * request through ClientClass and parses the JSON reply. When the service cannot be reached, an
 * encrypted date in the ini file opens a three-day grace window. A newer version named in the
 * reply is downloaded and started, and the current application exits; GEtUpdate and the timer
 * handler are two further routes to a replacement executable.
 */
using System.Data;
using System.Runtime.InteropServices;
using System.Threading;
using System.Text;
using System.Windows.Forms;
using System;
using SolretorCryptLibrary;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json.Linq;
using BelvaVik.Client;


namespace BelvaVik.Lisans
{
    public class LisansClientClass
    {
        #region LISANSDEGISKEN
        /// <summary>
        /// Filled from the ini file by LisansStart and copied onto each ClientClass created here;
        /// WriteipPort writes the same ini keys.
        /// </summary>
        public string ConnectionIp = "";
        public string ConnectionPort = "";

        /// <summary>
        /// Serial read from the SolretorReg registry key under the name held in
        /// SolretorRegKeyValue. It is sent as _serial_ in requests and replaced by the serial the
        /// service returns on success.
        /// </summary>
        string SolretorRegValue = ""; 
        /// <summary>
        /// Registry value name for the serial: the session identity, a space, then UygulamaNo.
        /// Built in LisansStart_.
        /// </summary>
        string SolretorRegKeyValue = ""; 

        /// <summary>
        /// Selects the ClientClass data format in GEtUpdate: "" and "json" give json, "xml" gives
        /// xml, and any other value sets nothing.
        /// </summary>
        public string Datatype = "json";
        /// <summary>
        /// Prefixed to the client name in the session identity (for example "Desktop: PC01") and
        /// sent as _cihazturu_.
        /// </summary>
        public string CihazTuru = "Desktop";
        /// <summary>
        /// Set to the registry serial before the start request and to the returned serial after a
        /// terminalok reply.
        /// </summary>
        public string LisansKey = "";
        public string Firma = "";
        public string ObjectFlag = "";

        /// <summary>
        /// When true, failures open the ip dialog or a message box. When false, LisansStart returns
        /// instead and the caller reads MessageReturn.
        /// </summary>
        public bool MessageShow = true;
        /// <summary>
        /// Text of the last failure or grace-period warning; it is set whether or not a message is
        /// shown.
        /// </summary>
        public string MessageReturn = "";

        /// <summary>
        /// Used to form update file names as UygulamaAdı_version.exe.
        /// </summary>
        public string UygulamaAdı;
        /// <summary>
        /// Sent as _uygulamano_, appended to the registry value name, handed to LisansOnline, and
        /// placed in the downloadupdate request.
        /// </summary>
        public string UygulamaNo;
        /// <summary>
        /// Current version. Its digits, with dots, commas and spaces removed, are compared as a
        /// number with the version the service offers.
        /// </summary>
        public string Versiyon;
        /// <summary>
        /// File name stem for GEtUpdate; when it is empty, GEtUpdate does nothing and returns "".
        /// </summary>
        public string UpdateFlag;
        /// <summary>
        /// Raw values from GetTerminalServerClientNameWTSAPI, which LisansStart and LisansStart_
        /// then reformat in place: the client gets the CihazTuru prefix and the user gets
        /// parentheses.
        /// </summary>
        public string WTSClientName;
        public string WTSDomainName;
        public string WTSUserName;
        /// <summary>
        /// Copied to GlobalClass and to LisansOnline before either path runs.
        /// </summary>
        public bool Net8Proje = false;

        LogCLass LogCLass_ = new LogCLass();
        ClientClass Client_;
        /// <summary>
        /// Used only when the ini connection type is "1".
        /// </summary>
        LisansOnline LisansOnline_ = new LisansOnline();
        /// <summary>
        /// Holds a DataModulList table (NO, ACIKLAMA, AKTIF) filled from the reply's Modul array.
        /// On the LisansOnline path it is replaced by a copy of that class's dataset1.
        /// </summary>
        public DataSet GET_MODULLIST = new DataSet();
        /// <summary>
        /// Holds a DataKullaniciList table (ACIKLAMA, AKTIF) filled from the reply's Kullanici
        /// array.
        /// </summary>
        public DataSet GET_KULLANICILIST = new DataSet();

        /// <summary>
        /// Values from the last item of the reply's Genel array; most of them are also written
        /// under HKCU\software\rpos.
        /// </summary>
        public string GET_VERGINO = "";
        public string GET_MUSTERI = "";
        public string GET_SERVIS = "";
        public string GET_UYGULAMA = "";
        public string GET_VERSIYON = "";
        public string GET_UYGULAMA_SERINO = "";
        public string GET_TERMINAL_SERINO = "";
        public string GET_UYGULAMA_LISANS = "";
        public string GET_TERMINAL_LISANS = "";
        public string GET_TERMINAL = "";
        public string GET_CIHAZACIKLAMASI = "";

        /// <summary>
        /// Values from the last item of the reply's Update array. Update_VERSIYON decides whether a
        /// download happens and names the downloaded file.
        /// </summary>
        string Update_UYGULAMAADI = "";
        string Update_UPDATE = "";
        string Update_VERSIYON = "";
        string Update_URL = "";

        /// <summary>
        /// Once started, it checks every 10 seconds for a downloaded update executable; its Tick
        /// handler is attached in LisansStart.
        /// </summary>
        private System.Windows.Forms.Timer updatetimer = new System.Windows.Forms.Timer();

        #endregion

        /// <summary>
        /// Stores the service address in the Servis section of RstServis.ini beside the executable,
        /// where LisansStart reads it back.
        /// </summary>
        public void WriteipPort(string ConnectionIp_ ,string ConnectionPort_ ) 
        {
            BelvaVik.inifile ipfile = new BelvaVik.inifile(System.IO.Path.GetDirectoryName(Application.ExecutablePath) + @"\RstServis.ini");
            ipfile.Write("Servis", "ConnectionIp", ConnectionIp_);
            ipfile.Write("Servis", "ConnectionPort", ConnectionPort_);
        }


        /// <summary>
        /// Returns true when the application may run. Each loop pass rereads the ini file,
        /// including the pass after the ip dialog closes. Passes end by returning, or by the break
        /// on the LisansOnline path.
        /// </summary>
        public bool LisansStart()
        {
            bool Return = false;

            //*** GÜNCELLEME TIMER ***
            updatetimer.Interval = 10000;
            // This only attaches the handler; the timer is not started here.
            updatetimer.Tick += new EventHandler(timer_Tick);
            //*** GÜNCELLEME TIMER ***

            GetTerminalServerClientNameWTSAPI();
            // Example: client "PC01", domain "DOM" and user "user1" become "Desktop: PC01", "DOM"
            // and "(user1)", stored combined as "DOMDesktop: PC01(user1)". Empty parts stay empty,
            // so no prefix or brackets appear for them.
            WTSClientName = !WTSClientName.Equals("") ? CihazTuru + ": " + WTSClientName : "";
            WTSDomainName = !WTSDomainName.Equals("") ? WTSDomainName.ToString() : "";
            WTSUserName = !WTSUserName.Equals("") ? "(" + WTSUserName + ")" : "";
            GlobalClass.pcconnectionname = WTSDomainName + WTSClientName + WTSUserName;
            try
            {
                // Registry writes are best effort; a failure is swallowed and startup goes on.
                Microsoft.Win32.Registry.SetValue(@"HKEY_CURRENT_USER\software\rpos\", "path", System.IO.Path.GetDirectoryName(Application.ExecutablePath));
            }
            catch { }
            try
            {
                Microsoft.Win32.Registry.SetValue(@"HKEY_CURRENT_USER\software\rpos\", "terminalname", WTSDomainName + WTSClientName + WTSUserName);
            }
            catch { }
            GlobalClass.Net8Proje = Net8Proje;
            while (true)
            {
                inifile ipfile = new inifile(System.IO.Path.GetDirectoryName(Application.ExecutablePath) + @"\RstServis.ini");

                // "1" selects the LisansOnline path; any other value, including a missing key,
                // selects the ip and port path.
                string type = ipfile.Read("Servis", "Connectiontype");
                if (type.Equals("1"))
                {
                    // LisansOnline receives the same application number, version, message mode and
                    // .NET flag as this class.
                    LisansOnline_.UygulamaNo = UygulamaNo;
                    LisansOnline_.Versiyon = Versiyon;
                    LisansOnline_.MessageShow = MessageShow;
                    LisansOnline_.Net8Proje = Net8Proje;
                    var result_ = LisansOnline_.LisansStart();

                    // Both data sets receive a copy of dataset1, so later changes inside
                    // LisansOnline do not reach them.
                    GET_MODULLIST = LisansOnline_.dataset1.Copy();
                    GET_KULLANICILIST = LisansOnline_.dataset1.Copy();

                    GET_VERGINO = LisansOnline_.GET_VERGINO;
                    GET_MUSTERI = LisansOnline_.GET_MUSTERI;
                    GET_SERVIS = LisansOnline_.GET_SERVIS;
                    GET_UYGULAMA = LisansOnline_.GET_UYGULAMA;
                    GET_VERSIYON = LisansOnline_.GET_VERSIYON;
                    GET_UYGULAMA_SERINO = LisansOnline_.GET_UYGULAMA_SERINO;
                    GET_TERMINAL_SERINO = LisansOnline_.GET_TERMINAL_SERINO;
                    GET_UYGULAMA_LISANS = LisansOnline_.GET_UYGULAMA_LISANS;
                    GET_TERMINAL_LISANS = LisansOnline_.GET_TERMINAL_LISANS;
                    GET_TERMINAL = LisansOnline_.GET_TERMINAL;
                    GET_CIHAZACIKLAMASI = LisansOnline_.GET_CIHAZACIKLAMASI;
                    MessageReturn = LisansOnline_.MessageReturn;
                    if (result_ == false)
                        Return = false;
                    else if (result_ == true)
                        Return = true;
                    // Leaves the loop; Return then carries result_ out.
                    break;

                }
                else
                {

                    string ConnectionIp_ = ipfile.Read("Servis", "ConnectionIp");
                    string ConnectionPort_ = ipfile.Read("Servis", "ConnectionPort");

                    // No request can be made without both values. The ip dialog is shown and the
                    // loop rereads the ini file, or, with MessageShow false, false is returned at
                    // once.
                    if (ConnectionIp_.Equals("") || ConnectionPort_.Equals(""))
                    {

                        MessageReturn = "Hata: Lisans Servis Bağlantısı Yapılamadı. Bağlantı ip ve Portunu kontrol ediniz.";
                        if (MessageShow)
                        {
                            ipform ip_ = new ipform();
                            ip_.ShowDialog();
                            ip_.Dispose();
                        }
                        else
                        {
                            return false;
                        }
                    }
                    else
                    {
                        // Kept in the fields that LisansStart_ and GEtUpdate use, and mirrored to
                        // the registry.
                        ConnectionIp = ConnectionIp_;
                        ConnectionPort = ConnectionPort_;
                        try
                        {
                            Microsoft.Win32.Registry.SetValue(@"HKEY_CURRENT_USER\software\rpos\", "ConnectionIp", ConnectionIp);
                        }
                        catch { }
                        try
                        {
                            Microsoft.Win32.Registry.SetValue(@"HKEY_CURRENT_USER\software\rpos\", "ConnectionPort", ConnectionPort);
                        }
                        catch { }
                        // Returns "ok" on a terminalok reply. Otherwise it returns the service's
                        // error key, the text of an exception, or "error" for any other reply.
                        var result = LisansStart_();

                        if (result.Equals("ok"))
                        {
                            // After a successful check the stored value is reset, so the next
                            // failure starts a fresh grace window from its own date.
                            string encrdata_ = SolretorCryptLibrary.SirelemeClass.Sifrele("", "ENCRYPTION_KEY_PLACEHOLDER", SolretorCryptLibrary.SirelemeClass.Algorithm.TripleDES, SolretorCryptLibrary.SirelemeClass.EncodingType.Base64);
                            ipfile.Write("Servis", "ConnectionStr", encrdata_);

                            return true;
                        }
                        else
                        {
                            MessageReturn = "Hata: " + result;
                            string encrdata_ = "";
                            // ConnectionStr holds the encrypted date of the first failed check
                            // since the last success. It is decrypted with the same algorithm, key
                            // and encoding used to write it.
                            string getdata__ = ipfile.Read("Servis", "ConnectionStr");
                            if (!getdata__.Equals(""))
                            {
                                encrdata_ = SolretorCryptLibrary.SirelemeClass.Sifrecoz(getdata__, "ENCRYPTION_KEY_PLACEHOLDER", SolretorCryptLibrary.SirelemeClass.Algorithm.TripleDES, SolretorCryptLibrary.SirelemeClass.EncodingType.Base64);
                            }

                            // No failure recorded yet: today's date is stored as the start of the
                            // grace window, and the application is allowed to run.
                            if (encrdata_.Equals(""))
                            {
                                var tarih_ = DateTime.Now.ToShortDateString();
                                string encrdata__ = SolretorCryptLibrary.SirelemeClass.Sifrele(tarih_, "ENCRYPTION_KEY_PLACEHOLDER", SolretorCryptLibrary.SirelemeClass.Algorithm.TripleDES, SolretorCryptLibrary.SirelemeClass.EncodingType.Base64);
                                ipfile.Write("Servis", "ConnectionStr", encrdata__);

                                return true;
                            }
                            else
                            {
                                //Daha önce çalışmış mı diye kontrol.
                                var tarih_ = DateTime.Parse(encrdata_);

                                // The window ends at 23:59:59 three days after the stored date.
                                // Today is set to 23:59:59 as well, so the difference is whole
                                // days. Example: with stored day D, a check on D+1 gives 2, on D+3
                                // gives 0, and on D+4 gives -1.
                                var finaldate_ = Convert.ToDateTime(tarih_.AddDays(3).Day.ToString("00") + "." + tarih_.AddDays(3).Month.ToString("00") + "." + tarih_.AddDays(3).Year.ToString() + " 23:59:59");
                                var todaydate_ = Convert.ToDateTime(DateTime.Now.Day.ToString("00") + "." + DateTime.Now.Month.ToString("00") + "." + DateTime.Now.Year.ToString() + " 23:59:59");

                                var diff_ = (int)(finaldate_ - todaydate_).TotalDays;

                                // Zero or more days left: the user is warned with the count and
                                // the application runs.
                                if (diff_ > -1)
                                {
                                    MessageReturn = result + Environment.NewLine + " " + diff_.ToString() + " Gün Sonra Programa Giriş Yapılamayacaktır.";
                                    if (MessageShow)
                                    {
                                        MessageBox.Show(result + Environment.NewLine + " " + diff_.ToString() + " Gün Sonra Programa Giriş Yapılamayacaktır.");
                                    }
                                    else
                                        return true;

                                    return true;
                                }
                                // Past the window, the application is refused until a check
                                // succeeds and resets ConnectionStr.
                                if (diff_ < 0)
                                {
                                    MessageReturn = result + Environment.NewLine + @"Lisans Servis 3 Günlük Bağlantı Sorunu için Süresi Doldu. Lisans Servisi Kontrol Edip Tekrar Deneyiniz. ";
                                    if (MessageShow)
                                    {
                                        MessageBox.Show(result + Environment.NewLine + @"Lisans Servis 3 Günlük Bağlantı Sorunu için Süresi Doldu. Lisans Servisi Kontrol Edip Tekrar Deneyiniz. ");
                                    }
                                    else
                                        return false;

                                    return false;
                                }
                                else
                                {
                                    if (MessageShow)
                                    {
                                        ipform ip_ = new ipform();
                                        ip_.ShowDialog();
                                        ip_.Dispose();
                                    }
                                    else
                                    {
                                        return false;
                                    }
                                }
                            }
                        }
                    }
                }
            }

            // Reached only through the break on the LisansOnline path.
            return Return;
        }

        #region LISANSFUNCTIONS
        /// <summary>
        /// Registers this terminal with the service and loads its license data. The two data sets
        /// must have no tables yet, because Tables.Add throws when a table of the same name exists.
        /// Only a terminalok reply yields "ok"; any other outcome yields text that LisansStart
        /// shows after "Hata: ".
        /// </summary>
        string LisansStart_()
        {
            GET_MODULLIST.DataSetName = "List";
            GET_MODULLIST.Tables.Add("DataModulList");
            GET_MODULLIST.Tables["DataModulList"].Columns.Add("NO");
            GET_MODULLIST.Tables["DataModulList"].Columns.Add("ACIKLAMA");
            GET_MODULLIST.Tables["DataModulList"].Columns.Add("AKTIF");


            GET_KULLANICILIST.Tables.Add("DataKullaniciList");
            GET_KULLANICILIST.Tables["DataKullaniciList"].Columns.Add("ACIKLAMA");
            GET_KULLANICILIST.Tables["DataKullaniciList"].Columns.Add("AKTIF");
            // The session values are fetched again before formatting. This replaces the strings
            // LisansStart already formatted, so prefixes and brackets are not applied twice.
            GetTerminalServerClientNameWTSAPI();
            WTSClientName = !WTSClientName.Equals("") ? CihazTuru + ": " + WTSClientName : "";
            WTSDomainName = !WTSDomainName.Equals("") ? WTSDomainName.ToString() : "";
            WTSUserName = !WTSUserName.Equals("") ? "(" + WTSUserName + ")" : "";
            // Example: "DOMDesktop: PC01(user1)" with UygulamaNo "12" gives the value name
            // "DOMDesktop: PC01(user1) 12", so each session and application keeps its own serial.
            SolretorRegKeyValue = WTSDomainName + WTSClientName + WTSUserName + " " + UygulamaNo;
            try
            {
                // Writes the full executable path, replacing the directory that LisansStart stored
                // under the same name.
                Microsoft.Win32.Registry.SetValue(@"HKEY_CURRENT_USER\software\rpos\", "path", Application.ExecutablePath);
            }
            catch { }
            try
            {
                Microsoft.Win32.Registry.SetValue(@"HKEY_CURRENT_USER\software\rpos\", "terminalname", WTSDomainName + WTSClientName + WTSUserName);
            }
            catch { }

            Microsoft.Win32.RegistryKey solretor_key = null;
            try
            {
                // CreateSubKey ensures the key exists; the OpenSubKey that follows reopens it
                // writable.
                solretor_key = Microsoft.Win32.Registry.CurrentUser.CreateSubKey(@"SOFTWARE\SolretorReg");
            }
            catch { }
            try
            {
                solretor_key = Microsoft.Win32.Registry.CurrentUser.OpenSubKey(@"SOFTWARE\SolretorReg", true);
            }
            catch { }
            try
            {
                // When no value exists under this name, GetValue returns null and ToString throws.
                // The exception is swallowed and SolretorRegValue keeps its previous content.
                SolretorRegValue = solretor_key.GetValue(SolretorRegKeyValue).ToString();
            }
            catch { }
            try
            {
                Client_ = new ClientClass();
                Client_.ConnectionIp = ConnectionIp;
                Client_.ConnectionPort = ConnectionPort;
                LisansKey = SolretorRegValue;
                // The request body is a resource template whose placeholders are replaced in turn;
                // controlkey "start" asks for a license check.
                string PostData_ = BelvaVik.Properties.Resources.ResourceManager.GetString("PostData");
                PostData_ = PostData_.Replace("_controlkey_", "start");
                PostData_ = PostData_.Replace("_serial_", SolretorRegValue);
                PostData_ = PostData_.Replace("_clientName_", WTSClientName);
                PostData_ = PostData_.Replace("_domainName_", WTSDomainName);
                PostData_ = PostData_.Replace("_cihazturu_", CihazTuru);
                PostData_ = PostData_.Replace("_username_", WTSUserName);
                PostData_ = PostData_.Replace("_uygulamano_", UygulamaNo);
                PostData_ = PostData_.Replace("_versiyon_", Versiyon);
                PostData_ = PostData_.Replace("_downloadfilename_", UygulamaAdı + "_" + Versiyon + ".exe");
                // PostData sends the request, and the reply text is read from returndata_String
                // afterwards.
                Client_.PostData(PostData_);
                // A reply that is not JSON, or that lacks controlkey, throws and ends in the catch
                // below, which returns the exception text.
                JObject jObj = JObject.Parse(Client_.returndata_String);

                // Any controlkey containing "error" is passed back unchanged as the failure text.
                if (jObj["controlkey"].ToString().IndexOf("error") > -1)
                {
                    return jObj["controlkey"].ToString();
                }

                if (jObj["controlkey"].ToString().IndexOf("terminalok") > -1)
                {
                    SolretorRegValue = jObj["serial"].ToString();
                    LisansKey = jObj["serial"].ToString();
                    string returnjsondata_ = jObj["returnjsondata"].ToString();
                    JObject jObj2_ = JObject.Parse(returnjsondata_);
                    
                    // Each Genel item overwrites the same fields, so with several items the last
                    // one wins.
                    foreach (var item in jObj2_["Genel"])
                    {
                        GET_VERGINO = item["VERGINO"].ToString();
                        GET_MUSTERI = item["MUSTERI"].ToString();
                        GET_SERVIS = item["SERVIS"].ToString();
                        GET_UYGULAMA = item["UYGULAMA"].ToString();
                        GET_VERSIYON = item["VERSIYON"].ToString();
                        GET_UYGULAMA_SERINO = item["UYGULAMA_SERINO"].ToString();
                        GET_TERMINAL_SERINO = item["TERMINAL_SERINO"].ToString();
                        GET_UYGULAMA_LISANS = item["UYGULAMA_LISANS"].ToString();
                        GET_TERMINAL_LISANS = item["TERMINAL_LISANS"].ToString();
                        GET_TERMINAL = item["TERMINAL"].ToString();
                        GET_CIHAZACIKLAMASI = item["CIHAZACIKLAMASI"].ToString();
                      }
                    try
                    {
                        // Mirrors the license details under HKCU\software\rpos. Each write is
                        // independent, and a failing one is skipped.
                        Microsoft.Win32.Registry.SetValue(@"HKEY_CURRENT_USER\software\rpos\", "vergino", GET_VERGINO);
                    }
                    catch { }
                    try
                    {
                        Microsoft.Win32.Registry.SetValue(@"HKEY_CURRENT_USER\software\rpos\", "LisansServis", GET_SERVIS);
                    }
                    catch { }
                    try
                    {
                        Microsoft.Win32.Registry.SetValue(@"HKEY_CURRENT_USER\software\rpos\", "UYGULAMA", GET_UYGULAMA);
                    }
                    catch { }
                    try
                    {
                        Microsoft.Win32.Registry.SetValue(@"HKEY_CURRENT_USER\software\rpos\", "VERSIYON", GET_VERSIYON);
                    }
                    catch { }
                    try
                    {
                        Microsoft.Win32.Registry.SetValue(@"HKEY_CURRENT_USER\software\rpos\", "UYGULAMA_SERINO", GET_UYGULAMA_SERINO);
                    }
                    catch { }
                    try
                    {
                        Microsoft.Win32.Registry.SetValue(@"HKEY_CURRENT_USER\software\rpos\", "TERMINAL_SERINO", GET_TERMINAL_SERINO);
                    }
                    catch { }
                    try
                    {
                        Microsoft.Win32.Registry.SetValue(@"HKEY_CURRENT_USER\software\rpos\", "UYGULAMA_LISANS", GET_UYGULAMA_LISANS);
                    }
                    catch { }
                    try
                    {
                        Microsoft.Win32.Registry.SetValue(@"HKEY_CURRENT_USER\software\rpos\", "TERMINAL_LISANS", GET_TERMINAL_LISANS);
                    }
                    catch { }
                    try
                    {
                        Microsoft.Win32.Registry.SetValue(@"HKEY_CURRENT_USER\software\rpos\", "TERMINAL", GET_TERMINAL);
                    }
                    catch { }
                    try
                    {
                        Microsoft.Win32.Registry.SetValue(@"HKEY_CURRENT_USER\software\rpos\", "UYGULAMA_SERINO", GET_UYGULAMA_SERINO);
                    }
                    catch { }

                    // One row is appended per Modul item to the table built at the top of this
                    // method.
                    foreach (var item in jObj2_["Modul"])
                    {
                        string modullist = item["NO"].ToString();
                        string ACIKLAMA = item["ACIKLAMA"].ToString();
                        string AKTIF = item["AKTIF"].ToString();

                        DataRow row = GET_MODULLIST.Tables["DataModulList"].NewRow();

                        row["NO"] = modullist;
                        row["ACIKLAMA"] = ACIKLAMA;
                        row["AKTIF"] = AKTIF;

                        GET_MODULLIST.Tables["DataModulList"].Rows.Add(row);
                    }

                    foreach (var item in jObj2_["Kullanici"])
                    {
                        string ACIKLAMA = item["ACIKLAMA"].ToString();
                        string AKTIF = item["AKTIF"].ToString();

                        DataRow row = GET_KULLANICILIST.Tables["DataKullaniciList"].NewRow();

                        row["ACIKLAMA"] = ACIKLAMA;
                        row["AKTIF"] = AKTIF;

                        GET_KULLANICILIST.Tables["DataKullaniciList"].Rows.Add(row);
                    }

                    // As with Genel, the last Update item determines the offered update.
                    foreach (var item in jObj2_["Update"])
                    {
                        Update_UYGULAMAADI = item["UYGULAMAADI"].ToString();
                        Update_UPDATE = item["UPDATE"].ToString();
                        Update_VERSIYON = item["VERSIYON"].ToString();
                        Update_URL = item["URL"].ToString();
                    }

                    // Both versions become integers by dropping dots, commas and spaces. For
                    // example, "1.0.5" becomes 105 and "1.0.6" becomes 106, and 105 < 106 triggers
                    // a download. A value that fails to parse stays 0, so an unparsable offered
                    // version never triggers one.
                    long Updateversion = 0;
                    long Cryptversion = 0;
                    try
                    {
                        Updateversion = Convert.ToInt32(Update_VERSIYON.Replace(".", "").Replace(",", "").Replace(" ", ""));
                    }
                    catch { }
                    try
                    {
                        Cryptversion = Convert.ToInt32(Versiyon.Replace(".", "").Replace(",", "").Replace(" ", ""));
                    }
                    catch { }
                    // The offered version becomes part of file paths, so a version containing
                    // characters not allowed in file names is not used.
                    if (Cryptversion < Updateversion && Update_VERSIYON.IndexOfAny(Path.GetInvalidFileNameChars()) < 0)
                    {
                        //*** ESKİ DOSYALARI SİL ***
                        try
                        {
                            // Earlier copies named after the offered version are removed first, so
                            // the existence check below does not mistake one of them for this
                            // download.
                            System.IO.File.Delete(Application.StartupPath + "\\" + UygulamaAdı + "_" + Update_VERSIYON + ".exe.tmp");
                        }
                        catch { }
                        try
                        {
                            System.IO.File.Delete(Application.StartupPath + "\\" + UygulamaAdı + "_" + Update_VERSIYON + ".exe");
                        }
                        catch { }
                        //*** ESKİ DOSYALARI SİL ***

                        //*** YENİ UPDATE İÇİN İNDİR ***
                        string PostData__ = BelvaVik.Properties.Resources.ResourceManager.GetString("PostData");
                        // Same template as the start request, with controlkey "appdownload" and
                        // the new version in the file name.
                        PostData__ = PostData__.Replace("_controlkey_", "appdownload");
                        PostData__ = PostData__.Replace("_serial_", SolretorRegValue);
                        PostData__ = PostData__.Replace("_clientName_", WTSClientName);
                        PostData__ = PostData__.Replace("_domainName_", WTSDomainName);
                        PostData__ = PostData__.Replace("_cihazturu_", CihazTuru);
                        PostData__ = PostData__.Replace("_username_", WTSUserName);
                        PostData__ = PostData__.Replace("_uygulamano_", UygulamaNo);
                        PostData__ = PostData__.Replace("_versiyon_", Versiyon);
                        PostData__ = PostData__.Replace("_downloadfilename_", UygulamaAdı + "_" + Update_VERSIYON + ".exe");
                        // Tells ClientClass the name under which to save the downloaded file.
                        Client_.downloadfilename = UygulamaAdı + "_" + Update_VERSIYON + ".exe";
                        Client_.PostData(PostData__);

                        // "fileend" in the reply marks a finished transfer. Only then, and only if
                        // the file exists, is the new executable started and this application
                        // exited.
                        if (Client_.returndata_String.IndexOf("fileend") > -1)
                        {
                            if (System.IO.File.Exists(Application.StartupPath + "\\" + UygulamaAdı + "_" + Update_VERSIYON + ".exe"))
                            {
                                try
                                {
                                    System.Diagnostics.Process.Start(Application.StartupPath + "\\" + UygulamaAdı + "_" + Update_VERSIYON + ".exe");
                                }
                                catch { }
                                // Exit closes all windows and ExitThread ends this thread's
                                // message loop; the method still returns "ok" afterwards.
                                Application.Exit();
                                Application.ExitThread();
                            }
                        }
                        //*** YENİ UPDATE İÇİN İNDİR ***
                    }
                    // Also returned when no update was offered or the download did not finish.
                    return "ok";
                }
            }
            catch(Exception ex)
            {
                // The full exception text, including the stack trace, becomes the failure message.
                return ex.ToString();
            }
            // Reached when controlkey contains neither "error" nor "terminalok".
            return "error";
        }
        #endregion

        #region UPDATE EKRANI
        /// <summary>
        /// The timer is stopped during the check and restarted only when no file was found, so
        /// polling ends once the executable has been launched.
        /// </summary>
        private void timer_Tick(object sender, EventArgs e)
        {
            updatetimer.Stop();
            long Updateversion = 0;
            try
            {
                // Uses the same digit-only conversion as LisansStart_: "1.0.6" gives 106, and the
                // file looked for is UygulamaAdı_106.exe. A failed parse looks for
                // UygulamaAdı_0.exe.
                Updateversion = Convert.ToInt32(Update_VERSIYON.Replace(".", "").Replace(",", "").Replace(" ", ""));
            }
            catch { }
            if (System.IO.File.Exists(Application.StartupPath + "\\" + UygulamaAdı + "_" + Updateversion.ToString() + ".exe"))
            {
                try
                {
                    System.Diagnostics.Process.Start(Application.StartupPath + "\\" + UygulamaAdı + "_" + Updateversion.ToString() + ".exe");
                }
                catch { }
                Application.Exit();
                Application.ExitThread();
            }
            else
            {
                updatetimer.Start();
            }
        }
        #endregion

        #region GET UPDATE
        /// <summary>
        /// Downloads the executable named by UpdateFlag into the application folder and returns its
        /// full path. It returns "" when UpdateFlag is empty, the client reports an error, or no
        /// bytes arrive. An exception returns its text instead, so not every non-empty result is a
        /// path.
        /// </summary>
        public string GEtUpdate()
        {
            try
            {
                if (!UpdateFlag.Equals(""))
                {
                    try
                    {
                        // The old copy is deleted first. If that fails the error is ignored, and
                        // WriteAllBytes below overwrites the file on a successful download.
                        System.IO.File.Delete(System.IO.Path.GetDirectoryName(Application.ExecutablePath) + @"\" + UpdateFlag + ".exe");
                    }
                    catch (Exception) { }
                    // A new ClientClass is built per call from ConnectionIp and ConnectionPort, so
                    // those must already be set, as LisansStart does.
                    Client_ = new ClientClass();
                    Client_.ConnectionIp = ConnectionIp;
                    Client_.ConnectionPort = ConnectionPort;
                    if (Datatype.Equals(""))
                    {
                        Client_.IslemDataTuru = Islemler.IslemDataTuru.json;
                    }
                    else if (Datatype.Equals("json"))
                    {
                        Client_.IslemDataTuru = Islemler.IslemDataTuru.json;
                    }
                    else if (Datatype.Equals("xml"))
                    {
                        Client_.IslemDataTuru = Islemler.IslemDataTuru.xml;
                    }
                    Client_.IslemTuru = BelvaVik.Islemler.IslemTuru.License;
                    Client_.LogoFisturu = BelvaVik.Islemler.LogoDataObjectType.SATIS_FATURA;
                    LogCLass_.Log("UpdateFlag: ", UpdateFlag);
                    // The request is a '#'-separated string: downloadupdate, UygulamaNo and
                    // UpdateFlag, ending with '#'.
                    Client_.PostData(@"downloadupdate#" + UygulamaNo + "#" + UpdateFlag + @"#");

                    // Any error text from the client ends the call with "".
                    if (!Client_.returndata_StringError.Equals(""))
                    {
                        return "";
                    }
                    LogCLass_.Log("returndata_updateflag: ", Client_.returndata_updateflag.ToString());
                    LogCLass_.Log("returndata_OrjByteLength: ", Client_.returndata_OrjByte.Length.ToString());
                    // Both conditions must hold: the update flag is 1 and the returned byte array
                    // is non-empty.
                    if (!(Client_.returndata_updateflag == 1 && Client_.returndata_OrjByte.Length != 0))
                    {

                        return "";
                    }

                    if (Client_.returndata_updateflag == 1 && Client_.returndata_OrjByte.Length != 0)
                    {
                        System.IO.File.WriteAllBytes(System.IO.Path.GetDirectoryName(Application.ExecutablePath) + @"\" + UpdateFlag + ".exe", Client_.returndata_OrjByte);
                        Client_.returndata_updateflag = 0;
                    }

                    // Confirms the file is on disk before its path is handed back.
                    if (System.IO.File.Exists(System.IO.Path.GetDirectoryName(Application.ExecutablePath) + @"\" + UpdateFlag + ".exe"))
                    {
                        return System.IO.Path.GetDirectoryName(Application.ExecutablePath) + @"\" + UpdateFlag + ".exe";
                    }


                    return "";
                }
                else
                {
                    return "";
                }
            }
            catch (Exception ex)
            {

                return ex.ToString();
            }
        }
        #endregion
        #region PC BİLGİLERİ

        /// <summary>
        /// In the Terminal Services API, IntPtr.Zero as the server handle means the local server,
        /// and session id -1 means the current session.
        /// </summary>
        [DllImport("Wtsapi32.dll", EntryPoint = "WTSQuerySessionInformation")]
        private static extern bool WTSQuerySessionInformation(IntPtr hServer, int sessionId, WTS_INFO_CLASS wtsInfoClass, out IntPtr ppBuffer, out uint pBytesReturned);

        /// <summary>
        /// The native API identifies each class by its position, starting at 0 for
        /// WTSInitialProgram, so members must not be reordered or removed.
        /// </summary>
        private enum WTS_INFO_CLASS
        {
            WTSInitialProgram,
            WTSApplicationName,
            WTSWorkingDirectory,
            WTSOEMId,
            WTSSessionId,
            WTSUserName,
            WTSWinStationName,
            WTSDomainName,
            WTSConnectState,
            WTSClientBuildNumber,
            WTSClientName,
            WTSClientDirectory,
            WTSClientProductId,
            WTSClientHardwareId,
            WTSClientAddress,
            WTSClientDisplay,
            WTSClientProtocolType
        }

        /// <summary>
        /// Queries the current session for each information class and returns the results as "Name:
        /// value" lines. Only the client name, domain name and user name are kept in fields. p is
        /// cleared in each finally so every query starts from a zero pointer.
        /// </summary>
        private string GetTerminalServerClientNameWTSAPI()
        {
            IntPtr p = IntPtr.Zero;
            uint n2;
            string Sonuc = "";
            try
            {
                WTSQuerySessionInformation(IntPtr.Zero, -1, WTS_INFO_CLASS.WTSApplicationName, out p, out n2);
                Sonuc = Sonuc + "WTSApplicationName: " + Marshal.PtrToStringAnsi(p) + Environment.NewLine;
            }
            finally
            {
                p = IntPtr.Zero;
            }
            try
            {
                WTSQuerySessionInformation(IntPtr.Zero, -1, WTS_INFO_CLASS.WTSClientAddress, out p, out n2);
                Sonuc = Sonuc + "WTSClientAddress: " + Marshal.PtrToStringAnsi(p) + Environment.NewLine;
            }
            finally
            {
                p = IntPtr.Zero;
            }
            try
            {
                WTSQuerySessionInformation(IntPtr.Zero, -1, WTS_INFO_CLASS.WTSClientBuildNumber, out p, out n2);
                Sonuc = Sonuc + "WTSClientBuildNumber: " + Marshal.PtrToStringAnsi(p) + Environment.NewLine;
            }
            finally
            {
                p = IntPtr.Zero;
            }
            try
            {
                WTSQuerySessionInformation(IntPtr.Zero, -1, WTS_INFO_CLASS.WTSClientDirectory, out p, out n2);
                Sonuc = Sonuc + "WTSClientDirectory: " + Marshal.PtrToStringAnsi(p) + Environment.NewLine;
            }
            finally
            {
                p = IntPtr.Zero;
            }
            try
            {
                WTSQuerySessionInformation(IntPtr.Zero, -1, WTS_INFO_CLASS.WTSClientDisplay, out p, out n2);
                Sonuc = Sonuc + "WTSClientDisplay: " + Marshal.PtrToStringAnsi(p) + Environment.NewLine;
            }
            finally
            {
                p = IntPtr.Zero;
            }
            try
            {
                WTSQuerySessionInformation(IntPtr.Zero, -1, WTS_INFO_CLASS.WTSClientHardwareId, out p, out n2);
                Sonuc = Sonuc + "WTSClientHardwareId: " + Marshal.PtrToStringAnsi(p) + Environment.NewLine;
            }
            finally
            {
                p = IntPtr.Zero;
            }
            try
            {
                WTSQuerySessionInformation(IntPtr.Zero, -1, WTS_INFO_CLASS.WTSClientName, out p, out n2);
                Sonuc = Sonuc + "WTSClientName: " + Marshal.PtrToStringAnsi(p) + Environment.NewLine;
                // Stores the raw client name, which LisansStart and LisansStart_ then reformat.
                WTSClientName = Marshal.PtrToStringAnsi(p);
            }
            finally
            {
                p = IntPtr.Zero;
            }
            try
            {
                WTSQuerySessionInformation(IntPtr.Zero, -1, WTS_INFO_CLASS.WTSClientProductId, out p, out n2);
                Sonuc = Sonuc + "WTSClientProductId: " + Marshal.PtrToStringAnsi(p) + Environment.NewLine;
            }
            finally
            {
                p = IntPtr.Zero;
            }
            try
            {
                WTSQuerySessionInformation(IntPtr.Zero, -1, WTS_INFO_CLASS.WTSClientProtocolType, out p, out n2);
                Sonuc = Sonuc + "WTSClientProtocolType: " + Marshal.PtrToStringAnsi(p) + Environment.NewLine;
            }
            finally
            {
                p = IntPtr.Zero;
            }
            try
            {
                WTSQuerySessionInformation(IntPtr.Zero, -1, WTS_INFO_CLASS.WTSConnectState, out p, out n2);
                Sonuc = Sonuc + "WTSConnectState: " + Marshal.PtrToStringAnsi(p) + Environment.NewLine;
            }
            finally
            {
                p = IntPtr.Zero;
            }
            try
            {
                WTSQuerySessionInformation(IntPtr.Zero, -1, WTS_INFO_CLASS.WTSDomainName, out p, out n2);
                Sonuc = Sonuc + "WTSDomainName: " + Marshal.PtrToStringAnsi(p) + Environment.NewLine;
                WTSDomainName = Marshal.PtrToStringAnsi(p);
            }
            finally
            {
                p = IntPtr.Zero;
            }
            try
            {
                WTSQuerySessionInformation(IntPtr.Zero, -1, WTS_INFO_CLASS.WTSInitialProgram, out p, out n2);
                Sonuc = Sonuc + "WTSInitialProgram: " + Marshal.PtrToStringAnsi(p) + Environment.NewLine;
            }
            finally
            {
                p = IntPtr.Zero;
            }
            try
            {
                WTSQuerySessionInformation(IntPtr.Zero, -1, WTS_INFO_CLASS.WTSOEMId, out p, out n2);
                Sonuc = Sonuc + "WTSOEMId: " + Marshal.PtrToStringAnsi(p) + Environment.NewLine;
            }
            finally
            {
                p = IntPtr.Zero;
            }
            try
            {
                WTSQuerySessionInformation(IntPtr.Zero, -1, WTS_INFO_CLASS.WTSSessionId, out p, out n2);
                Sonuc = Sonuc + "WTSSessionId: " + Marshal.PtrToStringAnsi(p) + Environment.NewLine;
            }
            finally
            {
                p = IntPtr.Zero;
            }
            try
            {
                WTSQuerySessionInformation(IntPtr.Zero, -1, WTS_INFO_CLASS.WTSUserName, out p, out n2);
                Sonuc = Sonuc + "WTSUserName: " + Marshal.PtrToStringAnsi(p) + Environment.NewLine;
                WTSUserName = Marshal.PtrToStringAnsi(p);
            }
            finally
            {
                p = IntPtr.Zero;
            }
            try
            {
                WTSQuerySessionInformation(IntPtr.Zero, -1, WTS_INFO_CLASS.WTSWinStationName, out p, out n2);
                Sonuc = Sonuc + "WTSWinStationName: " + Marshal.PtrToStringAnsi(p) + Environment.NewLine;
            }
            finally
            {
                p = IntPtr.Zero;
            }
            try
            {
                WTSQuerySessionInformation(IntPtr.Zero, -1, WTS_INFO_CLASS.WTSWorkingDirectory, out p, out n2);
                Sonuc = Sonuc + "WTSWorkingDirectory: " + Marshal.PtrToStringAnsi(p) + Environment.NewLine;
            }
            finally
            {
                p = IntPtr.Zero;
            }
            return Sonuc;
        }
        #endregion
    }
}
