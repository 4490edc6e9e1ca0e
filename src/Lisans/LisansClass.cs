/*
 * Keeps an AES-encrypted local copy of a customer's license records and answers license, module,
 * user, company, version and update requests from it. GetLisans is the entry point: it splits a
 * '#'-separated request, calls LisansGetir to try to refresh Lisans.solretor through
 * GlobalClass.apiReadWrite, then dispatches on the command word. The lookup methods each decrypt
 * that file and find the license group whose TIP 10 row names the server from Settings.ini. They
 * then filter the "Table" rows by TIP, application and group. A row's state comes from
 * GlobalClass.lisansayarla, whose second element "suredoldu" or "kapali" marks it expired or
 * closed.
 */
using Newtonsoft.Json.Linq;
using SolretorCryptLibrary;
using System;
using System.Data;
using System.IO;
using System.Windows.Forms;

namespace BelvaVik.Lisans
{
    /// <summary>
    /// Lisans İşlemleri Sınıfı
    /// </summary>
    public class LisansClass
    {
        /// <summary>
        /// API Adresini Getirir.
        /// </summary>
        private void lisansurl()
        {
            // Settings.ini is looked up next to the running executable, so the URL setting travels
            // with the install folder rather than the working directory.
            inifile iniz = new inifile(System.IO.Path.GetDirectoryName(Application.ExecutablePath) + "\\Settings.ini");
            // The shared URL is cleared before the read so a stale value from an earlier call is
            // not kept if the read below throws.
            GlobalClass.apiurl_value = "";
            GlobalClass.apiurl_value = iniz.Read("Lsn", "url");
            if (!GlobalClass.apiurl_value.Equals(""))
            {
                // An empty setting is left as the empty string; only a non-empty value is
                // decrypted with the fixed key using Base64 text encoding, unlike the license
                // file, which uses hex.
                GlobalClass.apiurl_value = SolretorCryptLibrary.SirelemeClass.Sifrecoz(GlobalClass.apiurl_value, "LICENSE_KEY_PLACEHOLDER", SirelemeClass.Algorithm.AES, SirelemeClass.EncodingType.Base64);
            }
        }

        /// <summary>
        /// SQL metni içindeki tırnakları kaçırır.
        /// </summary>
        /// <param name="deger"></param>
        /// <returns></returns>
        private static string SqlMetin(string deger)
        {
            // Doubling each single quote lets the value sit inside a quoted SQL literal without
            // ending it early, for example a'b becomes a''b; null becomes the empty string so the
            // concatenated query still forms.
            return deger == null ? "" : deger.Replace("'", "''");
        }

