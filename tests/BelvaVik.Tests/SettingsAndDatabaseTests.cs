/*
 * Sends Getsetting, SetDatabase and GetDatabase requests through MainClass.GetData, whose request
 * is the command, the output format and the '#'-separated arguments between "<>#<>" marks.
 * SetDatabase tests keep the Database.solretor beside BelvaVik.dll in a HostFiles, so their
 * registrations are removed afterwards.
 */
using System.Xml.Linq;
using BelvaVik;
using Newtonsoft.Json.Linq;
using Xunit;

[Collection("host")]
public class SettingsAndDatabaseTests
{
    private static string GetData(string request) => new MainClass().GetData(request);

    [Fact]
    public void GetsettingGivesTheSettingsRowAsJsonAndXml()
    {
        JObject json = JObject.Parse(GetData("Getsetting<>#<>json<>#<><>#<>"));
        JToken row = json["DATA"]["Table"][0];
        Assert.Equal("127.0.0.1,14333", (string)row["SqlServer"]);
        Assert.Equal("LOGODB", (string)row["LogoDatabase"]);
        Assert.Equal("1", (string)row["ObjectFlag"]);
        Assert.Equal("LOGO", (string)row["ObjectUser"]);

        XElement xml = XElement.Parse(GetData("Getsetting<>#<>xml<>#<><>#<>"));
        Assert.Equal("001", (string)xml.Element("Table").Element("FirmaNo"));
        Assert.Equal("LOGO", (string)xml.Element("Table").Element("ObjectPassword"));
    }

    [Fact]
    public void SetDatabaseRegistersOnceAndGetDatabaseReadsItBack()
    {
        using (new HostFiles(HostFiles.Library("Database.solretor")))
        {
            // SN1 and SN2 both register for 77 and SN3 for 78; each answers "ok".
            Assert.Equal("ok", GetData("SetDatabase<>#<><>#<><>#<>SN1#77#LOGODB"));
            Assert.Equal("ok", GetData("SetDatabase<>#<><>#<><>#<>SN2#77#LOGODB"));
            Assert.Equal("ok", GetData("SetDatabase<>#<><>#<><>#<>SN3#78#OTHERDB"));

            JArray rows = (JArray)JObject.Parse(GetData("GetDatabase<>#<>json<>#<><>#<>77"))["DATA"]["Table"];
            // Only SN1 comes back for 77: the second registration for the same number neither
            // added a row nor replaced the first; FIRMANO and DONEMNO are 1 though no request gave
            // them.
            JToken row = Assert.Single(rows);
            Assert.Equal("SN1", (string)row["SERINO"]);
            Assert.Equal("LOGODB", (string)row["DATABASE"]);
            Assert.Equal("1", (string)row["FIRMANO"]);
            Assert.Equal("1", (string)row["DONEMNO"]);

            XElement xml = XElement.Parse(GetData("GetDatabase<>#<>xml<>#<><>#<>78"));
            Assert.Equal("OTHERDB", (string)Assert.Single(xml.Elements("Table")).Element("DATABASE"));

            // An unregistered number gives DATA null rather than an empty table.
            Assert.Equal("{\"DATA\":null}", GetData("GetDatabase<>#<>json<>#<><>#<>99"));
        }
    }

    [Fact]
    public void SetDatabaseWithFewerThanThreePartsGivesAnError()
    {
        using (new HostFiles(HostFiles.Library("Database.solretor")))
        {
            // Serial and number without a database make two parts, which gives an error instead of
            // "ok".
            Assert.StartsWith("Error:", GetData("SetDatabase<>#<><>#<><>#<>SN1#77"));
        }
    }
}
