/*
 * Keeps a register of database entries as DataSet XML in a file beside the assembly and answers
 * queries against it. WriteDatabase parses a "#"-separated record and appends it unless its
 * database name is already registered. ReadDatabase returns the entries for one application number
 * as XML or JSON. Both methods create the file when it is absent, and both build the same
 * five-column table "Table" inside a DataSet "DATA" before reading it. They take FIRMANO and
 * DONEMNO from GlobalClass, not from the caller, and report failures as a string starting with
 * "Error:" instead of throwing.
 */
using System;
using System.IO;
using System.Data;
using System.Xml;
using System.Reflection;

namespace BelvaVik.Global
{
    /// <summary>
    /// Keeps the local register of databases in Database.solretor beside the assembly.
    /// </summary>
    class DatabaseGetSetCLass
    {

        public string WriteDatabase(string Data)
        {
            // Runs before GlobalClass.FirmaNo and GlobalClass.DonemNo are read below.
            GlobalClass.ReadSetting();
            try
            {
                // Only the first three parts are used, in the order serial, application, database:
                // "S1#A2#db_x" gives SERINO S1, UYGULAMANO A2 and DATABASE db_x. Any extra parts
                // are ignored. With fewer than three parts, the indexing throws and the outer
                // catch returns an Error string.
                string[] tmparr = Data.Split(new string[] { "#" }, StringSplitOptions.None);
                string serinov = tmparr[0];
                string uygulamanov = tmparr[1];
                string databasev = tmparr[2];

                DataRow myNewRowxMain;
                DataSet myDataSetMain = new DataSet();
                myDataSetMain.Clear();
                myDataSetMain.DataSetName = "DATA";
                // The table and its columns are declared before ReadXml, so the file's elements
                // load into these fixed names as strings, and the same layout is written back
                // after a row is added.
                myDataSetMain.Tables.Add();
                myDataSetMain.Tables[0].TableName = "Table";
                myDataSetMain.Tables[0].Columns.Add("SERINO");
                myDataSetMain.Tables[0].Columns.Add("UYGULAMANO");
                myDataSetMain.Tables[0].Columns.Add("DATABASE");
                myDataSetMain.Tables[0].Columns.Add("FIRMANO");
                myDataSetMain.Tables[0].Columns.Add("DONEMNO");

                // On first use an empty register is written, so the ReadXml that follows always
                // has a file to read.
                if (!File.Exists(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location) + "\\Database.solretor"))
                {
                    myDataSetMain.WriteXml(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location) + "\\Database.solretor");
                }
                myDataSetMain.ReadXml(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location) + "\\Database.solretor");

                // If the database name is already present, the call returns "ok" without writing,
                // so a repeated registration adds no second row. The comparison is exact and
                // case-sensitive, and an empty DATABASE cell never matches.
                foreach (DataRow DataRowMain in myDataSetMain.Tables[0].Rows)
                {
                    if (DataRowMain["DATABASE"].Equals(databasev))
                    {
                        return "ok";
                    }
                }

