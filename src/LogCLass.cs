/*
 * Appends diagnostic text to files under a Log folder beside the assembly. Each method works out
 * the path again, creates the folder if needed and appends, so no setup call is required. Every
 * exception is swallowed, so logging never fails the caller.
 */
using System;
using System.Reflection;
using System.IO;

namespace BelvaVik
{
    public class LogCLass
    {
        public string ApplicationPath()
        {
            String apppath = "";
            try
            {
                apppath = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
            }
            catch (Exception)
            {
                apppath = "";
            }
            return apppath;
        }

        /// <summary>
        /// Each entry is the local timestamp, ":--&gt; ", the header, a newline, the message and a
        /// blank line, so entries are separated by an empty line in Log.txt.
        /// </summary>
        public void Log(string header, string message)
        {
            try
            {
                if (!Directory.Exists(ApplicationPath() + "\\Log"))
                {
                    Directory.CreateDirectory(ApplicationPath() + "\\Log");
                }

                File.AppendAllText(ApplicationPath() + @"\Log\Log.txt", DateTime.Now.ToString() + ":--> " + header + Environment.NewLine + message + Environment.NewLine + Environment.NewLine);
            }
            catch (System.Exception)
            {

            }
        }
        /// <summary>
        /// XmlData and RequestData write one value per line to their own files, with no timestamp.
        /// </summary>
        public void XmlData(string XmlData)
        {
            try
            {
                if (!Directory.Exists(ApplicationPath() + "\\Log"))
                {
                    Directory.CreateDirectory(ApplicationPath() + "\\Log");
                }

                File.AppendAllText(ApplicationPath() + @"\Log\XmlData.txt", XmlData + Environment.NewLine);
            }
            catch (System.Exception)
            {

            }
        }
        public void RequestData(string Data)
        {
            try
            {
                if (!Directory.Exists(ApplicationPath() + "\\Log"))
                {
                    Directory.CreateDirectory(ApplicationPath() + "\\Log");
                }

                File.AppendAllText(ApplicationPath() + @"\Log\RequestData.txt", Data + Environment.NewLine);
            }
            catch (System.Exception)
            {

            }
        }
    }
}
