/*
 * Dispatches a single delimited request string to the handler class for its operation type and
 * returns that handler's string result. Operation names are compared case-insensitively with the
 * Islemler.IslemTuru enum names. Every error comes back as exception text rather than being
 * thrown.
 */
using System;
using System.Windows.Forms;
using BelvaVik;
using BelvaVik.Global;
using BelvaVik.Lisans;

namespace BelvaVik
{
    public class MainClass
    {
        /// <summary>
        /// value must contain at least four parts separated by "&lt;&gt;#&lt;&gt;": operation, data
        /// type, name and payload. Example:
        /// "Getsetting&lt;&gt;#&lt;&gt;json&lt;&gt;#&lt;&gt;x&lt;&gt;#&lt;&gt;" calls
        /// SettingClass.GetSetting("json").
        /// </summary>
        public string GetData(string value)
        {
            // The split happens outside the try, so a null value throws to the caller instead of
            // being returned as text.
            string[] spstr = value.Split(new string[] { "<>#<>" }, StringSplitOptions.None);

            try
            {
                // Fewer than four parts makes these indexes throw IndexOutOfRangeException, which
                // the outer catch returns as text.
                String IslemTuru = spstr[0];
                String DataType = spstr[1];
                String DataName = spstr[2];
                String VT_WRITE = spstr[3];

                #region License
                // Both sides are lowercased, so "LICENSE" and "license" both match License.
                if (IslemTuru.ToLowerInvariant().Equals(Islemler.IslemTuru.License.ToString().ToLower()))
                {
                    try
                    {
                        LisansClass lc = new LisansClass();
                        return lc.GetLisans(DataType, VT_WRITE);
                    }
                    catch (Exception ex)
                    {
                        return ex.ToString();
                    }
                }
                #endregion [License]

                #region Getsetting
                if (IslemTuru.ToLowerInvariant().Equals(Islemler.IslemTuru.Getsetting.ToString().ToLower()))
                {
                    try
                    {
                        SettingClass sc = new SettingClass();
                        return sc.GetSetting(DataType);
                    }
                    catch (Exception ex)
                    {
                        return ex.ToString();
                    }
                }
                #endregion [Getsetting]

                #region Sqlquery
                if (IslemTuru.ToLowerInvariant().Equals(Islemler.IslemTuru.Sqlquery.ToString().ToLower()))
                {
                    try
                    {
                        SqlQueryClass sc = new SqlQueryClass();
                        return sc.SqlQuery(DataType, VT_WRITE);
                    }
                    catch (Exception ex)
                    {
                        return ex.ToString();
                    }
                }
                #endregion [Sqlquery]


                #region SetDatabase
                if (IslemTuru.ToLowerInvariant().Equals(Islemler.IslemTuru.SetDatabase.ToString().ToLower()))
                {
                    try
                    {
                        // SetDatabase passes only the payload, while GetDatabase also passes the
                        // data type.
                        DatabaseGetSetCLass dbgs = new DatabaseGetSetCLass();
                        return dbgs.WriteDatabase(VT_WRITE);
                    }
                    catch (Exception ex)
                    {
                        return ex.ToString();
                    }
                }
                #endregion [SetDatabase]

                #region GetDatabase
                if (IslemTuru.ToLowerInvariant().Equals(Islemler.IslemTuru.GetDatabase.ToString().ToLower()))
                {
                    try
                    {
                        DatabaseGetSetCLass dbgs = new DatabaseGetSetCLass();
                        return dbgs.ReadDatabase(DataType, VT_WRITE);
                    }
                    catch (Exception ex)
                    {
                        return ex.ToString();
                    }
                }
                #endregion [GetDatabase]


            }
            catch (Exception ex)
            {
                return ex.ToString();
            }

            // An operation name that matches no branch returns an empty string.
            return "";
        }
    }
}