        /// <summary>
        /// Lisans Bilgilerini İndirip Kayıt Eder.
        /// </summary>
        private void LisansGetir()
        {
            // Runs first so GlobalClass.apiurl_value is re-read from Settings.ini before the query
            // below is sent.
            lisansurl();
            try
            {
                string sqlsorgu1, jsonasrting1, sifreli;
                // The customer tax number is taken from the previously saved file, so the download
                // depends on an earlier successful save; without the file,
                // GlobalClass.musteriverginumarasi keeps whatever value it already held.
                if (File.Exists(System.IO.Path.GetDirectoryName(Application.ExecutablePath) + "\\Lisans.solretor"))
                {
                    string dosyaicerik = File.ReadAllText(System.IO.Path.GetDirectoryName(Application.ExecutablePath) + "\\Lisans.solretor");
                    string lisansjson = SolretorCryptLibrary.SirelemeClass.Sifrecoz(dosyaicerik, "LICENSE_KEY_PLACEHOLDER", SirelemeClass.Algorithm.AES, SirelemeClass.EncodingType.Hex);
                    JObject RootObject = JObject.Parse(lisansjson);
                    // Table2 holds the customer rows; when there are several, the last row's
                    // VERGINO wins.
                    foreach (JToken Item in RootObject["Table2"])
                    {
                        GlobalClass.musteriverginumarasi = Item["VERGINO"].ToString();
                    }
                }

                // Four SELECTs go in one batch keyed by the tax number: license rows with
                // application, version and dealer names, all module names, the customer rows with
                // a sector label, and the top-level TIP 0 license IDs. The readers in this class
                // take "Table" as the license rows and "Table2" as the customer rows.
                sqlsorgu1 = "SELECT LSN.*, UYGULAMA=(SELECT ADI FROM Lisans_database..UYGULAMA WHERE ID=LSN.UYGULAMA_ID), VERSIYON=(SELECT TOP 1 ACIKLAMA FROM Lisans_database..VERSIYON WHERE UYGULAMA_ID=LSN.UYGULAMA_ID AND NO=LSN.VERSIYON_NO), BAYI=(SELECT UNVAN FROM Lisans_database..BAYI WHERE ID=LSN.BAYI_ID), ALTBAYI=(SELECT UNVAN FROM Lisans_database..ALTBAYI WHERE ID=LSN.ALTBAYI_ID) FROM Lisans_database..LISANS LSN WHERE TIP > 0 AND LSN.MUSTERI_ID=(SELECT TOP 1 ID FROM Lisans_database..MUSTERI WHERE VERGINO='" + SqlMetin(GlobalClass.musteriverginumarasi) + "' ORDER BY ID ASC); "
                    + "SELECT UYGULAMA_ID, NO, ACIKLAMA FROM Lisans_database..MODUL; "
                    + "SELECT MUS.*, SEKTOR_ACIKLAMA=(SELECT SEKTOR + '(' + ALTSEKTOR + ')' AS SEKTOR FROM Lisans_database..SEKTOR WHERE ID=MUS.SEKTOR) FROM Lisans_database..MUSTERI MUS WHERE VERGINO='" + SqlMetin(GlobalClass.musteriverginumarasi) + "'; "
                    + "SELECT ID FROM Lisans_database..LISANS WHERE PARENT_ID =0 AND TIP = 0 AND MUSTERI_ID=(SELECT TOP 1 ID FROM Lisans_database..MUSTERI WHERE VERGINO='" + SqlMetin(GlobalClass.musteriverginumarasi) + "'); ";
                // The raw response text is what gets encrypted and saved, so its JSON shape must
                // match what the readers below parse.
                jsonasrting1 = GlobalClass.apiReadWrite(sqlsorgu1);
                // A response shorter than 500 characters is treated as unusable and the existing
                // file is left untouched, so a failed or empty download does not wipe the last
                // good copy.
                if (jsonasrting1.Length < 500)
                {
                    return;
                }
                // Responses carrying an API error marker are also discarded, keeping the previous
                // file.
                if (jsonasrting1.Contains("ApiError"))
                {
                    return;
                }
                // Encrypted with the same fixed key and hex encoding that every reader in this
                // class uses to decrypt; changing either side alone would make the file
                // unreadable. Any exception in this method is swallowed, so the caller continues
                // with whatever file already exists.
                sifreli = SolretorCryptLibrary.SirelemeClass.Sifrele(jsonasrting1, "LICENSE_KEY_PLACEHOLDER", SirelemeClass.Algorithm.AES, SirelemeClass.EncodingType.Hex);
                File.WriteAllText(System.IO.Path.GetDirectoryName(Application.ExecutablePath) + "\\Lisans.solretor", sifreli);
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Lisans Fonksiyonu
        /// </summary>
        /// <param name="DataType"></param>
        /// <param name="Data"></param>
        /// <returns></returns>
        public string GetLisans(string DataType, string Data)
        {
            LogCLass logclass = new LogCLass();
            inifile iniz = new inifile(System.IO.Path.GetDirectoryName(Application.ExecutablePath) + "\\Settings.ini");
            int ilkleme = 0;
            int yenileme = 0;
            string UygulamaNo;
            string VersiyonNo;
            string Versiyon;
            string SERINO;
            string cihaz1;
            string cihaz2;
            string cihaz3;
            string command = "";
            string LisansStr = "";
            // Data must carry at least eight '#'-separated fields in the order command, serial,
            // device parts 1 to 3, application number, version number, version text; fewer fields
            // throw here, before any logging or dispatch.
            command = Data.Split('#')[0];
            SERINO = Data.Split('#')[1];
            // A space is appended to each device part and they are joined as part 2, part 1, part
            // 3; for parts A, B, C the device key is "B A C ", which must match the CIHAZ text
            // stored on terminal rows exactly.
            cihaz1 = Data.Split('#')[2] + " ";
            cihaz2 = Data.Split('#')[3] + " ";
            cihaz3 = Data.Split('#')[4] + " ";
            UygulamaNo = Data.Split('#')[5];
            VersiyonNo = Data.Split('#')[6];
            Versiyon = Data.Split('#')[7];
            string grupid = "";
            // Every request, including simple lookups, first tries to refresh the license file, so
            // each call costs one round trip to the license API.
            LisansGetir();
            logclass.Log("GetLisans", Data);
            // Command names are compared case-sensitively; anything not listed below falls through
            // to the license check.
            if (command.Equals("ModulListesi"))
            {
                return ModulListesi(DataType, UygulamaNo);
            }
            else if (command.Equals("KullaniciListesi"))
            {
                return KullaniciListesi(DataType, UygulamaNo);
            }
            else if (command.Equals("getfirma"))
            {
                return GEtFirma(DataType, UygulamaNo);
            }
            else if (command.Equals("getapiurl"))
            {
                // Returns the URL decrypted by lisansurl during the refresh above.
                return GlobalClass.apiurl_value;
            }
            else if (command.Equals("getversiyon"))
            {
                return GEtversiyon(cihaz2 + cihaz1 + cihaz3, SERINO, UygulamaNo, VersiyonNo);
            }
            else if (command.Equals("getupdate"))
            {
                // getupdate and downloadupdate both resolve to the same newer-version lookup and
                // return the same string.
                return GEtUpdate(cihaz2 + cihaz1 + cihaz3, SERINO, UygulamaNo, VersiyonNo, Versiyon);
            }
            else if (command.Equals("downloadupdate"))
            {
                return GEtUpdate(cihaz2 + cihaz1 + cihaz3, SERINO, UygulamaNo, VersiyonNo, Versiyon);
            }
            else if (command.Equals("getLogoObjectFlag"))
            {
                // Read straight from Settings.ini without touching the license file.
                return iniz.Read("obj", "objflag");
            }
            else
            {
                string sunucuadi = "";
                // The server name picks the license group: the TIP 10 row whose ACK equals this
                // value supplies the group ID used by every later filter.
                sunucuadi = iniz.Read("LisansServerName", "value");
                string lisansjson = "";
                if (File.Exists(System.IO.Path.GetDirectoryName(Application.ExecutablePath) + "\\Lisans.solretor"))
                {
                    string dosyaicerik = File.ReadAllText(System.IO.Path.GetDirectoryName(Application.ExecutablePath) + "\\Lisans.solretor");
                    lisansjson = SolretorCryptLibrary.SirelemeClass.Sifrecoz(dosyaicerik, "LICENSE_KEY_PLACEHOLDER", SirelemeClass.Algorithm.AES, SirelemeClass.EncodingType.Hex);
                    JObject RootObject = JObject.Parse(lisansjson);
                    string tarih;
                    JObject CihazObje;

                    #region Lisans Grubunu Buluyorum.
                    // When several TIP 10 rows match, the last one's ID wins; with no match grupid
                    // stays empty and only rows whose GRUP_ID text is empty can match below.
                    foreach (JToken Item in RootObject["Table"])
                    {
                        if (Item["TIP"].ToString().Equals("10") && Item["ACK"].ToString().Equals(sunucuadi))
                        {
                            grupid = Item["ID"].ToString();
                        }
                    }
                    #endregion

                    #region Uygulama Lisansı
                    // Finds the application license row (TIP 20) for this application and group.
                    // If none exists the check continues to the terminal license without an error.
                    foreach (JToken Item in RootObject["Table"])
                    {
                        if (Item["TIP"].ToString().Equals("20") && Item["UYGULAMA_ID"].ToString().Equals(UygulamaNo) && Item["GRUP_ID"].ToString().Equals(grupid))
                        {
                            // The caller's version number is written back to the application
                            // license row before its state is checked, so it is recorded even when
                            // the license turns out expired or closed.
                            string guncelle = "UPDATE Lisans_database..LISANS SET VERSIYON_NO='" + SqlMetin(VersiyonNo) + "' WHERE ID='" + SqlMetin(Item["ID"].ToString()) + "'; ";
                            GlobalClass.apiReadWrite(guncelle);
                            // lisansayarla receives the row's LISANS, SURE and TARIH values; on
                            // expiry its first element is appended to the message returned to the
                            // caller.
                            string[] durum = GlobalClass.lisansayarla(Item["LISANS"].ToString(), Item["SURE"].ToString(), Item["TARIH"].ToString());
                            // Error replies start with a digit naming the failed stage: 1
                            // application, 2 known terminal, 3 new terminal registration, 4 no
                            // free terminal slot.
                            if (durum[1] == "suredoldu")
                            {
                                LisansStr = "1-Uygulama Lisansı Süre Doldu" + Environment.NewLine + durum[0];
                                return LisansStr;
                            }
                            if (durum[1] == "kapali")
                            {
                                LisansStr = "1-Uygulama Lisansı Kapalı" + Environment.NewLine + Item["KAPAMANEDEN"].ToString();
                                return LisansStr;
                            }
                            // Only the first matching application row is checked.
                            break;
                        }
                    }
                    #endregion

                    #region Terminal Lisansı
                    // Log timestamp is built by hand as day.month.year hour:minute, with two-digit
                    // day, month, hour and minute and a four-digit year.
                    tarih = DateTime.Now.Day.ToString("00") + "." + DateTime.Now.Month.ToString("00") + "." + DateTime.Now.Year.ToString() + " " + DateTime.Now.Hour.ToString("00") + ":" + DateTime.Now.Minute.ToString("00");
                    CihazObje = JObject.Parse(lisansjson);
                    foreach (JToken Item in CihazObje["Table"])
                    {
                        // A terminal license (TIP 50) matches only when device key, serial,
                        // application and group all match, so the same device under another serial
                        // counts as unregistered.
                        if (Item["CIHAZ"].ToString().Equals(cihaz2 + cihaz1 + cihaz3) && Item["TIP"].ToString().Equals("50") && Item["SERINO"].ToString().Equals(SERINO) && Item["UYGULAMA_ID"].ToString().Equals(UygulamaNo) && Item["GRUP_ID"].ToString().Equals(grupid))
                        {
                            string[] durum;
                            try
                            {
                                // The access log insert is wrapped on its own, so a failing log
                                // write is recorded locally and does not block the license answer.
                                string logsorgu = "INSERT INTO Lisans_database..LOG (TIP,REF,SERINO,KONU,ALAN,ONCEKI,SIMDIKI,ACIKLAMA,TARIH,KULLANICI_ID,KULLANICI,MUSTERI_ID) VALUES('1', '" + SqlMetin(Item["ID"].ToString()) + "', '" + SqlMetin(SERINO) + "', 'Uygulama Erişimi', 'Terminal', '', '', '" + SqlMetin(cihaz2 + cihaz1 + cihaz3) + " Terminali " + SqlMetin(Item["UYGULAMA"].ToString()) + " Uygulaması İle Erişim Sağladı.', '" + SqlMetin(tarih) + "', '0', 'Servis', '" + SqlMetin(Item["MUSTERI_ID"].ToString()) + "'); ";
                                GlobalClass.apiReadWrite(logsorgu);
                            }
                            catch (Exception ex)
                            {
                                logclass.Log("LogWrite", ex.ToString());
                            }
                            // Marks that a registered terminal was found, which skips the
                            // free-slot registration below.
                            ilkleme = 1;
                            // Success reply is "ok_" plus the row's serial and a trailing
                            // underscore; it is returned only if the state checks below pass.
                            LisansStr = "ok_" + Item["SERINO"].ToString() + "_";
                            durum = GlobalClass.lisansayarla(Item["LISANS"].ToString(), Item["SURE"].ToString(), Item["TARIH"].ToString());
                            if (durum[1] == "suredoldu")
                            {
                                LisansStr = "2-Terminal Lisansı Süre Doldu" + Environment.NewLine + durum[0];
                                return LisansStr;
                            }
                            if (durum[1] == "kapali")
                            {
                                LisansStr = "2-Terminal Lisansı Kapalı" + Environment.NewLine + Item["KAPAMANEDEN"].ToString();
                                return LisansStr;
                            }
                            break;
                        }
                    }
                    #endregion
                }
                // A known terminal that passed its checks returns the "ok_" reply built above.
                if (ilkleme == 1)
                {
                    return LisansStr;
                }
                else
                {
                    if (ilkleme == 0)
                    {
                        #region Terminal Kayıt Edilirken
                        JObject BosObje = JObject.Parse(lisansjson);
                        foreach (JToken Item in BosObje["Table"])
                        {
                            // A free slot is a TIP 50 row with an empty CIHAZ for this application
                            // and group; the first such row is the one claimed.
                            if (Item["CIHAZ"].ToString().Equals("") && Item["TIP"].ToString().Equals("50") && Item["UYGULAMA_ID"].ToString().Equals(UygulamaNo) && Item["GRUP_ID"].ToString().Equals(grupid))
                            {
                                yenileme = 1;
                                // The slot's own state is checked before it is claimed; an expired
                                // or closed first slot returns an error at once and later free
                                // slots are not tried.
                                string[] durum = GlobalClass.lisansayarla(Item["LISANS"].ToString(), Item["SURE"].ToString(), Item["TARIH"].ToString());
                                if (durum[1] == "suredoldu")
                                {
                                    LisansStr = "3-Terminal Lisansı Süre Doldu" + Environment.NewLine + durum[0];
                                    return LisansStr;
                                }
                                if (durum[1] == "kapali")
                                {
                                    LisansStr = "3-Terminal Lisansı Kapalı" + Environment.NewLine + Item["KAPAMANEDEN"].ToString();
                                    return LisansStr;
                                }
                                // Claims the slot by writing this device key into its CIHAZ, so
                                // the next request from the same device matches it as a registered
                                // terminal.
                                string guncelle = "UPDATE Lisans_database..LISANS SET CIHAZ='" + SqlMetin(cihaz2 + cihaz1 + cihaz3) + "' WHERE ID='" + SqlMetin(Item["ID"].ToString()) + "'; ";
                                string sonuc = GlobalClass.apiReadWrite(guncelle);
                                // A response containing "Queryerror" is passed back to the caller
                                // verbatim instead of a success reply.
                                if (sonuc.IndexOf("Queryerror") > -1)
                                {
                                    LisansStr = sonuc;
                                    return LisansStr;
                                }
                                return "ok_" + Item["SERINO"].ToString() + "_";
                            }
                        }
                        // yenileme stays 0 only when no free slot matched, giving the "4-" reply.
                        if (yenileme == 0)
                        {
                            return "4-Terminal Kaydı Yapılamadı.";
                        }
                        #endregion
                    }
                    return "ok_";
                }
            }
        }

        /// <summary>
        /// Modül Listesi
        /// </summary>
        /// <param name="DataType"></param>
        /// <param name="UygulamaNo"></param>
        /// <returns></returns>
        public string ModulListesi(string DataType, string UygulamaNo)
        {
            // Builds an XML reply: a DataSet named DATA with one Modul table whose NO, ACIKLAMA
            // and AKTIF columns are all strings.
            DataSet ds = new DataSet();
            ds.Clear();
            ds.DataSetName = "DATA";
            ds.Tables.Add();
            ds.Tables[0].TableName = "Modul";
            ds.Tables[0].Columns.Add("NO");
            ds.Tables[0].Columns.Add("ACIKLAMA");
            ds.Tables[0].Columns.Add("AKTIF");

            DataRow dr;

            inifile iniz = new inifile(System.IO.Path.GetDirectoryName(Application.ExecutablePath) + "\\Settings.ini");
            string grupid = "";
            string sunucuadi = "";
            sunucuadi = iniz.Read("LisansServerName", "value");
            try
            {
                string lisansjson = "";
                if (File.Exists(System.IO.Path.GetDirectoryName(Application.ExecutablePath) + "\\Lisans.solretor"))
                {
                    string dosyaicerik = File.ReadAllText(System.IO.Path.GetDirectoryName(Application.ExecutablePath) + "\\Lisans.solretor");
                    lisansjson = SolretorCryptLibrary.SirelemeClass.Sifrecoz(dosyaicerik, "LICENSE_KEY_PLACEHOLDER", SirelemeClass.Algorithm.AES, SirelemeClass.EncodingType.Hex);
                    JObject RootObject = JObject.Parse(lisansjson);
                    // Same group lookup as in GetLisans: last TIP 10 row whose ACK equals the
                    // configured server name.
                    foreach (JToken Item in RootObject["Table"])
                    {
                        if (Item["TIP"].ToString().Equals("10") && Item["ACK"].ToString().Equals(sunucuadi))
                        {
                            grupid = Item["ID"].ToString();
                        }
                    }
                    foreach (JToken Item in RootObject["Table"])
                    {
                        // Module rows are TIP 30 rows for this application and group; every match
                        // becomes one output row, active or not.
                        if (Item["TIP"].ToString().Equals("30") && Item["UYGULAMA_ID"].ToString().Equals(UygulamaNo) && Item["GRUP_ID"].ToString().Equals(grupid))
                        {
                            // AKTIF is "false" when the state is expired or closed and "true" for
                            // any other state.
                            string[] durum = GlobalClass.lisansayarla(Item["LISANS"].ToString(), Item["SURE"].ToString(), Item["TARIH"].ToString());
                            string aktif = "true";
                            if (durum[1] == "suredoldu")
                            {
                                aktif = "false";
                            }
                            else if (durum[1] == "kapali")
                            {
                                aktif = "false";
                            }
                            // ACK is expected as "(number)description": for "(12)Stok" NO becomes
                            // "12" and ACIKLAMA "Stok". An ACK without ')' throws on the next
                            // line, which ends the loop through the catch below.
                            string no = Item["ACK"].ToString().Split(')')[0].Replace("(", "");
                            string aciklama = Item["ACK"].ToString().Split(')')[1];
                            dr = ds.Tables[0].NewRow();
                            dr["NO"] = no;
                            dr["ACIKLAMA"] = aciklama;
                            dr["AKTIF"] = aktif;
                            ds.Tables[0].Rows.Add(dr);
                        }
                    }
                }
            }
            catch (Exception)
            {
            }
            // Any failure is swallowed and the XML holds whatever rows were added before it, or
            // none if the file is missing.
            return ds.GetXml();
        }

        /// <summary>
        /// Kullanıcı Listesi
        /// </summary>
        /// <param name="DataType"></param>
        /// <param name="UygulamaNo"></param>
        /// <returns></returns>
        public string KullaniciListesi(string DataType, string UygulamaNo)
        {
            DataSet ds = new DataSet();
            ds.Clear();
            ds.DataSetName = "DATA";
            ds.Tables.Add();
            // Same layout as ModulListesi, but the table is named Kullanici and has no NO column.
            ds.Tables[0].TableName = "Kullanici";
            ds.Tables[0].Columns.Add("ACIKLAMA");
            ds.Tables[0].Columns.Add("AKTIF");

            DataRow dr;

            inifile iniz = new inifile(System.IO.Path.GetDirectoryName(Application.ExecutablePath) + "\\Settings.ini");
            string grupid = "";
            string sunucuadi = "";
            sunucuadi = iniz.Read("LisansServerName", "value");
            try
            {
                string lisansjson = "";
                if (File.Exists(System.IO.Path.GetDirectoryName(Application.ExecutablePath) + "\\Lisans.solretor"))
                {
                    string dosyaicerik = File.ReadAllText(System.IO.Path.GetDirectoryName(Application.ExecutablePath) + "\\Lisans.solretor");
                    lisansjson = SolretorCryptLibrary.SirelemeClass.Sifrecoz(dosyaicerik, "LICENSE_KEY_PLACEHOLDER", SirelemeClass.Algorithm.AES, SirelemeClass.EncodingType.Hex);
                    JObject RootObject = JObject.Parse(lisansjson);
                    foreach (JToken Item in RootObject["Table"])
                    {
                        if (Item["TIP"].ToString().Equals("10") && Item["ACK"].ToString().Equals(sunucuadi))
                        {
                            grupid = Item["ID"].ToString();
                        }
                    }
                    foreach (JToken Item in RootObject["Table"])
                    {
                        // User rows are TIP 40 rows for this application and group.
                        if (Item["TIP"].ToString().Equals("40") && Item["UYGULAMA_ID"].ToString().Equals(UygulamaNo) && Item["GRUP_ID"].ToString().Equals(grupid))
                        {
                            string[] durum = GlobalClass.lisansayarla(Item["LISANS"].ToString(), Item["SURE"].ToString(), Item["TARIH"].ToString());
                            string aktif = "true";
                            if (durum[1] == "suredoldu")
                            {
                                aktif = "false";
                            }
                            else if (durum[1] == "kapali")
                            {
                                aktif = "false";
                            }
                            dr = ds.Tables[0].NewRow();
                            // The whole ACK text is used as the description, unlike modules where
                            // a "(number)" prefix is split off.
                            dr["ACIKLAMA"] = Item["ACK"].ToString();
                            dr["AKTIF"] = aktif;
                            ds.Tables[0].Rows.Add(dr);
                        }
                    }
                }
            }
            catch (Exception)
            {
            }
            // Like ModulListesi, errors leave the rows added so far and still return XML.
            return ds.GetXml();
        }

        /// <summary>
        /// Müşteri Firma Bilgilerini Getirir
        /// </summary>
        /// <param name="DataType"></param>
        /// <param name="UygulamaNo"></param>
        /// <returns></returns>
        public string GEtFirma(string DataType, string UygulamaNo)
        {
            String firma = "";
            try
            {
                string lisansjson = "";
                if (File.Exists(System.IO.Path.GetDirectoryName(Application.ExecutablePath) + "\\Lisans.solretor"))
                {
                    string dosyaicerik = File.ReadAllText(System.IO.Path.GetDirectoryName(Application.ExecutablePath) + "\\Lisans.solretor");
                    lisansjson = SolretorCryptLibrary.SirelemeClass.Sifrecoz(dosyaicerik, "LICENSE_KEY_PLACEHOLDER", SirelemeClass.Algorithm.AES, SirelemeClass.EncodingType.Hex);
                    JObject RootObject = JObject.Parse(lisansjson);
                    // Takes UNVAN from the customer rows in Table2; with several rows the last one
                    // wins.
                    foreach (JToken Item in RootObject["Table2"])
                    {
                        firma = Item["UNVAN"].ToString();
                    }
                }
            }
            catch (Exception)
            {
            }
            // Empty string when the file is missing, has no customer rows, or cannot be read or
            // parsed.
            return firma;
        }

        /// <summary>
        /// Uygulamanın Kullandığı Versiyonun Açıklamasını Getirir.
        /// </summary>
        /// <param name="CIHAZ_"></param>
        /// <param name="SERINO_"></param>
        /// <param name="UygulamaNo_"></param>
        /// <param name="VersiyonNo_"></param>
        /// <returns></returns>
        public string GEtversiyon(string CIHAZ_, string SERINO_, string UygulamaNo_, string VersiyonNo_)
        {
            // CIHAZ_ and SERINO_ take no part in the lookup; only application, version number and
            // group filter the rows.
            inifile iniz = new inifile(System.IO.Path.GetDirectoryName(Application.ExecutablePath) + "\\Settings.ini");
            string grupid = "";
            string sunucuadi = "";
            sunucuadi = iniz.Read("LisansServerName", "value");
            String versiyon = "";
            try
            {
                string lisansjson = "";
                if (File.Exists(System.IO.Path.GetDirectoryName(Application.ExecutablePath) + "\\Lisans.solretor"))
                {
                    string dosyaicerik = File.ReadAllText(System.IO.Path.GetDirectoryName(Application.ExecutablePath) + "\\Lisans.solretor");
                    lisansjson = SolretorCryptLibrary.SirelemeClass.Sifrecoz(dosyaicerik, "LICENSE_KEY_PLACEHOLDER", SirelemeClass.Algorithm.AES, SirelemeClass.EncodingType.Hex);
                    JObject RootObject = JObject.Parse(lisansjson);
                    foreach (JToken Item in RootObject["Table"])
                    {
                        if (Item["TIP"].ToString().Equals("10") && Item["ACK"].ToString().Equals(sunucuadi))
                        {
                            grupid = Item["ID"].ToString();
                        }
                    }
                    foreach (JToken Item in RootObject["Table"])
                    {
                        // Matches the application license row whose stored VERSIYON_NO equals the
                        // caller's; GetLisans writes that number onto the row on each license
                        // check.
                        if (Item["TIP"].ToString().Equals("20") && Item["UYGULAMA_ID"].ToString().Equals(UygulamaNo_) && Item["VERSIYON_NO"].ToString().Equals(VersiyonNo_) && Item["GRUP_ID"].ToString().Equals(grupid))
                        {
                            versiyon = Item["VERSIYON"].ToString();
                        }
                    }
                }
            }
            catch (Exception)
            {
            }
            // Returns the VERSIYON description from the last matching row, or the empty string
            // when none matches or reading fails.
            return versiyon;
        }

        /// <summary>
        /// Uygulama Güncelleştirme
        /// </summary>
        /// <param name="CIHAZ_"></param>
        /// <param name="SERINO_"></param>
        /// <param name="UygulamaNo_"></param>
        /// <param name="VersiyonNo_"></param>
        /// <param name="Versiyon_"></param>
        /// <returns></returns>
        public string GEtUpdate(String CIHAZ_, String SERINO_, String UygulamaNo_, String VersiyonNo_, String Versiyon_)
        {
            LogCLass logclass = new LogCLass();
            inifile iniz = new inifile(System.IO.Path.GetDirectoryName(Application.ExecutablePath) + "\\Settings.ini");
            string grupid = "";
            string sunucuadi = "";
            sunucuadi = iniz.Read("LisansServerName", "value");
            String guncelversiyon = "";
            Int64 vercontrol2 = 0;
            string dbversiyon = "";
            Int64 vercontrol1 = 0;
            try
            {
                // Versions are compared as integers after removing dots, so "1.2.3" becomes 123;
                // if the caller's text does not convert, vercontrol1 stays 0 and any positive
                // stored version counts as newer.
                vercontrol1 = System.Convert.ToInt64(Versiyon_.Replace(".", ""));
            }
            catch (Exception)
            {
            }
            try
            {
                string lisansjson = "";
                if (File.Exists(System.IO.Path.GetDirectoryName(Application.ExecutablePath) + "\\Lisans.solretor"))
                {
                    string dosyaicerik = File.ReadAllText(System.IO.Path.GetDirectoryName(Application.ExecutablePath) + "\\Lisans.solretor");
                    lisansjson = SolretorCryptLibrary.SirelemeClass.Sifrecoz(dosyaicerik, "LICENSE_KEY_PLACEHOLDER", SirelemeClass.Algorithm.AES, SirelemeClass.EncodingType.Hex);
                    JObject RootObject = JObject.Parse(lisansjson);
                    foreach (JToken Item in RootObject["Table"])
                    {
                        if (Item["TIP"].ToString().Equals("10") && Item["ACK"].ToString().Equals(sunucuadi))
                        {
                            grupid = Item["ID"].ToString();
                        }
                    }
                    foreach (JToken Item in RootObject["Table"])
                    {
                        // EX2 on the application license row holds the available version text;
                        // with several matching rows the last one that converts supplies the
                        // number.
                        if (Item["TIP"].ToString().Equals("20") && Item["UYGULAMA_ID"].ToString().Equals(UygulamaNo_) && Item["GRUP_ID"].ToString().Equals(grupid))
                        {
                            try
                            {
                                // dbversiyon keeps the original dotted text so the reply shows
                                // "1.2.4" rather than 124.
                                dbversiyon = Item["EX2"].ToString();
                                vercontrol2 = System.Convert.ToInt64(Item["EX2"].ToString().Replace(".", ""));
                            }
                            catch (Exception)
                            {
                            }
                        }
                    }
                }

                // Only a strictly larger number yields an update: stored "1.2.4" (124) against
                // caller "1.2.3" (123) returns "1.2.4", while equal numbers return nothing.
                if (vercontrol2 > vercontrol1)
                {
                    guncelversiyon = dbversiyon;
                }
            }
            catch (Exception)
            {
            }
            // Empty string means no update is available or the license file could not be read.
            return guncelversiyon;
        }
    }
}
