/*
 * Reads the connection settings from Settings.ini and returns them as XML or JSON text. The values
 * go into a one-row DataSet named DATA with a table named Table. For JSON, the XML form is
 * converted with Json.NET and its text is patched so that tables appear as arrays.
 */
using System;
using System.Data;
using System.Windows.Forms;
using System.Xml.Linq;
using Newtonsoft.Json;
using System.Reflection;
using System.IO;

namespace BelvaVik
{
    class SettingClass
    {
        /// <summary>
        /// DataType is compared case-sensitively: only "xml" or "json" produce output, and anything
        /// else returns "". Errors, including a null DataType, return "Error: " followed by the
        /// exception.
        /// </summary>
        public string GetSetting(string DataType)
        {
            try
            {
                // Uses the same ini keys as GlobalClass.ReadSetting but does not touch its static
                // fields, so the two can disagree if the file changes between calls.
                inifile ini = new inifile(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location) + "\\Settings.ini");

                DataSet ds = new DataSet();

                ds.Clear();
                ds.DataSetName = "DATA";
                ds.Tables.Add();
                ds.Tables[ds.Tables.Count - 1].TableName = "Table";
                ds.Tables[ds.Tables.Count - 1].Columns.Add("SqlServer");
                ds.Tables[ds.Tables.Count - 1].Columns.Add("SqlUser");
                ds.Tables[ds.Tables.Count - 1].Columns.Add("SqlPassword");
                ds.Tables[ds.Tables.Count - 1].Columns.Add("LogoDatabase");
                ds.Tables[ds.Tables.Count - 1].Columns.Add("LogoFirmaDatabase");
                ds.Tables[ds.Tables.Count - 1].Columns.Add("Firma");
                ds.Tables[ds.Tables.Count - 1].Columns.Add("Donem");
                ds.Tables[ds.Tables.Count - 1].Columns.Add("FirmaNo");
                ds.Tables[ds.Tables.Count - 1].Columns.Add("DonemNo");
                ds.Tables[ds.Tables.Count - 1].Columns.Add("SolretorDatabase1");
                ds.Tables[ds.Tables.Count - 1].Columns.Add("SolretorDatabase2");
                ds.Tables[ds.Tables.Count - 1].Columns.Add("ObjectFlag");
                ds.Tables[ds.Tables.Count - 1].Columns.Add("ObjectUser");
                ds.Tables[ds.Tables.Count - 1].Columns.Add("ObjectPassword");

                // Exactly one row is added, and keys missing from the file become empty strings.
                DataRow dr = ds.Tables[ds.Tables.Count - 1].NewRow();
                dr["SqlServer"] = ini.Read("Sql", "server");
                dr["SqlUser"] = ini.Read("Sql", "sa");
                dr["SqlPassword"] = ini.Read("Sql", "password");
                dr["LogoDatabase"] = ini.Read("Sql", "logodatabase");
                dr["LogoFirmaDatabase"] = ini.Read("Sql", "logofirmadatabase");
                dr["Firma"] = ini.Read("Sql", "firma");
                dr["Donem"] = ini.Read("Sql", "donem");
                dr["FirmaNo"] = ini.Read("Sql", "firmano");
                dr["DonemNo"] = ini.Read("Sql", "donemno");
                dr["SolretorDatabase1"] = ini.Read("Sql", "rstdatabase1");
                dr["SolretorDatabase2"] = ini.Read("Sql", "rstdatabase2");
                dr["ObjectFlag"] = ini.Read("obj", "objflag");
                dr["ObjectUser"] = ini.Read("obj", "objuser");
                dr["ObjectPassword"] = ini.Read("obj", "objpasword");

                ds.Tables[ds.Tables.Count - 1].Rows.Add(dr);


                if(DataType.Equals("xml"))
                {
                    // The XML has the form <DATA><Table>…columns…</Table></DATA>.
                    return ds.GetXml();
                }
                if (DataType.Equals("json"))
                {
                    // Json.NET turns a single repeated element into an object, not an array, so
                    // {"DATA":{"Table":{...}}} comes out for one row.
                    XDocument doc = XDocument.Parse(ds.GetXml());
                    String json = JsonConvert.SerializeXNode(doc);

                    // Opening a table right after "{" adds "[": {"DATA":{"Table":{ becomes
                    // {"DATA":{"Table":[{, which only covers names from Table to Table15.
                    json = json.Replace("{\"Table\":{", "{\"Table\":[{");
                    json = json.Replace("{\"Table1\":{", "{\"Table1\":[{");
                    json = json.Replace("{\"Table2\":{", "{\"Table2\":[{");
                    json = json.Replace("{\"Table3\":{", "{\"Table3\":[{");
                    json = json.Replace("{\"Table4\":{", "{\"Table4\":[{");
                    json = json.Replace("{\"Table5\":{", "{\"Table5\":[{");
                    json = json.Replace("{\"Table6\":{", "{\"Table6\":[{");
                    json = json.Replace("{\"Table7\":{", "{\"Table7\":[{");
                    json = json.Replace("{\"Table8\":{", "{\"Table8\":[{");
                    json = json.Replace("{\"Table9\":{", "{\"Table9\":[{");
                    json = json.Replace("{\"Table10\":{", "{\"Table10\":[{");
                    json = json.Replace("{\"Table11\":{", "{\"Table11\":[{");
                    json = json.Replace("{\"Table12\":{", "{\"Table12\":[{");
                    json = json.Replace("{\"Table13\":{", "{\"Table13\":[{");
                    json = json.Replace("{\"Table14\":{", "{\"Table14\":[{");
                    json = json.Replace("{\"Table15\":{", "{\"Table15\":[{");
                    // Closes the array at the end of the document: ...}}} becomes ...}]}}, giving
                    // {"DATA":{"Table":[{...}]}} for the single row here.
                    json = json.Replace("}}}", "}]}}");

                    // This block opens tables that follow another table after a comma, for layouts
                    // with more than one table.
                    json = json.Replace(",\"Table\":{", ",\"Table\":[{");
                    json = json.Replace(",\"Table1\":{", ",\"Table1\":[{");
                    json = json.Replace(",\"Table2\":{", ",\"Table2\":[{");
                    json = json.Replace(",\"Table3\":{", ",\"Table3\":[{");
                    json = json.Replace(",\"Table4\":{", ",\"Table4\":[{");
                    json = json.Replace(",\"Table5\":{", ",\"Table5\":[{");
                    json = json.Replace(",\"Table6\":{", ",\"Table6\":[{");
                    json = json.Replace(",\"Table7\":{", ",\"Table7\":[{");
                    json = json.Replace(",\"Table8\":{", ",\"Table8\":[{");
                    json = json.Replace(",\"Table9\":{", ",\"Table9\":[{");
                    json = json.Replace(",\"Table10\":{", ",\"Table10\":[{");
                    json = json.Replace(",\"Table11\":{", ",\"Table11\":[{");
                    json = json.Replace(",\"Table12\":{", ",\"Table12\":[{");
                    json = json.Replace(",\"Table13\":{", ",\"Table13\":[{");
                    json = json.Replace(",\"Table14\":{", ",\"Table14\":[{");
                    json = json.Replace(",\"Table15\":{", ",\"Table15\":[{");

                    // When a table already renders as an array (several rows), the "}" before the
                    // next TableN gets a "]" to close the previous table's array that was opened
                    // above.
                    json = json.Replace("},\"Table1\":[", "}],\"Table1\":[");
                    json = json.Replace("},\"Table2\":[", "}],\"Table2\":[");
                    json = json.Replace("},\"Table3\":[", "}],\"Table3\":[");
                    json = json.Replace("},\"Table4\":[", "}],\"Table4\":[");
                    json = json.Replace("},\"Table5\":[", "}],\"Table5\":[");
                    json = json.Replace("},\"Table6\":[", "}],\"Table6\":[");
                    json = json.Replace("},\"Table7\":[", "}],\"Table7\":[");
                    json = json.Replace("},\"Table8\":[", "}],\"Table8\":[");
                    json = json.Replace("},\"Table9\":[", "}],\"Table9\":[");
                    json = json.Replace("},\"Table10\":[", "}],\"Table10\":[");
                    json = json.Replace("},\"Table11\":[", "}],\"Table11\":[");
                    json = json.Replace("},\"Table12\":[", "}],\"Table12\":[");
                    json = json.Replace("},\"Table13\":[", "}],\"Table13\":[");
                    json = json.Replace("},\"Table14\":[", "}],\"Table14\":[");
                    json = json.Replace("},\"Table15\":[", "}],\"Table15\":[");

                    return json;
                }
                
                // Reached when DataType is neither "xml" nor "json".
                return "";

            }
            catch (Exception ex)
            {
                return "Error: " + ex.ToString();
            }
        }


    }
}
