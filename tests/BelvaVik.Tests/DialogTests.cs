/*
 * Drives the BelvaVik dialogs, licence start, update download and registry writer end to end.
 * Dialogs.Run matches each step in order against the topmost open window, so each test lists its
 * windows in the order they must appear. Inputs come from static GlobalClass fields set before a
 * dialog opens, from files inside HostFiles scopes, from registry keys inside KeptRegistry scopes,
 * and from a local HTTP server. Values are caught inside steps and asserted only after Run
 * returns, so no assertion runs on the UI thread.
 */
using System;
using System.IO;
using System.Windows.Forms;
using BelvaVik;
using BelvaVik.Lisans;
using Microsoft.Win32;
using Xunit;
using static Dialogs;

/// <summary>
/// xUnit runs the tests of one collection one after another. This matters here because these tests
/// set static GlobalClass fields, touch the same host files and share the single UI thread of
/// Dialogs.
/// </summary>
[Collection("host")]
public class DialogTests
{
    [Fact]
    public void MusterikayitFillsAKnownCustomerAndPostsThroughTheLicenceApi()
    {
        // Table3 is the sector list and Table5 holds one customer whose VERGINO is 1234567890 and
        // whose SEKTOR is ID 2. Typing that VERGINO must therefore fill unvantex with its UNVAN
        // and sektorcombo with "2-Tekstil" (ID, dash, name).
        GlobalClass.GenelData = "{\"Table3\":[{\"ID\":\"1\",\"SEKTOR\":\"Gıda\"},{\"ID\":\"2\",\"SEKTOR\":\"Tekstil\"}],"
            + "\"Table5\":[{\"ID\":\"5\",\"KOD\":\"K5\",\"UNVAN\":\"Örnek Ticaret\",\"YETKILI\":\"Ayşe\",\"VERGINO\":\"1234567890\",\"VERGIDAIRESI\":\"Kadıköy\","
            + "\"TEL\":\"02160000000\",\"GSM\":\"05320000000\",\"EMAIL\":\"a@b.c\",\"IL\":\"İstanbul\",\"ILCE\":\"Kadıköy\",\"ADRES\":\"Moda\",\"WEB\":\"\",\"SEKTOR\":\"2\"}]}";
        // This host is under the reserved .example domain, so the API call cannot succeed. The
        // second click therefore ends in the ApiError message asserted below.
        GlobalClass.apiurl_value = "http://licensing.example";
        string unvan = "", sektor = "", unvanRequired = "", apiError = "", saveError = "", kodu = "";
        bool openAfterRefusal = false, openAfterError = false;
        string apierror = HostFiles.Host("apierror.txt");

        using (new HostFiles(apierror))
        {
            try
            {
                Run(() => new musterikayit().ShowDialog(),
                    On<musterikayit>(form =>
                    {
                        Control<TextBox>(form, "verginotex").Text = "1234567890";
                        unvan = Control<TextBox>(form, "unvantex").Text;
                        sektor = Control<ComboBox>(form, "sektorcombo").Text;
                        Control<TextBox>(form, "unvantex").Text = "";
                        Click(form, "button1");
                    }),
                    OnMessage(text => unvanRequired = text),
                    On<musterikayit>(form =>
                    {
                        openAfterRefusal = form.Visible;
                        Control<TextBox>(form, "unvantex").Text = "Örnek Ticaret Ltd.";
                        Click(form, "button1");
                    }),
                    OnMessage(text => apiError = text),
                    On<musterikayit>(form =>
                    {
                        // The API's error can't be logged either: the save throws.
                        File.Delete(apierror);
                        // File.Delete comes first because Directory.CreateDirectory throws when a
                        // file holds the path. Once a directory sits there, writing apierror.txt
                        // fails.
                        Directory.CreateDirectory(apierror);
                        Click(form, "button1");
                    }),
                    OnMessage(text => saveError = text),
                    On<musterikayit>(form =>
                    {
                        openAfterError = form.Visible;
                        // Typing a VERGINO that matches no Table5 row must leave kodutex no longer
                        // showing the known customer's K5.
                        Control<TextBox>(form, "verginotex").Text = "9999999999";
                        kodu = Control<Label>(form, "kodutex").Text;
                        form.Close();
                    }));
            }
            finally
            {
                // This runs before the HostFiles scope is disposed, even when Run throws, so the
                // directory does not outlive the test.
                if (Directory.Exists(apierror)) Directory.Delete(apierror);
            }
        }

        Assert.Equal("Örnek Ticaret", unvan);
        Assert.Equal("2-Tekstil", sektor);
        Assert.Equal("Unvanı Gerekli", unvanRequired);
        Assert.True(openAfterRefusal);
        Assert.StartsWith("Müşteri Kayıt ApiError" + Environment.NewLine + "ApiError- ", apiError);
        Assert.StartsWith("SaveData= ", saveError);
        Assert.True(openAfterError);
        Assert.NotEqual("K5", kodu);
    }

