/*
 * Runs the licence service from stubs on port 15080 once for the class and checks how
 * LisansClientClass and ClientClass deal with it: refusals, the three-day grace whose start date
 * RstServis.ini keeps, a missing address, and file downloads. Each test records the host's
 * RstServis.ini, FLAG1.exe and .tmp and two registry keys, then deletes RstServis.ini so it begins
 * with no address; Dispose restores both.
 */
using System;
using System.IO;
using System.Net;
using BelvaVik;
using BelvaVik.Client;
using BelvaVik.Lisans;
using SolretorCryptLibrary;
using Xunit;

/// <summary>The licence service stand-in on 127.0.0.1:15080, serving FLAG1.exe as an update.</summary>
public sealed class LisansServisFixture : IDisposable
{
    public const string Port = "15080";
    /// <summary>
    /// The GUID gives each fixture its own temporary folder, deleted with its contents on dispose.
    /// </summary>
    public readonly string UpdateDir = Path.Combine(Path.GetTempPath(), "belvavik-update-" + Guid.NewGuid().ToString("N"));
    /// <summary>
    /// The bytes served for FLAG1, compared byte for byte with what lands beside the host.
    /// </summary>
    public readonly byte[] Update = { 0x4D, 0x5A, 0x00, 0x01, 0xFF, 0x42 };
    private readonly StandIn service;

    public LisansServisFixture()
    {
        Directory.CreateDirectory(UpdateDir);
        File.WriteAllBytes(Path.Combine(UpdateDir, "FLAG1.exe"), Update);
        service = new StandIn("LisansServis", int.Parse(Port), UpdateDir);
    }

    public void Dispose()
    {
        service.Dispose();
        Directory.Delete(UpdateDir, true);
    }
}

[Collection("host")]
public class LisansServisTests : IClassFixture<LisansServisFixture>, IDisposable
{
    private const string Key = "ENCRYPTION_KEY_PLACEHOLDER";
    private readonly LisansServisFixture service;
    /// <summary>
    /// Recorded in the field initializers, before the constructor deletes RstServis.ini, so dispose
    /// brings the original back.
    /// </summary>
    private readonly HostFiles files = new HostFiles(HostFiles.Host("RstServis.ini"), HostFiles.Host("FLAG1.exe"), HostFiles.Host(".tmp"));
    private readonly KeptRegistry registry = new KeptRegistry(@"software\rpos", @"SOFTWARE\SolretorReg");

    public LisansServisTests(LisansServisFixture service)
    {
        this.service = service;
        File.Delete(HostFiles.Host("RstServis.ini"));
    }

    public void Dispose()
    {
        registry.Dispose();
        files.Dispose();
    }

    private static LisansClientClass Client() =>
        new LisansClientClass { UygulamaAdı = "Uygulama", UygulamaNo = "7", Versiyon = "1.0.0", MessageShow = false };

    /// <summary>
    /// Returns the text after "ConnectionStr=" in the host's RstServis.ini; with no such line
    /// Array.Find gives null and Substring throws.
    /// </summary>
    private static string ConnectionStr() =>
        Array.Find(File.ReadAllLines(HostFiles.Host("RstServis.ini")), line => line.StartsWith("ConnectionStr=")).Substring("ConnectionStr=".Length);

    [Fact]
    public void TheServiceRefusesAndTheFirstRefusalStartsTheGrace()
    {
        new LisansClientClass().WriteipPort("127.0.0.1", LisansServisFixture.Port);
        LisansClientClass client = Client();

        // The service refuses, yet LisansStart returns true since a first refusal only opens the
        // grace; the encrypted ConnectionStr then holds today's short date.
        Assert.True(client.LisansStart());

        string terminal = Dns.GetHostName() + "(" + Environment.UserName + ")";
        Assert.Equal(terminal, GlobalClass.pcconnectionname);
        Assert.StartsWith("Hata: error: Lisans verilmedi: uygulama 7, versiyon 1.0.0, terminal " + terminal, client.MessageReturn);
        Assert.Equal(DateTime.Now.ToShortDateString(), SirelemeClass.Sifrecoz(ConnectionStr(), Key, SirelemeClass.Algorithm.TripleDES, SirelemeClass.EncodingType.Base64));
    }

