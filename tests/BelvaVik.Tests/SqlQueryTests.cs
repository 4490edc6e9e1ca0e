/*
 * Starts the SQL server from stubs on port 14333, the address Settings.ini gives, once for the
 * class, and seeds it through the same Sqlquery request the tests use. The tests check that short
 * database prefixes and zeroed firm and period numbers in queries are rewritten to the seeded
 * names, and that results come back as JSON arrays or DataSet XML.
 */
using System;
using System.IO;
using System.Xml.Linq;
using BelvaVik;
using Newtonsoft.Json.Linq;
using Xunit;

/// <summary>The SQL Server stand-in on the port that Settings.ini names, with two tables.</summary>
public sealed class SqlServerFixture : IDisposable
{
    public readonly string DataDir = Path.Combine(Path.GetTempPath(), "belvavik-sql-" + Guid.NewGuid().ToString("N"));
    private readonly StandIn server;

    public SqlServerFixture()
    {
        // The StandIn constructor returns only once the port accepts a connection, so seeding can
        // follow at once.
        server = new StandIn("SqlServer", 14333, DataDir);
        // Written under the names the rewriting gives (LOGODB, LOGOFIRMADB, firm 001, period 01).
        new MainClass().GetData("Sqlquery<>#<>json<>#<><>#<>CREATE TABLE LOGODB..LG_001_01_ITEMS (CODE, NAME); "
            + "INSERT INTO LOGODB..LG_001_01_ITEMS VALUES ('A1', 'Elma'), ('A2', 'Armut'); "
            + "CREATE TABLE LOGOFIRMADB..FIRMS (NR, NAME); INSERT INTO LOGOFIRMADB..FIRMS VALUES (1, 'Birinci Firma')");
    }

    public void Dispose()
    {
        server.Dispose();
        Directory.Delete(DataDir, true);
    }
}

[Collection("host")]
public class SqlQueryTests : IClassFixture<SqlServerFixture>
{
    private static string GetData(string request) => new MainClass().GetData(request);

    [Fact]
    public void RewrittenNamesFindTheTablesAndEachResultSetIsAnArray()
    {
        // LD and lfd are rewritten to the two seeded databases and 000_00 to firm 001, period 01;
        // two statements give Table and Table1, and Table1 is an array even with one row.
        JObject json = JObject.Parse(GetData("Sqlquery<>#<>json<>#<><>#<>SELECT CODE, NAME FROM LD..LG_000_00_ITEMS ORDER BY CODE; SELECT NAME FROM lfd..FIRMS"));
        JArray items = (JArray)json["DATA"]["Table"];
        Assert.Equal(new[] { "Elma", "Armut" }, new[] { (string)items[0]["NAME"], (string)items[1]["NAME"] });
        JArray firms = Assert.IsType<JArray>(json["DATA"]["Table1"]);
        Assert.Equal("Birinci Firma", (string)Assert.Single(firms)["NAME"]);
    }

    [Fact]
    public void XmlGivesTheDataSetXml()
    {
        XElement xml = XElement.Parse(GetData("Sqlquery<>#<>xml<>#<><>#<>SELECT CODE FROM LD..LG_000_00_ITEMS WHERE NAME = 'Armut'"));
        Assert.Equal("DATA", xml.Name.LocalName);
        Assert.Equal("A2", (string)Assert.Single(xml.Elements("Table")).Element("CODE"));
    }

    [Fact]
    public void AMissingTableOrAStoppedServerGivesTheConnectionError()
    {
        // A missing table gives the same error prefix as an unreachable server.
        Assert.StartsWith("Error: Sql Bağlantı Sağlanamadı: ", GetData("Sqlquery<>#<>json<>#<><>#<>SELECT * FROM LD..NOTHERE"));

        string settings = HostFiles.Library("Settings.ini");
        using (new HostFiles(settings))
        {
            // Port 14399 has no listener; the HostFiles puts the settings beside BelvaVik.dll back
            // afterwards.
            File.WriteAllText(settings, File.ReadAllText(settings).Replace("127.0.0.1,14333", "127.0.0.1,14399"));
            Assert.StartsWith("Error: Sql Bağlantı Sağlanamadı: ", GetData("Sqlquery<>#<>json<>#<><>#<>SELECT 1"));
        }
    }
}
