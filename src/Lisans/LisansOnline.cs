/*
 * Runs the client side of an online license check against a remote SQL API and reports the result
 * through a bool, MessageReturn, the GET_ fields, dataset1 and shared GlobalClass state.
 * LisansStart loads reference data through Geneldatayukle and finds the customer by tax number,
 * taken from an encrypted local cache or from GlobalClass. It then loops over a chain of
 * registration steps: it adds a missing root customer row, service row or application row, or
 * binds a free terminal slot to this PC. After each write it starts the loop again so the next
 * pass works from fresh server data. Once nothing is missing, it checks the service, application
 * and terminal rows, fills the module and user tables, stores the running version on the server
 * and may open an update dialog.
 */
using Microsoft.Win32;
using Newtonsoft.Json.Linq;
using SolretorCryptLibrary;
using System;
using System.Windows.Forms;
using WebSocket4Net;

namespace BelvaVik.Lisans
{
    /// <summary>
    /// Callers set UygulamaNo, Versiyon, MessageShow and Net8Proje before calling LisansStart, then
    /// read its bool result, MessageReturn, the GET_ fields and dataset1.
    /// </summary>
    class LisansOnline
    {
        /// <summary>
        /// One key serves three uses: decrypting and encrypting the Lisans.solretor cache, and
        /// keying the HMAC that makes every new row's SERINO. A cache written under a different key
        /// is only used if it decrypts to JSON that parses; otherwise the catch around it skips the
        /// cache.
        /// </summary>
        const String GizliAnahtar = "<encryption-key>";

        /// <summary>
        /// The GET_ fields are filled during the run: GET_VERGINO and GET_MUSTERI from the MUSTERI
        /// rows of the general data, the rest in the final validation pass. None is reset, so a
        /// field whose row is not found stays null, or keeps a value from an earlier call.
        /// </summary>
        public String GET_VERGINO;
        public String GET_MUSTERI;
        public String GET_SERVIS;
        public String GET_UYGULAMA;
        public String GET_VERSIYON;
        public String GET_UYGULAMA_SERINO;
        public String GET_TERMINAL_SERINO;
        public String GET_UYGULAMA_LISANS;
        public String GET_TERMINAL_LISANS;
        public String GET_TERMINAL;
        public String GET_CIHAZACIKLAMASI;