    [Fact]
    public void TheGraceEndsThreeDaysAfterTheFirstRefusal()
    {
        // Three days after the first refusal the last grace day remains, reported as 0 days left;
        // at four days the grace is over and LisansStart returns false.
        WriteConnectionStr(DateTime.Now.AddDays(-3));
        LisansClientClass lastDay = Client();
        Assert.True(lastDay.LisansStart());
        Assert.EndsWith(" 0 Gün Sonra Programa Giriş Yapılamayacaktır.", lastDay.MessageReturn);

        WriteConnectionStr(DateTime.Now.AddDays(-4));
        LisansClientClass after = Client();
        Assert.False(after.LisansStart());
        Assert.Contains("Lisans Servis 3 Günlük Bağlantı Sorunu için Süresi Doldu.", after.MessageReturn);
    }

    [Fact]
    public void NoServiceOnThePortTakesTheSameRoad()
    {
        // Port 15099 has no listener, and the failed connection takes the refusal road: true, an
        // "Hata: " message and a recorded date.
        new LisansClientClass().WriteipPort("127.0.0.1", "15099");
        LisansClientClass client = Client();

        Assert.True(client.LisansStart());
        Assert.StartsWith("Hata: ", client.MessageReturn);
        Assert.NotEqual("", ConnectionStr());
    }

    [Fact]
    public void NoAddressWithoutMessagesReturnsFalse()
    {
        LisansClientClass client = Client();

        // With RstServis.ini gone there is no address, and with MessageShow false LisansStart only
        // returns false with the message.
        Assert.False(client.LisansStart());
        Assert.Equal("Hata: Lisans Servis Bağlantısı Yapılamadı. Bağlantı ip ve Portunu kontrol ediniz.", client.MessageReturn);
    }

    [Fact]
    public void GEtUpdateWritesTheServicesFileBesideTheHost()
    {
        LisansClientClass client = new LisansClientClass { UygulamaNo = "7", ConnectionIp = "127.0.0.1", ConnectionPort = LisansServisFixture.Port, UpdateFlag = "FLAG1" };
        string path = client.GEtUpdate();
        // The expected path uses a backslash, as on Windows; the fixture folder holds only
        // FLAG1.exe, so FLAG2 gives an empty string.
        Assert.Equal(HostFiles.HostDir + @"\FLAG1.exe", path);
        Assert.Equal(service.Update, File.ReadAllBytes(HostFiles.Host("FLAG1.exe")));

        client.UpdateFlag = "FLAG2";
        Assert.Equal("", client.GEtUpdate());
    }

    [Fact]
    public void OneClientTakesAReplyThenABinaryAnswerOverAnOlderFile()
    {
        // A one-byte file stands there first, showing that the download overwrites an existing
        // file.
        File.WriteAllBytes(HostFiles.Host("FLAG1.exe"), new byte[] { 1 });
        ClientClass client = new ClientClass { ConnectionIp = "127.0.0.1", ConnectionPort = LisansServisFixture.Port, downloadfilename = "FLAG1.exe" };
        // One ClientClass first gets a JSON error reply to "{}", then on downloadupdate writes the
        // received bytes to downloadfilename beside the host and reports "fileend".
        client.PostData("{}");
        Assert.StartsWith("{\"controlkey\":\"error: ", client.returndata_String);

        client.PostData("downloadupdate#7#FLAG1#");
        Assert.Equal("fileend", client.returndata_String);
        Assert.Equal(service.Update, File.ReadAllBytes(HostFiles.Host("FLAG1.exe")));
    }

    private static void WriteConnectionStr(DateTime date)
    {
        // ToShortDateString is used here as in the first test, so the written and decrypted dates
        // share the current culture's format.
        string encrypted = SirelemeClass.Sifrele(date.ToShortDateString(), Key, SirelemeClass.Algorithm.TripleDES, SirelemeClass.EncodingType.Base64);
        File.WriteAllText(HostFiles.Host("RstServis.ini"), "[Servis]\r\nConnectionIp=127.0.0.1\r\nConnectionPort=" + LisansServisFixture.Port + "\r\nConnectionStr=" + encrypted + "\r\n");
    }
}
