/*
 * Writes an encrypted licence cache into the host folder and sends License commands through
 * MainClass.GetData against it, checking module and user lists, firm and version lookups, and the
 * start check its rows produce. Each test gets its own HostFiles, so Lisans.solretor,
 * apierror.txt, RstServis.ini and the host's Settings.ini are put back after it. The online start
 * and GlobalClass.lisansayarla are called directly rather than through GetData.
 */
using System;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using BelvaVik;
using BelvaVik.Lisans;
using Newtonsoft.Json.Linq;
using SolretorCryptLibrary;
using Xunit;

/// <summary>
/// The licence cache (Lisans.solretor) as LisansClass writes it, holding only closed or expired
/// rows, in the group SERVIS1 that Settings.ini names; and the online start, whose licence API is
/// not reachable from here.
/// </summary>
[Collection("host")]
public class LisansCacheTests : IDisposable
{
    private const string Key = "LICENSE_KEY_PLACEHOLDER";
    /// <summary>
    /// Field initializers run before the constructor, so each file is recorded before a test
    /// touches it; WithSettingsBesideHost records the host's Settings.ini before copying the
    /// library's over it, so the getapiurl edit is undone.
    /// </summary>
    private readonly HostFiles files = new HostFiles(HostFiles.Host("Lisans.solretor"), HostFiles.Host("apierror.txt"), HostFiles.Host("RstServis.ini")).WithSettingsBesideHost();

    public LisansCacheTests()
    {
        // The field is static and shared across the "host" collection, so each test starts with it
        // emptied; the first getapiurl check relies on that.
        GlobalClass.apiurl_value = "";
    }

    public void Dispose() => files.Dispose();

    /// <summary>
    /// Local time shifted by the given days, in the day.month.year hours:minutes form of TARIH;
    /// Day(-30) is thirty days ago.
    /// </summary>
    private static string Day(int days) => DateTime.Now.AddDays(days).ToString("dd.MM.yyyy HH:mm");

    /// <summary>
    /// SERINO is "SN" plus the id, so row 106 matches License's SN106, and every row carries the
    /// KAPAMANEDEN text that the start refusals print on their second line.
    /// </summary>
    private static JObject Row(int id, int tip, string ack, int app, int grup, int lisans, int sure = 0, string tarih = "", string cihaz = "", string versiyonNo = "", string versiyon = "", string ex2 = "") =>
        new JObject
        {
            ["ID"] = id, ["TIP"] = tip, ["ACK"] = ack, ["UYGULAMA_ID"] = app, ["GRUP_ID"] = grup, ["LISANS"] = lisans,
            ["SURE"] = sure, ["TARIH"] = tarih, ["KAPAMANEDEN"] = "Ödeme yapılmadı", ["CIHAZ"] = cihaz, ["SERINO"] = "SN" + id,
            ["VERSIYON_NO"] = versiyonNo, ["VERSIYON"] = versiyon, ["EX2"] = ex2, ["MUSTERI_ID"] = 1, ["UYGULAMA"] = "Uygulama" + app,
        };

    private static void WriteCache()
    {
        // Row 104 is in group 200, not 100, so it stays out of the module list; rows 103, 105 and
        // 107 are timed rows already past their end, e.g. 107 ran 10 days from 40 days ago and
        // ended 30 days ago.
        JObject cache = new JObject
        {
            ["Table"] = new JArray
            {
                Row(100, 10, "SERVIS1", 0, 100, 0),
                Row(101, 20, "Uygulama7", 7, 100, 0, versiyonNo: "3", versiyon: "1.2.0", ex2: "1.3.0"),
                Row(102, 30, "(1)Stok", 7, 100, 0),
                Row(103, 30, "(2)Cari", 7, 100, 2, 15, Day(-30)),
                Row(104, 30, "(3)Başka Servis", 7, 200, 0),
                Row(105, 40, "Kullanıcı1", 7, 100, 3, 10, Day(-11)),
                Row(106, 50, "Terminal1", 8, 100, 0, cihaz: "C2 C1 C3 "),
                Row(107, 50, "Terminal2", 9, 100, 3, 10, Day(-40)),
            },
            ["Table2"] = new JArray { new JObject { ["VERGINO"] = "1234567890", ["UNVAN"] = "Örnek Ticaret A.Ş." } },
        };
        File.WriteAllText(HostFiles.Host("Lisans.solretor"), SirelemeClass.Sifrele(cache.ToString(), Key, SirelemeClass.Algorithm.AES, SirelemeClass.EncodingType.Hex));
    }

    /// <summary>
    /// After the command come, split on '#', the serial SN106, the devices C1, C2 and C3 that row
    /// 106's CIHAZ lists in another order, the application number, then the version number and
    /// version.
    /// </summary>
    private static string License(string command, string app, string versiyonNo = "", string versiyon = "") =>
        new MainClass().GetData("License<>#<>json<>#<><>#<>" + command + "#SN106#C1#C2#C3#" + app + "#" + versiyonNo + "#" + versiyon);

    [Fact]
    public void ObjectFlagAndApiUrlComeFromSettings()
    {
        Assert.Equal("1", License("getLogoObjectFlag", "7"));
        Assert.Equal("", License("getapiurl", "7"));

        string url = SirelemeClass.Sifrele("https://127.0.0.1:1/api", Key, SirelemeClass.Algorithm.AES, SirelemeClass.EncodingType.Base64);
        File.WriteAllText(HostFiles.Host("Settings.ini"), File.ReadAllText(HostFiles.Host("Settings.ini")).Replace("url=", "url=" + url));
        Assert.Equal("https://127.0.0.1:1/api", License("getapiurl", "7"));
    }