        /// <summary>
        /// Compared with the ID column of the application rows and with UYGULAMA_ID of the version
        /// rows; if no row matches, uygulamaid stays empty and every later application filter
        /// fails.
        /// </summary>
        public String UygulamaNo = "";
        /// <summary>
        /// Set from the version row that matches both UygulamaNo and Versiyon, and used only as
        /// VERSIYON_NO in the inserts for a new application and its child rows; it stays empty when
        /// no row matches.
        /// </summary>
        String VersiyonNo = "";
        /// <summary>
        /// Matched exactly against the version ACIKLAMA text, and also turned into a number by
        /// removing dots, commas and spaces, so "2.1.5" becomes 215 for the update comparison.
        /// </summary>
        public String Versiyon = "";

        
        /// <summary>
        /// LisansStart adds its three tables without checking whether they already exist, so it
        /// must run once per instance; a second call throws on the duplicate table name. Only
        /// DataModulList and DataKullaniciList receive rows here.
        /// </summary>
        public System.Data.DataSet dataset1 = new System.Data.DataSet();
        /// <summary>
        /// True means problems appear as message boxes and the customer registration form is shown;
        /// false means the same text goes to MessageReturn and no dialog opens for those cases.
        /// </summary>
        public bool MessageShow = true;
        /// <summary>
        /// Never cleared at the start, so after a true result it can still hold text from
        /// Geneldatayukle or from the no-customer branch.
        /// </summary>
        public String MessageReturn = "";
        public Boolean Net8Proje = false;
        /// <summary>
        /// Filled from the matched application row in the validation pass; the ID is the row that
        /// receives the VERSIYON_NO update. If no application row matches, it stays empty and the
        /// update targets ID ''.
        /// </summary>
        public String gelenLisansversiyonu = "";
        public String gelenLisansversiyonuupdateid = "";
        /// <summary>
        /// Returns true when the general data comes back empty or when every check passes. It
        /// returns false, with the reason in MessageReturn, on the first failed check or write. It
        /// can also ask the application to exit after a successful update download.
        /// </summary>
        public bool LisansStart()
        {
            // Builds the result tables whose column names the validation pass writes into; the
            // columns have no type, so every value is stored as text.
            dataset1.DataSetName = "List";
            dataset1.Tables.Add("DataModulList");
            dataset1.Tables["DataModulList"].Columns.Add("NO");
            dataset1.Tables["DataModulList"].Columns.Add("ACIKLAMA");
            dataset1.Tables["DataModulList"].Columns.Add("AKTIF");
            dataset1.Tables.Add("DataKullaniciList");
            dataset1.Tables["DataKullaniciList"].Columns.Add("ACIKLAMA");
            dataset1.Tables["DataKullaniciList"].Columns.Add("AKTIF");
            dataset1.Tables.Add("DataUygulamaList");
            dataset1.Tables["DataUygulamaList"].Columns.Add("ACIKLAMA");
            dataset1.Tables["DataUygulamaList"].Columns.Add("SERINO");
            dataset1.Tables["DataUygulamaList"].Columns.Add("LISANS");

            try
            {
                // Saves the executable's folder under the current user's registry key; like every
                // registry write here, a failure is ignored and does not stop the check.
                Registry.SetValue("HKEY_CURRENT_USER\\software\\rpos\\", "path", System.IO.Path.GetDirectoryName(Application.ExecutablePath));
            }
            catch { }
            // Each insert or update below ends with continue, so the next pass reloads everything
            // from the server. Only a pass that needs no write reaches the break at the end. A
            // brand-new customer with all auto-create flags set takes five passes: root row,
            // service row, application batch, terminal binding, then validation.
            while(true)
            {
                // The API URL and Net8Proje are pushed into GlobalClass before every pass, because
                // Geneldatayukle and apiReadWrite read them from there.
                GlobalClass.apiurl_value = "http://licensing.example";
                GlobalClass.Net8Proje = Net8Proje;
                Geneldatayukle();
                // Geneldatayukle leaves GenelData empty on any API error or exception, and that
                // case ends the method with true, without any license check.
                if (GlobalClass.GenelData.Equals("")) return true;

                // The cache file is written by the license query further down. Its Table2 lines up
                // with the MUSTERI query, and the tax number comes from the last row there. Any
                // read, decrypt or parse error is swallowed, and the tax number keeps the value
                // GlobalClass already held.
                if(System.IO.File.Exists(System.IO.Path.GetDirectoryName(Application.ExecutablePath) + "\\Lisans.solretor"))
                {
                    try
                    {
                        string filetext = System.IO.File.ReadAllText(System.IO.Path.GetDirectoryName(Application.ExecutablePath) + "\\Lisans.solretor");
                        string newdata = SirelemeClass.Sifrecoz(filetext, GizliAnahtar, SirelemeClass.Algorithm.SHA512, SirelemeClass.EncodingType.Base64);
                        JObject JsonObj = JObject.Parse(newdata);
                        foreach (JToken Item in JsonObj["Table2"])
                        {
                            GlobalClass.musteriverginumarasi = Item["VERGINO"].ToString();
                        }

                        GlobalClass.LisansData = newdata;
                    }
                    catch { }
                }
                // With MessageShow on, the form is shown and the loop restarts whichever button
                // closes it, so it repeats until a tax number appears. With it off, only
                // MessageReturn is set and the run goes on with an empty tax number.
                if (GlobalClass.musteriverginumarasi.ToString().Equals(""))
                {
                    if (MessageShow)
                    {
                        MessageBox.Show("Müşteri Kaydı Yapılması Gerekiyor.!", "Dikkat", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                        musterikayit musterikayitform = new musterikayit();
                        if (musterikayitform.ShowDialog() == DialogResult.Cancel)
                        {
                            musterikayitform.Dispose();
                            continue;
                        }
                        musterikayitform.Dispose();
                        continue;
                    }
                    else
                        MessageReturn = "Müşteri Kaydı Yapılması Gerekiyor.!";
                }
                try { Registry.SetValue("HKEY_CURRENT_USER\\software\\rpos\\", "vergino", GlobalClass.musteriverginumarasi.ToString()); }
                catch { }

                // These locals start empty and stay empty when the general data has no matching
                // row. They feed the filters and inserts below.
                String musteriid = "";
                String musteriunvan = "";
                String uygulamaacik = "";
                String uygulamaid = "";
                String downloadlink = "";
                try
                {
                    JObject JsonObj = JObject.Parse(GlobalClass.GenelData);
                    // Table5 is the MUSTERI result of Geneldatayukle; when several rows share the
                    // tax number, the last one wins.
                    foreach (JToken Item in JsonObj["Table5"])
                    {
                        if (Item["VERGINO"].ToString().Equals(GlobalClass.musteriverginumarasi))
                        {
                            musteriid = Item["ID"].ToString();
                            musteriunvan = Item["UNVAN"].ToString();
                            GET_MUSTERI = Item["UNVAN"].ToString();
                            GET_VERGINO = Item["VERGINO"].ToString();
                        }
                    }
                    try { Registry.SetValue("HKEY_CURRENT_USER\\software\\rpos\\", "musteri_ID", musteriid); }
                    catch { }
                    // Table holds only applications with APFLAG=1, so an application without that
                    // flag is never found and uygulamaid stays empty.
                    foreach (JToken Item in JsonObj["Table"])
                    {
                        if (Item["ID"].ToString().Equals(UygulamaNo))
                        {
                            uygulamaacik = Item["ADI"].ToString();
                            uygulamaid = Item["ID"].ToString();
                            downloadlink = Item["LINK"].ToString();
                        }
                    }
                    try { Registry.SetValue("HKEY_CURRENT_USER\\software\\rpos\\", "uygulamaID", uygulamaid); }
                    catch { }
                    // Table4 is the VERSIYON result. VersiyonNo is found only when Versiyon
                    // matches ACIKLAMA character for character.
                    foreach (JToken Item in JsonObj["Table4"])
                    {
                        if (Item["UYGULAMA_ID"].ToString().Equals(UygulamaNo) && Item["ACIKLAMA"].ToString().Equals(Versiyon))
                        {
                            VersiyonNo = (Item["NO"].ToString());
                            GET_VERSIYON = (Item["ACIKLAMA"].ToString());
                        }
                    }
                }
                catch (Exception ex)
                {
                    MessageReturn = "MusteriLoad" + Environment.NewLine + ex.Message;
                    return false;
                }

                try
                {
                    // Five result sets come back as Table to Table4: the customer's LISANS rows
                    // with names joined in, MODUL, the MUSTERI rows, the root license IDs
                    // (PARENT_ID 0, TIP 0) and VERSIYON. TOP 1 with ORDER BY ID ASC ties every row
                    // to the lowest customer ID with this tax number. SqlTemizle doubles quotes in
                    // the tax number.
                    String sql = "SELECT LSN.*, UYGULAMA=(SELECT ADI FROM Lisans_database..UYGULAMA WHERE ID=LSN.UYGULAMA_ID), VERSIYON=(SELECT TOP 1 ACIKLAMA FROM Lisans_database..VERSIYON WHERE UYGULAMA_ID=LSN.UYGULAMA_ID AND NO=LSN.VERSIYON_NO), BAYI=(SELECT UNVAN FROM Lisans_database..BAYI WHERE ID=LSN.BAYI_ID), ALTBAYI=(SELECT UNVAN FROM Lisans_database..ALTBAYI WHERE ID=LSN.ALTBAYI_ID) FROM Lisans_database..LISANS LSN WHERE LSN.MUSTERI_ID=(SELECT TOP 1 ID FROM Lisans_database..MUSTERI WHERE VERGINO='" + SqlTemizle(GlobalClass.musteriverginumarasi) + "' ORDER BY ID ASC); " +
                    "SELECT UYGULAMA_ID, NO, ACIKLAMA FROM Lisans_database..MODUL; " +
                    "SELECT MUS.*, SEKTOR_ACIKLAMA=(SELECT SEKTOR + '(' + ALTSEKTOR + ')' AS SEKTOR FROM Lisans_database..SEKTOR WHERE ID=MUS.SEKTOR) FROM Lisans_database..MUSTERI MUS WHERE VERGINO='" + SqlTemizle(GlobalClass.musteriverginumarasi) + "'; " +
                    "SELECT ID FROM Lisans_database..LISANS WHERE PARENT_ID =0 AND TIP = 0 AND MUSTERI_ID=(SELECT TOP 1 ID FROM Lisans_database..MUSTERI WHERE VERGINO='" + SqlTemizle(GlobalClass.musteriverginumarasi) + "'); " +
                    "SELECT UYGULAMA_ID, NO, ACIKLAMA,YENILIK,TARIH FROM Lisans_database..VERSIYON;";
                    
                    String data = GlobalClass.apiReadWrite(sql);
                    // Reads report failure with the text ApiError in the response, while writes
                    // further down are checked for Queryerror.
                    if (data.Contains("ApiError"))
                    {
                        MessageReturn = "LisansStart" + Environment.NewLine + data;
                        return false; 
                    }

                    // The response is cached encrypted next to the executable for the next start.
                    // If it does not parse as JSON, nothing is written and LisansData keeps its
                    // previous value, which the scans below then use.
                    try
                    {
                        JObject JsonObj = JObject.Parse(data);
                        String enctext = SirelemeClass.Sifrele(data, GizliAnahtar, SirelemeClass.Algorithm.SHA512, SirelemeClass.EncodingType.Base64);
                        System.IO.File.WriteAllText(System.IO.Path.GetDirectoryName(Application.ExecutablePath) + "\\Lisans.solretor", enctext);
                        GlobalClass.LisansData = data;
                    }
                    catch { }

                    // Reads the service serial from SolretorServis.ini. The loop ends only once
                    // the ini holds a non-empty value, whichever way the selection dialog closes.
                    String servisserinoo = "";
                    while(true)
                    {
                        inifile Ayarlarim;
                        Ayarlarim = new inifile(System.IO.Path.GetDirectoryName(Application.ExecutablePath) + "\\SolretorServis.ini");
                        servisserinoo = Ayarlarim.Read("LisansServis", "value");
                        if (!servisserinoo.Equals("")) break;
                        else
                        {
                            servissecform sses = new servissecform();
                            if (sses.ShowDialog() == DialogResult.Cancel)
                            {
                                sses.Dispose();
                                continue;
                            }
                            else
                            {
                                sses.Dispose();
                                continue;
                            }

                        }
                    }

                    // These are cleared before the scan so that a value from an earlier pass
                    // cannot hide a missing row. musterilisansid is not cleared.
                    GlobalClass.servislisansid = "";
                    GlobalClass.servislisans_aciklama = "";
                    GlobalClass.uygulamalisansid = "";
                    try { Registry.SetValue("HKEY_CURRENT_USER\\software\\rpos\\", "LisansServis", servisserinoo); }
                    catch { }

                    JObject JsonObj_ = JObject.Parse(GlobalClass.LisansData);
                    // A TIP 10 row is this PC's service when its ACK equals the ini serial. A TIP
                    // 20 row is taken for the application here without any GRUP_ID filter, unlike
                    // the final validation pass.
                    foreach (JToken Item in JsonObj_["Table"])
                    {
                        if (Item["TIP"].ToString().Equals("10") && Item["ACK"].ToString().Equals(servisserinoo))
                        {
                            GlobalClass.servislisansid = Item["ID"].ToString();
                            GlobalClass.servislisans = true;
                            GlobalClass.servislisans_aciklama = "";
                            // lisansayarla returns an array whose element 1 is compared with
                            // "suredoldu" and "kapali"; for "suredoldu", element 0 is the text
                            // shown to the user.
                            String[] datalist = GlobalClass.lisansayarla(Item["LISANS"].ToString(), Item["SURE"].ToString(), Item["TARIH"].ToString());
                            if (datalist[1] == "suredoldu")
                            {
                                MessageReturn = "Servis Lisansı Kapalı: " + datalist[0];
                                return false;
                            }
                            if (datalist[1] == "kapali")
                            {
                                MessageReturn = "Servis Lisansı Kapalı: " + Item["KAPAMANEDEN"].ToString();
                                return false;
                            }
                        }
                        if (Item["TIP"].ToString().Equals("20") && Item["UYGULAMA_ID"].ToString().Equals(uygulamaid) && Item["MUSTERI_ID"].ToString().Equals(musteriid))
                        {
                            GlobalClass.uygulamalisansid = Item["ID"].ToString();
                        }
                    }

                    // Table3 holds the root customer rows; the last row's ID wins. If the table is
                    // empty, the value set earlier in GlobalClass remains.
                    foreach (JToken Item in JsonObj_["Table3"])
                    {
                        GlobalClass.musterilisansid = Item["ID"].ToString();
                    }
                    
                    

                    // Builds the date text with two-digit parts: day 5, month 3, hour 9, minute 7
                    // give 05.03, then the four-digit year, then 09:07.
                    String tarih = DateTime.Now.Day.ToString("00") + "." + DateTime.Now.Month.ToString("00") + "." + DateTime.Now.Year.ToString() + " " + DateTime.Now.Hour.ToString("00") + ":" + DateTime.Now.Minute.ToString("00");
                    // The HMAC input is only millisecond, day, month and millisecond again:
                    // millisecond 250 on day 5 of month 3 gives "25053250". Before each new serial
                    // the code sleeps 100 ms so the millisecond changes and rows built in one
                    // batch get different serials.
                    String tekserinumarasi = SirelemeClass.GenerateHash((DateTime.Now.Millisecond.ToString() + DateTime.Now.Day.ToString() + DateTime.Now.Month.ToString() + DateTime.Now.Millisecond.ToString()), GizliAnahtar, SirelemeClass.Algorithm.HMACSHA512, SirelemeClass.EncodingType.Hex);
                    String sqlinsert = "";
                    String terminalismi = GlobalClass.pcconnectionname;
                    // First step of the chain: without a root row, it inserts a TIP 0 row with
                    // PARENT_ID 0, sets its GRUP_ID to its own new ID and restarts the loop.
                    if (GlobalClass.musterilisansid.Equals(""))
                    {
                        sqlinsert += "DECLARE @LISANSID int; INSERT INTO Lisans_database..LISANS (PARENT_ID,TIP,ACK,TARIH,SERINO,LISANS,MUSTERI_ID,UYGULAMA_ID,VERSIYON_NO,BAYI_ID,ALTBAYI_ID,UPDATE_FLAG,KAPAMANEDEN,CIHAZ,GRUP_ID,SERINO2,ACK2,SURE,EX1,EX2,EX3,EX4,EX5,EX6,EX7,EX8,EX9,EX10) VALUES('0', '0', '" + SqlTemizle(musteriunvan) + "', '" + tarih + "', '" + tekserinumarasi + "', '2', '" + musteriid + "', '0', '', '" + GlobalClass.BAYI_ID + "', '" + GlobalClass.ALTBAYI_ID + "', '0', '', '" + SqlTemizle(terminalismi) + "', '0', '', '', '15', '', '', '', '', '', '', '', '', '', ''); SET @LISANSID = SCOPE_IDENTITY(); UPDATE Lisans_database..LISANS SET GRUP_ID=@LISANSID WHERE ID=@LISANSID";

                        String bitti = GlobalClass.apiReadWrite(sqlinsert);
                        // Any response containing Queryerror ends the check with false, naming the
                        // step that failed.
                        if(bitti.IndexOf("Queryerror")>-1)
                        {
                            MessageReturn = "Musteri Kayıt--> " + bitti;
                            return false;
                        }
                        continue;
                    }
                    else if (GlobalClass.servislisansid.Equals(""))
                    {
                        System.Threading.Thread.Sleep(100);
                        tekserinumarasi = SirelemeClass.GenerateHash((DateTime.Now.Millisecond.ToString() + DateTime.Now.Day.ToString() + DateTime.Now.Month.ToString() + DateTime.Now.Millisecond.ToString()), GizliAnahtar, SirelemeClass.Algorithm.HMACSHA512, SirelemeClass.EncodingType.Hex);
                        // The new service serial is also kept in GlobalClass.reglisansanahtar.
                        GlobalClass.reglisansanahtar = tekserinumarasi;
                        sqlinsert = "";
                        sqlinsert += "DECLARE @LISANSID int; ";
                        sqlinsert += "SET @LISANSID = " + GlobalClass.musterilisansid + "; ";
                        sqlinsert += "INSERT INTO Lisans_database..LISANS (PARENT_ID,TIP,ACK,TARIH,SERINO,LISANS,MUSTERI_ID,UYGULAMA_ID,VERSIYON_NO,BAYI_ID,ALTBAYI_ID,UPDATE_FLAG,KAPAMANEDEN,CIHAZ,GRUP_ID,SERINO2,ACK2,SURE,EX1,EX2,EX3,EX4,EX5,EX6,EX7,EX8,EX9,EX10) VALUES(@LISANSID, '10', '" + SqlTemizle(servisserinoo) + "', '" + tarih + "', '" + GlobalClass.reglisansanahtar + "', '2', '" + musteriid + "', '0', '', '" + GlobalClass.BAYI_ID + "', '" + GlobalClass.ALTBAYI_ID + "', '0', '', '" + SqlTemizle(terminalismi) + "',  @LISANSID, '', '', '15', '', '', '', '', '', '', '', '', '', ''); ";

                        String bitti = GlobalClass.apiReadWrite(sqlinsert);
                        if (bitti.IndexOf("Queryerror") > -1)
                        {
                            MessageReturn = "Servis Kayıt--> " + bitti;
                            return false;
                        }
                        continue;
                    }

                    // These auto-create flags default to "0". Only the exact value "1" from the
                    // PARAMETRE rows (Table7) turns one on. A parse error keeps whatever flags
                    // were read before it.
                    String moduloto = "0";
                    String kullaniciotr = "0";
                    String terminalotr = "0";
                    String hizmetotr = "0";
                    String remotr = "0";
                    try
                    {   
                        JObject JsonObj = JObject.Parse(GlobalClass.GenelData);
                        foreach (JToken Item in JsonObj["Table7"])
                        {
                            if (Item["PARAM"].ToString().Equals("olustur_modul"))
                            {
                                moduloto = Item["VALUE"].ToString();
                            }
                            if (Item["PARAM"].ToString().Equals("olustur_kullanici"))
                            {
                                kullaniciotr = Item["VALUE"].ToString();
                            }
                            if (Item["PARAM"].ToString().Equals("olustur_terminal"))
                            {
                                terminalotr = Item["VALUE"].ToString();
                            }
                            if (Item["PARAM"].ToString().Equals("olustur_hizmet"))
                            {
                                hizmetotr = Item["VALUE"].ToString();
                            }
                            if (Item["PARAM"].ToString().Equals("olustur_rem"))
                            {
                                remotr = Item["VALUE"].ToString();
                            }

                        }
                    }
                    catch(Exception )
                    {
                        
                    }

                    // Third step: the application row and all chosen child rows go out as one SQL
                    // batch. The TIP 20 row hangs under the service row, and its new ID in
                    // @UYGULAMAID becomes the PARENT_ID of each child. Every row gets GRUP_ID =
                    // service ID, which the validation pass filters on, and each row is followed
                    // by a LOG entry.
                    if (GlobalClass.uygulamalisansid.Equals(""))
                    {
                        System.Threading.Thread.Sleep(100);
                        tekserinumarasi = SirelemeClass.GenerateHash((DateTime.Now.Millisecond.ToString() + DateTime.Now.Day.ToString() + DateTime.Now.Month.ToString() + DateTime.Now.Millisecond.ToString()), GizliAnahtar, SirelemeClass.Algorithm.HMACSHA512, SirelemeClass.EncodingType.Hex);
                        sqlinsert = "";
                        sqlinsert += "DECLARE @LISANSID int; DECLARE @UYGULAMAID int; ";
                        sqlinsert += "DECLARE @MODULID int; DECLARE @KULLANICIID int; ";
                        sqlinsert += "DECLARE @TERMINALID int; DECLARE @HIZMETID int; ";
                        sqlinsert += "DECLARE @REMID int; ";
                        sqlinsert += "SET @LISANSID = " + GlobalClass.servislisansid + "; ";
                        sqlinsert += "INSERT INTO Lisans_database..LISANS (PARENT_ID,TIP,ACK,TARIH,SERINO,LISANS,MUSTERI_ID,UYGULAMA_ID,VERSIYON_NO,BAYI_ID,ALTBAYI_ID,UPDATE_FLAG,KAPAMANEDEN,CIHAZ,GRUP_ID,SERINO2,ACK2,SURE,EX1,EX2,EX3,EX4,EX5,EX6,EX7,EX8,EX9,EX10) VALUES(@LISANSID, '20', '" + SqlTemizle(uygulamaacik) + "', '" + tarih + "', '" + tekserinumarasi + "', '2', '" + musteriid + "', '" + uygulamaid + "', '" + VersiyonNo + "', '" + GlobalClass.BAYI_ID + "', '" + GlobalClass.ALTBAYI_ID + "', '0', '', '', @LISANSID, '', '', '15', '', '', '', '', '', '', '', '', '', ''); SET @UYGULAMAID = SCOPE_IDENTITY(); ";
                        sqlinsert += "INSERT INTO Lisans_database..LOG (TIP,REF,SERINO,KONU,ALAN,ONCEKI,SIMDIKI,ACIKLAMA,TARIH,KULLANICI_ID,KULLANICI) VALUES('1', @UYGULAMAID, '" + tekserinumarasi + "', 'Yeni Kayıt', 'Uygulama', '', '', '" + SqlTemizle(musteriunvan) + " Müşterisine " + SqlTemizle(uygulamaacik) + " Uygulama Eklendi', '" + tarih + "', '" + 0 + "', 'Online İşlem'); ";
                        if (moduloto == "1")
                        {
                            JObject JsonObj = JObject.Parse(GlobalClass.GenelData);
                            // Table6 is the MODUL list, so one TIP 30 row is made for each module
                            // defined for this application.
                            foreach (JToken Item in JsonObj["Table6"])
                            {
                                if (Item["UYGULAMA_ID"].ToString().Equals(uygulamaid))
                                {
                                    System.Threading.Thread.Sleep(100);
                                    tekserinumarasi = SirelemeClass.GenerateHash((DateTime.Now.Millisecond.ToString() + DateTime.Now.Day.ToString() + DateTime.Now.Month.ToString() + DateTime.Now.Millisecond.ToString()), GizliAnahtar, SirelemeClass.Algorithm.HMACSHA512, SirelemeClass.EncodingType.Hex);
                                    // The module ACK stores the number in parentheses before the
                                    // text: NO 3 with ACIKLAMA "Stok" gives "(3)Stok", which the
                                    // validation pass splits back into NO and ACIKLAMA.
                                    sqlinsert += "INSERT INTO Lisans_database..LISANS (PARENT_ID,TIP,ACK,TARIH,SERINO,LISANS,MUSTERI_ID,UYGULAMA_ID,VERSIYON_NO,BAYI_ID,ALTBAYI_ID,UPDATE_FLAG,KAPAMANEDEN,CIHAZ,GRUP_ID,SERINO2,ACK2,SURE,EX1,EX2,EX3,EX4,EX5,EX6,EX7,EX8,EX9,EX10) VALUES(@UYGULAMAID, '30', '(" + SqlTemizle(Item["NO"].ToString()) + ")" + SqlTemizle(Item["ACIKLAMA"].ToString()) + "', '" + tarih + "', '" + tekserinumarasi + "', '2', '" + musteriid + "', '" + uygulamaid + "', '" + VersiyonNo + "', '" + @GlobalClass.BAYI_ID + "', '" + @GlobalClass.ALTBAYI_ID + "', '0', '', '', @LISANSID, '', '', '15', '', '', '', '', '', '', '', '', '', ''); SET @MODULID = SCOPE_IDENTITY(); ";
                                    sqlinsert += "INSERT INTO Lisans_database..LOG (TIP,REF,SERINO,KONU,ALAN,ONCEKI,SIMDIKI,ACIKLAMA,TARIH,KULLANICI_ID,KULLANICI) VALUES('1', @MODULID, '" + tekserinumarasi + "', 'Yeni Kayıt', 'Modul', '', '', '" + SqlTemizle(musteriunvan) + " Müşterisine " + SqlTemizle(uygulamaacik) + " Uygulamasına (" + SqlTemizle(Item["NO"].ToString()) + ")" + SqlTemizle(Item["ACIKLAMA"].ToString()) + " Modul Eklendi', '" + tarih + "', '" + 0 + "', 'Online İşlem'); ";
                                }
                            }
                        }
                        if (kullaniciotr == "1")
                        {
                            System.Threading.Thread.Sleep(100);
                            tekserinumarasi = SirelemeClass.GenerateHash((DateTime.Now.Millisecond.ToString() + DateTime.Now.Day.ToString() + DateTime.Now.Month.ToString() + DateTime.Now.Millisecond.ToString()), GizliAnahtar, SirelemeClass.Algorithm.HMACSHA512, SirelemeClass.EncodingType.Hex);
                            sqlinsert += "INSERT INTO Lisans_database..LISANS (PARENT_ID,TIP,ACK,TARIH,SERINO,LISANS,MUSTERI_ID,UYGULAMA_ID,VERSIYON_NO,BAYI_ID,ALTBAYI_ID,UPDATE_FLAG,KAPAMANEDEN,CIHAZ,GRUP_ID,SERINO2,ACK2,SURE,EX1,EX2,EX3,EX4,EX5,EX6,EX7,EX8,EX9,EX10) VALUES(@UYGULAMAID, '40', 'Kullanıcı1', '" + tarih + "', '" + tekserinumarasi + "', '2', '" + musteriid + "', '" + uygulamaid + "', '" + VersiyonNo + "', '" + GlobalClass.BAYI_ID + "', '" + GlobalClass.ALTBAYI_ID + "', '0', '', '', @LISANSID, '', '', '15', '', '', '', '', '', '', '', '', '', ''); SET @KULLANICIID = SCOPE_IDENTITY(); ";
                            sqlinsert += "INSERT INTO Lisans_database..LOG (TIP,REF,SERINO,KONU,ALAN,ONCEKI,SIMDIKI,ACIKLAMA,TARIH,KULLANICI_ID,KULLANICI) VALUES('1', @KULLANICIID, '" + tekserinumarasi + "', 'Yeni Kayıt', 'Kullanıcı', '', '', '" + SqlTemizle(musteriunvan) + " Müşterisine " + SqlTemizle(uygulamaacik) + " Uygulamasına Kullanıcı Eklendi', '" + tarih + "', '" + 0 + "', 'Online İşlem'); ";
                        }
                        if (terminalotr == "1")
                        {
                            System.Threading.Thread.Sleep(100);
                            tekserinumarasi = SirelemeClass.GenerateHash((DateTime.Now.Millisecond.ToString() + DateTime.Now.Day.ToString() + DateTime.Now.Month.ToString() + DateTime.Now.Millisecond.ToString()), GizliAnahtar, SirelemeClass.Algorithm.HMACSHA512, SirelemeClass.EncodingType.Hex);
                            // The auto-created terminal gets an empty CIHAZ, so the binding step
                            // on the next pass assigns it to this PC.
                            sqlinsert += "INSERT INTO Lisans_database..LISANS (PARENT_ID,TIP,ACK,TARIH,SERINO,LISANS,MUSTERI_ID,UYGULAMA_ID,VERSIYON_NO,BAYI_ID,ALTBAYI_ID,UPDATE_FLAG,KAPAMANEDEN,CIHAZ,GRUP_ID,SERINO2,ACK2,SURE,EX1,EX2,EX3,EX4,EX5,EX6,EX7,EX8,EX9,EX10) VALUES(@UYGULAMAID, '50', 'Terminal1', '" + tarih + "', '" + tekserinumarasi + "', '2', '" + musteriid + "', '" + uygulamaid + "', '" + VersiyonNo + "', '" + GlobalClass.BAYI_ID + "', '" + GlobalClass.ALTBAYI_ID + "', '0', '', '', @LISANSID, '', '', '15', '', '', '', '', '', '', '', '', '', ''); SET @TERMINALID = SCOPE_IDENTITY(); ";
                            sqlinsert += "INSERT INTO Lisans_database..LOG (TIP,REF,SERINO,KONU,ALAN,ONCEKI,SIMDIKI,ACIKLAMA,TARIH,KULLANICI_ID,KULLANICI) VALUES('1', @TERMINALID, '" + tekserinumarasi + "', 'Yeni Kayıt', 'Terminal', '', '', '" + SqlTemizle(musteriunvan) + " Müşterisine " + SqlTemizle(uygulamaacik) + " Uygulamasına Terminal Eklendi', '" + tarih + "', '" + 0 + "', 'Online İşlem'); ";
                        }
                        if (hizmetotr == "1")
                        {
                            System.Threading.Thread.Sleep(100);
                            tekserinumarasi = SirelemeClass.GenerateHash((DateTime.Now.Millisecond.ToString() + DateTime.Now.Day.ToString() + DateTime.Now.Month.ToString() + DateTime.Now.Millisecond.ToString()), GizliAnahtar, SirelemeClass.Algorithm.HMACSHA512, SirelemeClass.EncodingType.Hex);

                            sqlinsert += "INSERT INTO Lisans_database..LISANS (PARENT_ID,TIP,ACK,TARIH,SERINO,LISANS,MUSTERI_ID,UYGULAMA_ID,VERSIYON_NO,BAYI_ID,ALTBAYI_ID,UPDATE_FLAG,KAPAMANEDEN,CIHAZ,GRUP_ID,SERINO2,ACK2,SURE,EX1,EX2,EX3,EX4,EX5,EX6,EX7,EX8,EX9,EX10) VALUES(@UYGULAMAID, '60', 'Hizmet1', '" + tarih + "', '" + tekserinumarasi + "', '2', '" + musteriid + "', '" + uygulamaid + "', '" + VersiyonNo + "', '" + GlobalClass.BAYI_ID + "', '" + GlobalClass.ALTBAYI_ID + "', '0', '', '', @LISANSID, '', '', '15', '', '', '', '', '', '', '', '', '', ''); SET @HIZMETID = SCOPE_IDENTITY(); ";
                            sqlinsert += "INSERT INTO Lisans_database..LOG (TIP,REF,SERINO,KONU,ALAN,ONCEKI,SIMDIKI,ACIKLAMA,TARIH,KULLANICI_ID,KULLANICI) VALUES('1', @HIZMETID, '" + tekserinumarasi + "', 'Yeni Kayıt', 'Hizmet', '', '', '" + SqlTemizle(musteriunvan) + " Müşterisine " + SqlTemizle(uygulamaacik) + " Uygulamasına Hizmet Eklendi', '" + tarih + "', '" + 0 + "', 'Online İşlem'); ";
                        }

                        if (remotr == "1")
                        {
                            System.Threading.Thread.Sleep(100);
                            tekserinumarasi = SirelemeClass.GenerateHash((DateTime.Now.Millisecond.ToString() + DateTime.Now.Day.ToString() + DateTime.Now.Month.ToString() + DateTime.Now.Millisecond.ToString()), GizliAnahtar, SirelemeClass.Algorithm.HMACSHA512, SirelemeClass.EncodingType.Hex);
                            sqlinsert += "INSERT INTO Lisans_database..LISANS (PARENT_ID,TIP,ACK,TARIH,SERINO,LISANS,MUSTERI_ID,UYGULAMA_ID,VERSIYON_NO,BAYI_ID,ALTBAYI_ID,UPDATE_FLAG,KAPAMANEDEN,CIHAZ,GRUP_ID,SERINO2,ACK2,SURE,EX1,EX2,EX3,EX4,EX5,EX6,EX7,EX8,EX9,EX10) VALUES(@UYGULAMAID, '70', 'Rem1', '" + tarih + "', '" + tekserinumarasi + "', '2', '" + musteriid + "', '" + uygulamaid + "', '" + VersiyonNo + "', '" + GlobalClass.BAYI_ID + "', '" + GlobalClass.ALTBAYI_ID + "', '0', '', '', @LISANSID, '', '', '15', '', '', '', '', '', '', '', '', '', ''); SET @REMID = SCOPE_IDENTITY(); ";
                            sqlinsert += "INSERT INTO Lisans_database..LOG (TIP,REF,SERINO,KONU,ALAN,ONCEKI,SIMDIKI,ACIKLAMA,TARIH,KULLANICI_ID,KULLANICI) VALUES('1', @REMID, '" + tekserinumarasi + "', 'Yeni Kayıt', 'Rem', '', '', '" + SqlTemizle(musteriunvan) + " Müşterisine " + SqlTemizle(uygulamaacik) + " Uygulamasına Rem Eklendi', '" + tarih + "', '" + 0 + "', 'Online İşlem'); ";
                        }

                        // One call runs the whole batch. On Queryerror the check stops with false;
                        // otherwise the loop restarts to read the new rows.
                        String bitti = GlobalClass.apiReadWrite(sqlinsert);
                        if (bitti.IndexOf("Queryerror") > -1)
                        {
                            MessageReturn = "Uygulama Kayıt--> " + bitti;
                            return false;
                        }
                        continue;
                    }

                    // Fourth step: if no TIP 50 row for this application and customer names this
                    // PC in CIHAZ, the first TIP 50 row with an empty CIHAZ is claimed. These two
                    // scans ignore GRUP_ID.
                    String terminalvarmi = "";
                    String updatecihaz = "";
                    JObject JsonObj__ = JObject.Parse(GlobalClass.LisansData);
                    foreach (JToken Item in JsonObj__["Table"])
                    {
                        if (Item["TIP"].ToString().Equals("50") && Item["CIHAZ"].ToString().Equals(GlobalClass.pcconnectionname) && Item["UYGULAMA_ID"].ToString().Equals(uygulamaid) && Item["MUSTERI_ID"].ToString().Equals(musteriid))
                        {
                            terminalvarmi = "1";
                        }
                    }

                    if (terminalvarmi == "")
                    {
                        foreach (JToken Item in JsonObj__["Table"])
                        {
                            if (Item["TIP"].ToString().Equals("50") && Item["CIHAZ"].ToString().Equals("") && Item["UYGULAMA_ID"].ToString().Equals(uygulamaid) && Item["MUSTERI_ID"].ToString().Equals(musteriid))
                            {
                                updatecihaz = Item["ID"].ToString();
                                break;
                            }
                        }

                        // If no free slot exists, nothing is written and validation goes on
                        // without a terminal row, so the GET_TERMINAL fields stay unset.
                        if (updatecihaz != "")
                        {
                            String updateattt = "UPDATE Lisans_database..LISANS SET CIHAZ='" + SqlTemizle(GlobalClass.pcconnectionname) + "' WHERE ID='" + updatecihaz + "' AND UYGULAMA_ID='" + uygulamaid + "'  AND MUSTERI_ID='" + musteriid + "'";

                            String bittii = GlobalClass.apiReadWrite(updateattt);
                            if (bittii.IndexOf("Queryerror") > -1)
                            {
                                MessageReturn = "Uygulama Kayıt--> " + bittii;
                                return false;
                            }
                            // After the slot is claimed, the loop restarts so the validation pass
                            // sees the updated row.
                            continue;

                        }
                    }

                    String data_version_control = "";
                    String uygulamaseriNo = "";
                    
                    // Final validation pass. It runs only when the root, service and application
                    // rows exist and the terminal step made no change.
                    JObject JsonObj2 = JObject.Parse(GlobalClass.LisansData);
                    String tekservisid = "";
                    foreach (JToken Item in JsonObj2["Table"])
                    {
                        // Finds the service row again to record its ID. Only rows whose GRUP_ID
                        // equals this ID are trusted in the next scan, so rows of the customer's
                        // other services are skipped.
                        if (Item["TIP"].ToString().Equals("10") && Item["ACK"].ToString().Equals(servisserinoo))
                        {
                            tekservisid = Item["ID"].ToString();
                            try
                            {
                                Registry.SetValue("HKEY_CURRENT_USER\\software\\rpos\\", "servis_lisansid", Item["ID"].ToString());
                            }
                            catch { }
                            GET_SERVIS = Item["ACK"].ToString();
                            String[] datalist = GlobalClass.lisansayarla(Item["LISANS"].ToString(), Item["SURE"].ToString(), Item["TARIH"].ToString());
                            if (datalist[1] == "suredoldu")
                            {
                                MessageReturn = "Servis Lisansı Kapalı: " + Environment.NewLine + "SeriNo: " + Item["SERINO"].ToString() + Environment.NewLine + datalist[0];
                                return false;
                            }
                            if (datalist[1] == "kapali")
                            {
                                MessageReturn = "Servis Lisansı Kapalı: " + Environment.NewLine + "SeriNo: " + Item["SERINO"].ToString() + Environment.NewLine + Item["KAPAMANEDEN"].ToString();
                                return false;
                            }
                        }
                    }
                    foreach (JToken Item in JsonObj2["Table"])
                    {
                        // The application row supplies EX2, the version the license expects, and
                        // its SERINO. The GET_UYGULAMA fields are set before the status check, so
                        // they are filled even when the method returns false.
                        if (Item["TIP"].ToString().Equals("20") && Item["UYGULAMA_ID"].ToString().Equals(uygulamaid) && Item["MUSTERI_ID"].ToString().Equals(musteriid) && Item["GRUP_ID"].ToString().Equals(tekservisid))
                        {
                            gelenLisansversiyonu = Item["VERSIYON"].ToString();
                            gelenLisansversiyonuupdateid = Item["ID"].ToString();
                            try
                            {
                                Registry.SetValue("HKEY_CURRENT_USER\\software\\rpos\\", "UYGULAMA_SERINO", Item["SERINO"].ToString());
                            }
                            catch { }
                            try
                            {
                                Registry.SetValue("HKEY_CURRENT_USER\\software\\rpos\\", "uygulama_lisansid", Item["ID"].ToString());

                            }
                            catch { }
                            try
                            {
                                Registry.SetValue("HKEY_CURRENT_USER\\software\\rpos\\", "EX2", Item["EX2"].ToString());
                            }
                            catch { }
                            data_version_control = Item["EX2"].ToString();
                            uygulamaseriNo = Item["SERINO"].ToString();
                            String[] datalist = GlobalClass.lisansayarla(Item["LISANS"].ToString(), Item["SURE"].ToString(), Item["TARIH"].ToString());

                            GET_UYGULAMA = Item["ACK"].ToString();
                            GET_UYGULAMA_SERINO = Item["SERINO"].ToString();
                            GET_UYGULAMA_LISANS = datalist[1];

                            if (datalist[1] == "suredoldu")
                            {
                                MessageReturn = "Uygulama Lisansı Kapalı: " + Environment.NewLine + "SeriNo: " + Item["SERINO"].ToString() + Environment.NewLine + datalist[0];
                                return false;
                            }
                            if (datalist[1] == "kapali")
                            {
                                MessageReturn = "Uygulama Lisansı Kapalı: " + Environment.NewLine + "SeriNo: " + Item["SERINO"].ToString() + Environment.NewLine + Item["KAPAMANEDEN"].ToString();
                                return false;
                            }
                        }
                        // The terminal row bound to this PC is checked the same way; a closed or
                        // expired terminal stops the start.
                        if (Item["TIP"].ToString().Equals("50") && Item["CIHAZ"].ToString().Equals(GlobalClass.pcconnectionname) && 
                            Item["UYGULAMA_ID"].ToString().Equals(uygulamaid) && Item["MUSTERI_ID"].ToString().Equals(musteriid) && Item["GRUP_ID"].ToString().Equals(tekservisid))
                        {
                            try
                            {
                                Registry.SetValue("HKEY_CURRENT_USER\\software\\rpos\\", "cihaz_lisansid", Item["ID"].ToString());
                            }
                            catch { }
                            String[] datalist = GlobalClass.lisansayarla(Item["LISANS"].ToString(), Item["SURE"].ToString(), Item["TARIH"].ToString());

                            GET_TERMINAL_SERINO = Item["SERINO"].ToString();
                            GET_TERMINAL_LISANS = datalist[1];
                            GET_TERMINAL = Item["ACK"].ToString();
                            GET_CIHAZACIKLAMASI = Item["CIHAZ"].ToString();

                            if (datalist[1] == "suredoldu")
                            {
                                MessageReturn = "Terminal Lisansı Kapalı: " + Environment.NewLine + "SeriNo: " + Item["SERINO"].ToString() + Environment.NewLine + datalist[0];
                                return false;
                            }
                            if (datalist[1] == "kapali")
                            {
                                MessageReturn = "Terminal Lisansı Kapalı: " + Environment.NewLine + "SeriNo: " + Item["SERINO"].ToString() + Environment.NewLine + Item["KAPAMANEDEN"].ToString();
                                return false;
                            }
                        }
                        // A closed or expired module does not stop the start; it is listed with
                        // AKTIF "false". Splitting "(3)Stok" on ')' gives "(3" and "Stok", so NO
                        // becomes "3". An ACK without ')' throws on index 1, and the catch leaves
                        // ACIKLAMA empty.
                        if (Item["TIP"].ToString().Equals("30") && Item["UYGULAMA_ID"].ToString().Equals(uygulamaid) && Item["MUSTERI_ID"].ToString().Equals(musteriid) && Item["GRUP_ID"].ToString().Equals(tekservisid))
                        {
                            String moduldurum = "true";
                            String[] datalist = GlobalClass.lisansayarla(Item["LISANS"].ToString(), Item["SURE"].ToString(), Item["TARIH"].ToString());
                            if (datalist[1] == "suredoldu")
                            {
                                moduldurum = "false";
                            }
                            else if (datalist[1] == "kapali")
                            {
                                moduldurum = "false";
                            }
                            System.Data.DataRow row = dataset1.Tables["DataModulList"].NewRow();
                            try
                            {
                                row["NO"] = Item["ACK"].ToString().Split(')')[0].Replace("(", "");
                            }
                            catch { }
                            try
                            {
                                row["ACIKLAMA"] = Item["ACK"].ToString().Split(')')[1].Replace("(", "");
                            }
                            catch { }
                            row["AKTIF"] = moduldurum;
                            dataset1.Tables["DataModulList"].Rows.Add(row);
                        }
                        // User rows are listed the same way as modules, with the whole ACK text
                        // and no splitting.
                        if (Item["TIP"].ToString().Equals("40") && Item["UYGULAMA_ID"].ToString().Equals(uygulamaid) && Item["MUSTERI_ID"].ToString().Equals(musteriid) && Item["GRUP_ID"].ToString().Equals(tekservisid))
                        {
                            String kullaniciaktifmi = "true";
                            String[] datalist = GlobalClass.lisansayarla(Item["LISANS"].ToString(), Item["SURE"].ToString(), Item["TARIH"].ToString());
                            if (datalist[1] == "suredoldu")
                            {
                                kullaniciaktifmi = "false";
                            }
                            else if (datalist[1] == "kapali")
                            {
                                kullaniciaktifmi = "false";
                            }
                            System.Data.DataRow row = dataset1.Tables["DataKullaniciList"].NewRow();
                            row["ACIKLAMA"] = Item["ACK"].ToString();
                            row["AKTIF"] = kullaniciaktifmi;
                            dataset1.Tables["DataKullaniciList"].Rows.Add(row);
                        }
                    }
                    int bb = 0;
                    String updateversiyon = "";
                    // Looks up the running version in the VERSIYON result of the license query;
                    // when several rows match, the last one wins. No match ends the check with
                    // false.
                    foreach(JToken Item in JsonObj__["Table4"])
                    {
                        if (Item["UYGULAMA_ID"].ToString().Equals(uygulamaid) && Item["ACIKLAMA"].ToString().Equals(Versiyon))
                        {
                            bb=1;
                            updateversiyon = Item["NO"].ToString();
                        }
                    }

                    if(bb==0)
                    {
                        MessageReturn = "Uygulama versiyonu, versiyon listesinde bulunamadı";
                        return false;
                    }

                    if(bb==1)
                    {
                        // On every successful pass, stores the version number found for the
                        // running version on the matched application row.
                        String updatee = "UPDATE Lisans_database..LISANS SET VERSIYON_NO='" + updateversiyon + "' WHERE ID='" + gelenLisansversiyonuupdateid + "'";
                        String bitt = GlobalClass.apiReadWrite(updatee);
                        if(bitt.IndexOf("Queryerror")>-1)
                        {
                            MessageReturn = "Versiyon Update--> " + bitt;
                            return false;
                        }
                    }

                    // Convert.ToInt32 failures are swallowed and leave 0. Because dots are
                    // removed, "2.1.5" against "2.1.6" compares 215 with 216, so both strings need
                    // the same digit layout for the comparison to mean anything.
                    Int64 ver_lisans = 0;
                    Int64 ver_uygulama = 0;
                    try
                    {
                        ver_lisans = Convert.ToInt32(data_version_control.Replace(".", "").Replace(",", "").Replace(" ", ""));
                    }
                    catch { }
                    try
                    {
                        ver_uygulama = Convert.ToInt32(Versiyon.Replace(".", "").Replace(",", "").Replace(" ", ""));
                    }
                    catch { }
                    // EX2 values "", "yok" and "hayır", in any letter case, turn the update check
                    // off.
                    if (!data_version_control.ToLower().Equals("yok") && !data_version_control.ToLower().Equals("") && !data_version_control.ToLower().Equals("hayır"))
                    {
                        if (ver_uygulama < ver_lisans)
                        {
                            var ff = new Guncellemeindir();
                            ff.downloadlink = downloadlink;
                            ff.EX2 = data_version_control;
                            ff.UYGULAMA = uygulamaacik;
                            // OK calls Application.Exit, which only asks the message loops to
                            // close, so the method still runs on and returns true. Cancel returns
                            // false with the serial and both versions. Any other result goes on as
                            // if no update were due.
                            DialogResult sonuc = ff.ShowDialog();
                            if (sonuc == DialogResult.OK)
                            {
                                ff.Dispose();
                                Application.Exit();
                                Application.ExitThread();
                            }
                            else if (sonuc == DialogResult.Cancel)
                            {
                                ff.Dispose();
                                MessageReturn = "Güncelleme Yapılamadı. Sistem Yöneticinizle İrtabata Geçiniz " + Environment.NewLine + "SeriNo: " + uygulamaseriNo + Environment.NewLine + "Mevcut Versiyon:" + Versiyon + Environment.NewLine + "Güncellenecek Versiyon:" + data_version_control;
                                return false;
                            }
                            ff.Dispose();
                        }
                    }
                }
                catch (Exception ex)
                {
                    // Any exception from the query step to the end of the pass ends the check with
                    // false, and only the stack trace is kept as the message.
                    MessageReturn = ex.StackTrace;
                    return false;
                }
                break;
            }
            return true;
        }

        /// <summary>
        /// Loads the reference data into GlobalClass.GenelData as eight result sets, Table to
        /// Table7: applications with APFLAG=1, BAYI, ALTBAYI, SEKTOR, VERSIYON, MUSTERI, MODUL and
        /// PARAMETRE. LisansStart reads them by these positions. GenelData is cleared first, so any
        /// failure leaves it empty, and LisansStart then returns true.
        /// </summary>
        public void Geneldatayukle()
        {
            GlobalClass.GenelData = "";
            String sql = "SELECT ID,TIP,ADI,ACIKLAMA,LINK FROM Lisans_database..UYGULAMA WHERE APFLAG=1; " +
                "SELECT ID,UNVAN,GSM,KULLANICI,PAROLA FROM Lisans_database..BAYI; " +
                "SELECT ID,BAYI_ID,UNVAN,GSM,KULLANICI,PAROLA FROM Lisans_database..ALTBAYI; " +
                "SELECT ID,SEKTOR,ALTSEKTOR,ACIKLAMA FROM Lisans_database..SEKTOR;" +
                "SELECT UYGULAMA_ID,NO,ACIKLAMA FROM Lisans_database..VERSIYON; " +
                "SELECT ID,KOD,UNVAN,YETKILI,VERGINO,VERGIDAIRESI,TEL,GSM,EMAIL,IL,ILCE,ADRES,WEB,SEKTOR FROM Lisans_database..MUSTERI; " +
                "SELECT UYGULAMA_ID, NO, ACIKLAMA FROM Lisans_database..MODUL; " +
                "SELECT PARAM, VALUE FROM Lisans_database..PARAMETRE; ";

            try
            {
                String data = GlobalClass.apiReadWrite(sql);
                // With MessageShow on, the error is only shown in a box and MessageReturn is not
                // set; with it off, the text goes to MessageReturn.
                if (data.Contains("ApiError"))
                {
                    if (MessageShow)
                    {
                        System.Windows.Forms.MessageBox.Show("Genel Data Yüklenemedi Lisans Url'yi Kontrol Ediniz" + System.Environment.NewLine + data, "Dikkat", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);
                    }
                    else
                    {
                        MessageReturn = "Genel Data Yüklenemedi Lisans Url'yi Kontrol Ediniz" + Environment.NewLine + data;
                    }
                        
                    return;
                }
                GlobalClass.GenelData = data;
            }
            catch (Exception ex)
            {
                if (MessageShow)
                {
                    MessageBox.Show("GenelDataLoad- " + ex.ToString(), "Dikkat", MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
                else
                {
                    MessageReturn = "GenelDataLoad- " + ex.ToString();
                }
            }
        }

        /// <summary>
        /// Turns null into an empty string and doubles each single quote so the value stays inside
        /// a quoted SQL literal: a'b becomes a''b.
        /// </summary>
        static String SqlTemizle(String deger)
        {
            return (deger ?? "").Replace("'", "''");
        }

    }
}