    [Fact]
    public void ServissecformWritesTheChosenService()
    {
        // Two rows have TIP 10 and one has TIP 20. The asserted count of 2 shows that only TIP 10
        // rows reach serviscombo, so index 1 picks SERVIS2.
        GlobalClass.LisansData = "{\"Table\":[{\"TIP\":\"10\",\"ACK\":\"SERVIS1\"},{\"TIP\":\"20\",\"ACK\":\"Uygulama\"},{\"TIP\":\"10\",\"ACK\":\"SERVIS2\"}]}";
        string ini = HostFiles.Host("SolretorServis.ini");
        int listed = 0;
        using (new HostFiles(ini))
        {
            Run(() => new servissecform().ShowDialog(),
                On<servissecform>(form =>
                {
                    ComboBox services = Control<ComboBox>(form, "serviscombo");
                    listed = services.Items.Count;
                    services.SelectedIndex = 1;
                    Click(form, "button1");
                }));
            Assert.Contains("value=SERVIS2", File.ReadAllText(ini));
        }
        Assert.Equal(2, listed);
    }

    [Fact]
    public void LisansStartWithoutAnAddressAsksForItInIpform()
    {
        // MessageShow is true, so LisansStart may open windows. With RstServis.ini deleted, the
        // only step expects ipform, and the port typed there must reach both the ini file and the
        // client's ConnectionPort.
        LisansClientClass client = new LisansClientClass { UygulamaNo = "7", Versiyon = "1.0.0", MessageShow = true };
        bool started = false;
        using (new HostFiles(HostFiles.Host("RstServis.ini")))
        using (new KeptRegistry(@"software\rpos", @"SOFTWARE\SolretorReg"))
        {
            File.Delete(HostFiles.Host("RstServis.ini"));
            Run(() => started = client.LisansStart(),
                On<ipform>(form =>
                {
                    Control<TextBox>(form, "iptex").Text = "127.0.0.1";
                    Control<TextBox>(form, "porttex").Text = "15099";
                    Click(form, "button1");
                }));
            string ini = File.ReadAllText(HostFiles.Host("RstServis.ini"));
            Assert.Contains("ConnectionIp=127.0.0.1", ini);
            Assert.Contains("ConnectionPort=15099", ini);
        }
        Assert.True(started);
        Assert.Equal("15099", client.ConnectionPort);
    }

    [Fact]
    public void GuncellemeindirDownloadsTheUpdateWithProgress()
    {
        string site = Path.Combine(Path.GetTempPath(), "belvavik-site-" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(site);
        // An update that can be started: a program of Mono's own that prints its usage and exits.
        byte[] update = File.ReadAllBytes("/usr/lib/mono/4.5/gacutil.exe");
        // The served name is UYGULAMA, an underscore and EX2 of the first form below. The download
        // is expected in the host folder under that same name, byte for byte.
        File.WriteAllBytes(Path.Combine(site, "Uygulama_1.3.0.exe"), update);
        DialogResult found = DialogResult.None, missing = DialogResult.None;
        int progress = 0;
        using (new HostFiles(HostFiles.Host("Uygulama_1.3.0.exe"), HostFiles.Host("Uygulama_9.9.9.exe")))
        using (new StandIn("python3", "-m http.server --bind 127.0.0.1 18080 --directory \"" + site + "\"", 18080))
        {
            Run(() =>
            {
                Guncellemeindir form = new Guncellemeindir { downloadlink = "http://127.0.0.1:18080", EX2 = "1.3.0", UYGULAMA = "Uygulama" };
                // The bar is read in FormClosed, while the control still exists, because
                // ShowDialog returns only after the form has closed.
                form.FormClosed += (sender, e) => progress = Control<ProgressBar>(form, "progressBar1").Value;
                found = form.ShowDialog();
                // No file for 9.9.9 is served, so this second dialog must close by itself with
                // Cancel. Run gets no steps because neither dialog needs input.
                missing = new Guncellemeindir { downloadlink = "http://127.0.0.1:18080", EX2 = "9.9.9", UYGULAMA = "Uygulama" }.ShowDialog();
            });
            Assert.Equal(update, File.ReadAllBytes(HostFiles.Host("Uygulama_1.3.0.exe")));
        }
        Directory.Delete(site, true);
        Assert.Equal(DialogResult.OK, found);
        Assert.Equal(100, progress);
        Assert.Equal(DialogResult.Cancel, missing);
    }

    [Fact]
    public void UpdateFormOpens()
    {
        bool shown = false;
        Run(() => new UpdateForm().ShowDialog(),
            On<UpdateForm>(form =>
            {
                shown = form.Visible && form.Icon != null;
                form.Close();
            }));
        Assert.True(shown);
    }

    [Fact]
    public void RegyazWritesItsValuesUnderRpos()
    {
        using (new KeptRegistry(@"software\rpos"))
        {
            // All seven values must come back unchanged, in the order of the names below, from
            // HKEY_CURRENT_USER\software\rpos. This includes the ",14333" part of SqlServer.
            new RegClass { Logodatabase = "LOGODB", Rstdatabase = "RSTDB1", SqlUser = "sa", SqlPasword = "gizli", SqlServer = "127.0.0.1,14333", Logofirma = "001", Logodonem = "01" }.regyaz();
            Assert.Equal(new object[] { "LOGODB", "RSTDB1", "sa", "gizli", "127.0.0.1,14333", "001", "01" },
                Array.ConvertAll(new[] { "Logodatabase", "Rstdatabase", "SqlUser", "SqlPasword", "SqlServer", "Logofirma", "Logodonem" },
                    name => Registry.GetValue(@"HKEY_CURRENT_USER\software\rpos", name, null)));
        }
    }
}