    [Fact]
    public void ModuleAndUserListsShowClosedAndExpiredRowsAsInactive()
    {
        WriteCache();

        // Only application 7's group-100 modules appear, "(1)Stok" splitting into NO 1 and
        // ACIKLAMA Stok; both are inactive because 102 has LISANS 0 and 103's 15 days from 30 days
        // ago are over.
        XElement modules = XElement.Parse(License("ModulListesi", "7"));
        Assert.Equal(new[] { "1|Stok|false", "2|Cari|false" },
            modules.Elements("Modul").Select(m => m.Element("NO").Value + "|" + m.Element("ACIKLAMA").Value + "|" + m.Element("AKTIF").Value));

        XElement users = XElement.Parse(License("KullaniciListesi", "7"));
        Assert.Equal("false", Assert.Single(users.Elements("Kullanici")).Element("AKTIF").Value);
    }

    [Fact]
    public void FirmVersionAndUpdateComeFromTheCache()
    {
        WriteCache();

        Assert.Equal("Örnek Ticaret A.Ş.", License("getfirma", "7"));
        // Version number 3 finds row 101's VERSIYON; a caller on 1.2.0 is offered its EX2 1.3.0,
        // and one already on 1.3.0 gets nothing.
        Assert.Equal("1.2.0", License("getversiyon", "7", "3"));
        Assert.Equal("1.3.0", License("getupdate", "7", "3", "1.2.0"));
        Assert.Equal("", License("getupdate", "7", "3", "1.3.0"));
    }

    [Fact]
    public void TheTerminalCheckRefusesClosedExpiredAndMissingLicences()
    {
        WriteCache();

        // App 7 is refused at closed row 101, app 8 at closed terminal row 106, app 9 at row 107
        // whose 10 days ended 30 days ago, and app 10, with no row, gets the registration failure.
        Assert.Equal("1-Uygulama Lisansı Kapalı" + Environment.NewLine + "Ödeme yapılmadı", License("start", "7"));
        Assert.Equal("2-Terminal Lisansı Kapalı" + Environment.NewLine + "Ödeme yapılmadı", License("start", "8"));
        Assert.Equal("3-Terminal Lisansı Süre Doldu" + Environment.NewLine + "Kullanım Süresi: 30 Gün Önce Doldu", License("start", "9"));
        Assert.Equal("4-Terminal Kaydı Yapılamadı.", License("start", "10"));
    }

    [Fact]
    public void WithoutACacheTheCodesOwnErrorComesBack()
    {
        File.Delete(HostFiles.Host("Lisans.solretor"));
        Assert.Contains("JsonReaderException", License("start", "7"));
    }

    [Fact]
    public void TheOnlineStartReportsTheUnreachableLicenceApi()
    {
        // Connectiontype=1 sends LisansStart down the online road; software\rpos gets its earlier
        // values back when the block ends.
        File.WriteAllText(HostFiles.Host("RstServis.ini"), "[Servis]\r\nConnectiontype=1\r\n");
        using (new KeptRegistry(@"software\rpos"))
        {
            LisansClientClass client = new LisansClientClass { UygulamaNo = "7", Versiyon = "1.0.0", MessageShow = false };
            client.LisansStart();
            Assert.StartsWith("Genel Data Yüklenemedi Lisans Url'yi Kontrol Ediniz" + Environment.NewLine + "ApiError- ", client.MessageReturn);
        }
    }

    [Fact]
    public void LisansayarlaGivesTheStateOfEachLicenceKind()
    {
        // Take(2) compares only the text and the state name; an empty kind reads like "0".
        Assert.Equal(new[] { "Kapalı", "kapali" }, GlobalClass.lisansayarla("0", "0", "").Take(2));
        Assert.Equal(new[] { "Lisanslı", "lisansli" }, GlobalClass.lisansayarla("1", "0", "").Take(2));
        Assert.Equal(new[] { "Bayi Seti", "Bayi Seti" }, GlobalClass.lisansayarla("4", "0", "").Take(2));
        Assert.Equal(new[] { "Kapalı", "kapali" }, GlobalClass.lisansayarla("", "0", "").Take(2));

        // Kind 2 counts the given days from the date: 10 from 5 days ago leaves 5, from 10 days
        // ago it has just run out, from 12 it ran out 2 days ago.
        Assert.Equal(new[] { "Demo Süresi: 5 Gün Kaldı", "demo" }, GlobalClass.lisansayarla("2", "10", Day(-5)).Take(2));
        Assert.Equal(new[] { "Demo Süresi Doldu", "suredoldu" }, GlobalClass.lisansayarla("2", "10", Day(-10)).Take(2));
        Assert.Equal(new[] { "Demo Süresi: 2 Gün Önce Doldu", "suredoldu" }, GlobalClass.lisansayarla("2", "10", Day(-12)).Take(2));

        // Kind 3 counts the same way: 30 from 29 days ago leaves 1, from 30 ends now, from 31
        // ended 1 day ago.
        Assert.Equal(new[] { "Kullanım Süresi: 1 Gün Kaldı", "sureli" }, GlobalClass.lisansayarla("3", "30", Day(-29)).Take(2));
        Assert.Equal(new[] { "Kullanım Süresi Doldu", "suredoldu" }, GlobalClass.lisansayarla("3", "30", Day(-30)).Take(2));
        Assert.Equal(new[] { "Kullanım Süresi: 1 Gün Önce Doldu", "suredoldu" }, GlobalClass.lisansayarla("3", "30", Day(-31)).Take(2));
    }
}