                myNewRowxMain = myDataSetMain.Tables[0].NewRow();
                myNewRowxMain["SERINO"] = serinov;
                myNewRowxMain["UYGULAMANO"] = uygulamanov;
                myNewRowxMain["DATABASE"] = databasev;
                // int.Parse normalises the number, so "007" is stored as "7". A null or
                // non-integer value throws, and the cell stays empty instead of failing the whole
                // registration.
                try
                {
                    myNewRowxMain["FIRMANO"] = int.Parse(GlobalClass.FirmaNo).ToString();
                }
                catch
                {

                }
                try
                {
                    myNewRowxMain["DONEMNO"] = int.Parse(GlobalClass.DonemNo).ToString();
                }
                catch
                {

                }
                // The whole set, meaning the rows read from the file plus the new one, is
                // rewritten over the file.
                myDataSetMain.Tables[0].Rows.Add(myNewRowxMain);
                myDataSetMain.WriteXml(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location) + "\\Database.solretor");
                return "ok";
            }
            catch (Exception ex)
            {
                return "Error:" + ex.ToString();
            }
        }

        public string ReadDatabase(string DataType,string Data)
        {
            GlobalClass.ReadSetting();
            try
            {
                DataRow myNewRowxMain;

                // Two sets share one layout: myDataSetMain holds the file's rows, and
                // myDataSetRetMain collects only the rows to return.
                DataSet myDataSetRetMain = new DataSet();
                myDataSetRetMain.Clear();
                myDataSetRetMain.DataSetName = "DATA";
                myDataSetRetMain.Tables.Add();
                myDataSetRetMain.Tables[0].TableName = "Table";
                myDataSetRetMain.Tables[0].Columns.Add("SERINO");
                myDataSetRetMain.Tables[0].Columns.Add("UYGULAMANO");
                myDataSetRetMain.Tables[0].Columns.Add("DATABASE");
                myDataSetRetMain.Tables[0].Columns.Add("FIRMANO");
                myDataSetRetMain.Tables[0].Columns.Add("DONEMNO");


                DataSet myDataSetMain = new DataSet();
                myDataSetMain.Clear();
                myDataSetMain.DataSetName = "DATA";
                myDataSetMain.Tables.Add();
                myDataSetMain.Tables[0].TableName = "Table";
                myDataSetMain.Tables[0].Columns.Add("SERINO");
                myDataSetMain.Tables[0].Columns.Add("UYGULAMANO");
                myDataSetMain.Tables[0].Columns.Add("DATABASE");
                myDataSetMain.Tables[0].Columns.Add("FIRMANO");
                myDataSetMain.Tables[0].Columns.Add("DONEMNO");

                if (!File.Exists(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location) + "\\Database.solretor"))
                {
                    myDataSetMain.WriteXml(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location) + "\\Database.solretor");
                }
                myDataSetMain.ReadXml(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location) + "\\Database.solretor");
                
                // Rows are matched on UYGULAMANO by exact, case-sensitive string comparison. A
                // register with no matching rows yields an empty result, not an error.
                foreach (DataRow DataRowMain in myDataSetMain.Tables[0].Rows)
                {
                    if (DataRowMain["UYGULAMANO"].Equals(Data))
                    {
                        myNewRowxMain = myDataSetRetMain.Tables[0].NewRow();
                        // SERINO, UYGULAMANO and DATABASE are copied from the stored row. FIRMANO
                        // and DONEMNO below come from the current GlobalClass values, so the
                        // stored values for those two columns are not returned.
                        myNewRowxMain["SERINO"] = DataRowMain["SERINO"].ToString();
                        myNewRowxMain["UYGULAMANO"] = DataRowMain["UYGULAMANO"].ToString();
                        myNewRowxMain["DATABASE"] = DataRowMain["DATABASE"].ToString();
                        // As when writing, a null or non-integer setting leaves the cell empty.
                        // GetXml then omits that element from the row.
                        try
                        {
                            myNewRowxMain["FIRMANO"] = int.Parse(GlobalClass.FirmaNo).ToString();
                        }
                        catch
                        {
                            
                        }
                        try
                        {
                            myNewRowxMain["DONEMNO"] = int.Parse(GlobalClass.DonemNo).ToString();
                        }
                        catch
                        {
                            
                        }
                        myDataSetRetMain.Tables[0].Rows.Add(myNewRowxMain);
                    }
                }

                // DataType must be exactly "xml" or "json". Any other value falls through to the
                // empty string at the end, and a null DataType throws, which comes back as an
                // Error string.
                if(DataType.Equals("xml"))
                {
                    return myDataSetRetMain.GetXml();
                }
                else if (DataType.Equals("json"))
                {
                    // SerializeXNode writes a table with several rows as an array but a table with
                    // one row as a plain object. The replacements make a single row into a
                    // one-element array so callers can always read "Table" as a list.
                    System.Xml.Linq.XDocument doc = System.Xml.Linq.XDocument.Parse(myDataSetRetMain.GetXml());
                    string jsonText = Newtonsoft.Json.JsonConvert.SerializeXNode(doc);
                    // One-row trace: {"DATA":{"Table":{"SERINO":"S1",...}}} becomes
                    // {"DATA":{"Table":[{"SERINO":"S1",...}}} here. With two or more rows the JSON
                    // already reads "Table":[{, so this pattern does not match and nothing
                    // changes.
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
                    // This closes the array opened above. It relies on the row object ending the
                    // document, where three closing braces meet: ...}}} becomes ...}]}},
                    // completing {"DATA":{"Table":[{...}]}}. With several rows the text ends in
                    // }]}}, so this does not match.
                    jsonText = jsonText.Replace("}}}", "}]}}");
                    // These variants cover a table key that follows a comma rather than an opening
                    // brace, with the same single-object-to-array rewrite.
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
                    return jsonText;

                }
            }
            catch (Exception ex)
            {
                return "Error:" + ex.ToString(); 
            }
            // Reached only when DataType is neither "xml" nor "json".
            return "";
        }
    }
}
