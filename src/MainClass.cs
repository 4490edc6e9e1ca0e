using System;
using System.Windows.Forms;
using BelvaVik;
using BelvaVik.Global;
using BelvaVik.Lisans;

namespace BelvaVik
{
    public class MainClass
    {
        public string GetData(string value)
        {
            LogCLass logging = new LogCLass();
            string data = value;
            string[] spstr = data.Split(new string[] { "<>#<>" }, StringSplitOptions.None);

            try
            {
                String IslemTuru = spstr[0];
                String DataType = spstr[1];
                String DataName = spstr[2];
                String VT_WRITE = spstr[3];

                #region License
                if (IslemTuru.ToLowerInvariant().ToString().Equals(Islemler.IslemTuru.License.ToString().ToLower().ToString()))
                {
                    try
                    {
                        LisansClass lc = new LisansClass();
                        return lc.GetLisans(DataType.ToString(), VT_WRITE);
                    }
                    catch (Exception ex)
                    {
                        return ex.ToString();
                    }
                }
                #endregion [License]

                #region Getsetting
                if (IslemTuru.ToLowerInvariant().ToString().Equals(Islemler.IslemTuru.Getsetting.ToString().ToLower().ToString()))
                {
                    try
                    {
                        SettingClass sc = new SettingClass();
                        return sc.GetSetting(DataType.ToString());
                    }
                    catch (Exception ex)
                    {
                        return ex.ToString();
                    }
                }
                #endregion [Getsetting]

                #region Sqlquery
                if (IslemTuru.ToLowerInvariant().ToString().Equals(Islemler.IslemTuru.Sqlquery.ToString().ToLower().ToString()))
                {
                    try
                    {
                        SqlQueryClass sc = new SqlQueryClass();
                        return sc.SqlQuery(DataType.ToString(), VT_WRITE);
                    }
                    catch (Exception ex)
                    {
                        return ex.ToString();
                    }
                }
                #endregion [Sqlquery]


                #region SetDatabase
                if (IslemTuru.ToLowerInvariant().ToString().Equals(Islemler.IslemTuru.SetDatabase.ToString().ToLower().ToString()))
                {
                    try
                    {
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
                if (IslemTuru.ToLowerInvariant().ToString().Equals(Islemler.IslemTuru.GetDatabase.ToString().ToLower().ToString()))
                {
                    try
                    {
                        DatabaseGetSetCLass dbgs = new DatabaseGetSetCLass();
                        return dbgs.ReadDatabase(DataType.ToString(), VT_WRITE);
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

            return "";
        }
    }
}
