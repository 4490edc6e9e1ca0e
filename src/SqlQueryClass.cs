/*
 * Runs one SQL text against the configured server and returns the result as an XML or JSON string.
 * The connection string is rebuilt on every call from GlobalClass settings, the session date
 * format is set, and placeholder tokens in the query are replaced with database, firm and period
 * values before the query is written to SqlQuery.txt and run. Results fill a DataSet named DATA;
 * for "json" the XML is converted with Json.NET and then patched with string replacements.
 * Failures come back as strings beginning "Error:" instead of exceptions, so callers must check
 * that prefix.
 */
using Newtonsoft.Json;
using System;
using System.Data.SqlClient;
using System.Data;
using System.IO;
using System.Xml.Linq;
using System.Reflection;

namespace BelvaVik
{
    public class SqlQueryClass
    {
        public string SqlQuery(string DataType, string Query)
        {
            SqlConnection con = new SqlConnection();
            SqlCommand cmd = new SqlCommand();
            GlobalClass.ReadSetting();
            DataSet ds = new DataSet();
            ds.Clear();
            ds.DataSetName = "DATA";
            try
            {
                // No database is named here, so tables must be reached through the database
                // prefixes substituted below.
                con.ConnectionString = "Server=" + GlobalClass.SqlServer + ";User ID=" + GlobalClass.SqlUser + ";Password=" + GlobalClass.SqlPassword;
                try
                {
                    con.Open();
                    if (con.State == ConnectionState.Open)
                    {
                        cmd.Connection = con;
                        // Runs on the same connection before the query, so date literals in the
                        // query are read as day-month-year for this session.
                        cmd.CommandText = "Set DateFormat dmy";
                        cmd.ExecuteNonQuery();
                        string newQuery = Query;

                        // Case-insensitive: "ld.." and "LD.." both become the configured database
                        // name followed by "..".
                        newQuery = System.Text.RegularExpressions.Regex.Replace(newQuery, "LD\\.\\.", GlobalClass.LogoDatabase + "..", System.Text.RegularExpressions.RegexOptions.IgnoreCase);
                        newQuery = System.Text.RegularExpressions.Regex.Replace(newQuery, "LFD\\.\\.", GlobalClass.LogoFirmaDatabase + "..", System.Text.RegularExpressions.RegexOptions.IgnoreCase);

                        // Example: with FirmaNo "001" and DonemNo "01", "LG_000_00_LINE" becomes
                        // "LG_001_00_LINE" and then "LG_001_01_LINE"; the second pass runs on the
                        // result of the first.
                        newQuery = System.Text.RegularExpressions.Regex.Replace(newQuery, "_000_", "_" + GlobalClass.FirmaNo + "_", System.Text.RegularExpressions.RegexOptions.IgnoreCase);
                        newQuery = System.Text.RegularExpressions.Regex.Replace(newQuery, "_00_", "_" + GlobalClass.DonemNo + "_", System.Text.RegularExpressions.RegexOptions.IgnoreCase);
                        // The file is overwritten on each call, so it holds only the last
                        // substituted query.
                        File.WriteAllText(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location) + "\\SqlQuery.txt", newQuery);
                        SqlDataAdapter adapter = new SqlDataAdapter(newQuery, con);
                        // Each result set of the batch becomes a table named Table, Table1, Table2
                        // and so on inside the DATA root.
                        adapter.Fill(ds);
                        // Any DataType other than "xml" or "json" still runs the query, then
                        // leaves both branches and ends at the empty-string return.
                        if (DataType.Equals("xml"))
                        {
                            try
                            {
                                con.Close();
                            }
                            catch (Exception)
                            {

                            }
                            return ds.GetXml();
                        }
                        else if (DataType.Equals("json"))
                        {
                            // Json.NET turns a repeated element into an array but a single one
                            // into a plain object. The replacements below wrap single-row tables
                            // in brackets, so one table with one row gives the same array shape as
                            // with many rows.
                            XDocument doc = XDocument.Parse(ds.GetXml());
                            string jsonText = JsonConvert.SerializeXNode(doc);

                            // Example: {"DATA":{"Table":{"A":"1"}}} becomes
                            // {"DATA":{"Table":[{"A":"1"}}} here, and the "}}}" rule below turns
                            // the end into "}]}}".
                            jsonText = jsonText.Replace("{\"Table\":{", "{\"Table\":[{");
                            jsonText = jsonText.Replace("{\"Table1\":{", "{\"Table1\":[{");
                            jsonText = jsonText.Replace("{\"Table2\":{", "{\"Table2\":[{");
                            jsonText = jsonText.Replace("{\"Table3\":{", "{\"Table3\":[{");
                            jsonText = jsonText.Replace("{\"Table4\":{", "{\"Table4\":[{");
                            jsonText = jsonText.Replace("{\"Table5\":{", "{\"Table5\":[{");
                            jsonText = jsonText.Replace("{\"Table6\":{", "{\"Table6\":[{");
                            jsonText = jsonText.Replace("{\"Table7\":{", "{\"Table7\":[{");
                            jsonText = jsonText.Replace("{\"Table8\":{", "{\"Table8\":[{");
                            jsonText = jsonText.Replace("{\"Table9\":{", "{\"Table9\":[{");
                            jsonText = jsonText.Replace("{\"Table10\":{", "{\"Table10\":[{");
                            jsonText = jsonText.Replace("{\"Table11\":{", "{\"Table11\":[{");
                            jsonText = jsonText.Replace("{\"Table12\":{", "{\"Table12\":[{");
                            jsonText = jsonText.Replace("{\"Table13\":{", "{\"Table13\":[{");
                            jsonText = jsonText.Replace("{\"Table14\":{", "{\"Table14\":[{");
                            jsonText = jsonText.Replace("{\"Table15\":{", "{\"Table15\":[{");
                            jsonText = jsonText.Replace("}}}", "}]}}");
                            // Same opening fix for tables that follow another table after a comma;
                            // only the names Table through Table15 are covered.
                            jsonText = jsonText.Replace(",\"Table\":{", ",\"Table\":[{");
                            jsonText = jsonText.Replace(",\"Table1\":{", ",\"Table1\":[{");
                            jsonText = jsonText.Replace(",\"Table2\":{", ",\"Table2\":[{");
                            jsonText = jsonText.Replace(",\"Table3\":{", ",\"Table3\":[{");
                            jsonText = jsonText.Replace(",\"Table4\":{", ",\"Table4\":[{");
                            jsonText = jsonText.Replace(",\"Table5\":{", ",\"Table5\":[{");
                            jsonText = jsonText.Replace(",\"Table6\":{", ",\"Table6\":[{");
                            jsonText = jsonText.Replace(",\"Table7\":{", ",\"Table7\":[{");
                            jsonText = jsonText.Replace(",\"Table8\":{", ",\"Table8\":[{");
                            jsonText = jsonText.Replace(",\"Table9\":{", ",\"Table9\":[{");
                            jsonText = jsonText.Replace(",\"Table10\":{", ",\"Table10\":[{");
                            jsonText = jsonText.Replace(",\"Table11\":{", ",\"Table11\":[{");
                            jsonText = jsonText.Replace(",\"Table12\":{", ",\"Table12\":[{");
                            jsonText = jsonText.Replace(",\"Table13\":{", ",\"Table13\":[{");
                            jsonText = jsonText.Replace(",\"Table14\":{", ",\"Table14\":[{");
                            jsonText = jsonText.Replace(",\"Table15\":{", ",\"Table15\":[{");
                            // Closes the array that was opened for the preceding single-row table,
                            // so "},\"Table1\":[" becomes "}],\"Table1\":[".
                            jsonText = jsonText.Replace("},\"Table1\":[", "}],\"Table1\":[");
                            jsonText = jsonText.Replace("},\"Table2\":[", "}],\"Table2\":[");
                            jsonText = jsonText.Replace("},\"Table3\":[", "}],\"Table3\":[");
                            jsonText = jsonText.Replace("},\"Table4\":[", "}],\"Table4\":[");
                            jsonText = jsonText.Replace("},\"Table5\":[", "}],\"Table5\":[");
                            jsonText = jsonText.Replace("},\"Table6\":[", "}],\"Table6\":[");
                            jsonText = jsonText.Replace("},\"Table7\":[", "}],\"Table7\":[");
                            jsonText = jsonText.Replace("},\"Table8\":[", "}],\"Table8\":[");
                            jsonText = jsonText.Replace("},\"Table9\":[", "}],\"Table9\":[");
                            jsonText = jsonText.Replace("},\"Table10\":[", "}],\"Table10\":[");
                            jsonText = jsonText.Replace("},\"Table11\":[", "}],\"Table11\":[");
                            jsonText = jsonText.Replace("},\"Table12\":[", "}],\"Table12\":[");
                            jsonText = jsonText.Replace("},\"Table13\":[", "}],\"Table13\":[");
                            jsonText = jsonText.Replace("},\"Table14\":[", "}],\"Table14\":[");
                            jsonText = jsonText.Replace("},\"Table15\":[", "}],\"Table15\":[");
                            try
                            {
                                con.Close();
                            }
                            catch (Exception)
                            {

                            }
                            return jsonText;
                        }
                    }
                    else
                    {
                        try
                        {
                            con.Close();
                        }
                        catch (Exception)
                        {

                        }
                        return "Error: Sql Bağlantı Sağlanamadı";
                    }

                }
                catch (Exception ex)
                {
                    try
                    {
                        con.Close();
                    }
                    catch (Exception)
                    {

                    }
                    // Reached when Open, the date-format command, the query or the conversion
                    // throws; the full exception text is appended to the message.
                    return "Error: Sql Bağlantı Sağlanamadı: " + ex.ToString();
                }
            }
            catch (Exception ex)
            {
                // Catches failures outside the inner try, such as building the connection string.
                return "Error: " + ex.ToString();
            }
            try
            {
                con.Close();
            }
            catch (Exception)
            {

            }
            return "";
        }
    }
}
