/*
 * Provides unrelated web helpers that work on the current HttpContext or on plain values: JSON and
 * XML building, reversible DES encryption of strings, stripping of script-like characters, error
 * logging to a text file, client address and operating-system lookup, and sign-out. The only state
 * the methods use is the private key string: Encrypt and Decrypt build their cipher key from it,
 * and Logoff uses it as a cache entry name. Methods that touch HttpContext.Current must run inside
 * a request.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Data;
using System.Data.Common;
using System.IO;


using System.Linq;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Web;


namespace ELVABEX.Web.Helper.Helper
{
    public static class Common
    {
        static string strmsg = string.Empty;
        private static readonly string key = "YOUR_KEY_HERE";
        /// <summary>
        /// Serializes the dictionary as one flat JSON object, with each key as a property name and
        /// its string as the value.
        /// </summary>
        public static string CreateJson(Dictionary<string, string> dictionary)
        {
            return JsonConvert.SerializeObject(dictionary);
        }

        /// <summary>
        /// Reads the client details stored under the ClientModel session entry through
        /// SessionHelper.
        /// </summary>
        public static ELVABEX.Web.Models.Model.ClientsDetails GetCurrentClientDetails()
        {
            return Helper.SessionHelper.SessionGetObject<ELVABEX.Web.Models.Model.ClientsDetails>("ClientModel");
        }

        /// <summary>
        /// Encrypts with DES using the provider's default CBC mode and PKCS7 padding, a fixed IV
        /// and a key taken from the first eight characters of key, then Base64-encodes the result.
        /// Padding fills whole 8-byte blocks, so a 5-byte input becomes 8 bytes (12 Base64
        /// characters) and an 8-byte input becomes 16 bytes (24 characters).
        /// </summary>
        public static string Encrypt(string strText)
        {
            byte[] IV = { 1, 2, 3, 4, 5, 6, 7, 8 };
            byte[] byKey = System.Text.Encoding.UTF8.GetBytes(key.Substring(0, 8));
            DESCryptoServiceProvider des = new DESCryptoServiceProvider();
            byte[] inputByteArray = Encoding.UTF8.GetBytes(strText);
            MemoryStream ms = new MemoryStream();
            CryptoStream cs = new CryptoStream(ms, des.CreateEncryptor(byKey, IV), CryptoStreamMode.Write);
            cs.Write(inputByteArray, 0, inputByteArray.Length);
            cs.FlushFinalBlock();
            return Convert.ToBase64String(ms.ToArray());
        }


        /// <summary>
        /// Reverses Encrypt with the same key and IV. Text that isn't valid Base64 throws
        /// FormatException, and data made with another key usually fails on padding with
        /// CryptographicException.
        /// </summary>
        public static string Decrypt(string strText)
        {
            byte[] IV = { 1, 2, 3, 4, 5, 6, 7, 8 };
            byte[] inputByteArray = new byte[strText.Length];
            byte[] byKey = System.Text.Encoding.UTF8.GetBytes(key.Substring(0, 8));
            DESCryptoServiceProvider des = new DESCryptoServiceProvider();
            inputByteArray = Convert.FromBase64String(strText);
            MemoryStream ms = new MemoryStream();
            CryptoStream cs = new CryptoStream(ms, des.CreateDecryptor(byKey, IV), CryptoStreamMode.Write);
            cs.Write(inputByteArray, 0, inputByteArray.Length);
            cs.FlushFinalBlock();
            return Encoding.UTF8.GetString(ms.ToArray());
        }

        /// <summary>
        /// Removes each listed substring in turn. The innermost Replace runs first, so later
        /// patterns see text that earlier ones have already stripped: "x&amp;lt;y" loses its
        /// semicolon first, leaving "x&amp;lty", and then "&amp;lt" goes, giving "xy".
        /// </summary>
        public static string scriptclear(string strText)
        {
            if (strText == null || strText.Length == 0)
            {
                return "";
            }
            return replace(replace(replace(replace(replace(replace(replace(replace(replace(replace(replace(replace(replace(replace(replace(replace(replace(replace(strText, "|", ""), "<", ""), ">", ""), "--", ""), "'", ""), ";", ""), "+", ""), "&quot;", ""), "&lt", ""), "&gt", ""), "&#40", ""), "&#41", ""), "&#35", ""), "&#38", ""), "&apos;", ""), "'", ""), "(", ""), ")", "");
        }

        private static string replace(string text, string findwhat, string replWith)
        {
            return text.Replace(findwhat, replWith);
        }

        /// <summary>
        /// Builds a multi-line entry with the local time, method, page, message, stack trace,
        /// source and target site, then appends it to GlobalException.txt in the folder named by
        /// the ErrorLogPath app setting. The file is created if it is missing, but the folder must
        /// already exist.
        /// </summary>
        [Obsolete]
        public static void LogError(Exception ex, string method, string page)
        {
            string logEntry = string.Format("Time: {0}", DateTime.Now.ToString("dd/MM/yyyy hh:mm:ss tt"));
            logEntry = logEntry + Environment.NewLine;
            logEntry += "-----------------------------------------------------------";
            logEntry += method.ToString();
            logEntry = logEntry + Environment.NewLine;
            logEntry += page.ToString();
            logEntry = logEntry + Environment.NewLine;
            logEntry += string.Format("Message: {0}", ex.Message);
            logEntry = logEntry + Environment.NewLine;
            logEntry += string.Format("StackTrace: {0}", ex.StackTrace);
            logEntry = logEntry + Environment.NewLine;
            logEntry += string.Format("Source: {0}", ex.Source);
            logEntry = logEntry + Environment.NewLine;
            logEntry += string.Format("TargetSite: {0}", ex.TargetSite.ToString());
            logEntry = logEntry + Environment.NewLine;
            logEntry += "-----------------------------------------------------------";
            logEntry = logEntry + Environment.NewLine;
            string path = ConfigurationSettings.AppSettings["ErrorLogPath"].Trim() + "/GlobalException.txt";
            using (StreamWriter writer = new StreamWriter(path, true))
            {
                writer.WriteLine(logEntry);
                writer.Close();
            }
        }

        /// <summary>
        /// Wraps the items in a single ROOT element and turns each item into an empty ROW element
        /// with one escaped attribute per public property of T. Null and DBNull values give an
        /// empty attribute, because DBNull.Value.ToString() is empty. An item with Id 5 and a null
        /// Name gives &lt;ROW Id = '5' Name = ''&gt;&lt;/ROW&gt;.
        /// </summary>
        public static string CreateXML<T>(this IList<T> list)
        {

            Type type = typeof(T);
            StringBuilder Xmldata = new StringBuilder();
            Xmldata.Append("<ROOT>");
            foreach (T item in list)
            {
                string data = string.Empty;
                foreach (PropertyInfo prop in type.GetProperties())
                {
                    if (prop.GetValue(item) != null && prop.GetValue(item) != DBNull.Value)
                    {
                        data += " " + prop.Name + " = '" + System.Security.SecurityElement.Escape(prop.GetValue(item, null).ToString()) + "'";
                    }
                    else
                        data += " " + prop.Name + " = '" + DBNull.Value.ToString() + "'";
                }

                Xmldata.Append("<ROW" + data + ">");
                Xmldata.Append("</ROW>");
            }
            Xmldata.Append("</ROOT>");

            return Xmldata.ToString();

        }

        /// <summary>
        /// Get IP Address
        /// </summary>
        /// <returns></returns>
        public static string GetIPAddress()
        {
            try
            {
                HttpContext context = HttpContext.Current;
                // The forwarding header wins over the socket address. Its comma-separated list is
                // split, and the first entry is returned untrimmed. Any exception, such as having
                // no current request, yields an empty string.
                string ipAddress = context.Request.ServerVariables["HTTP_X_FORWARDED_FOR"];

                if (string.IsNullOrEmpty(ipAddress))
                {


                    return context.Request.ServerVariables["REMOTE_ADDR"];
                }
                else
                {
                    string[] addresses = ipAddress.Split(',');
                    return addresses[0];
                }
            }
            catch (Exception)
            {
                return "";
            }
        }




        /// <summary>
        /// Get OS name from the user agent
        /// </summary>
        /// <returns></returns>
        public static string GetOSName(string Platform, string agent)
        {
            // Checks the agent against the Windows version markers in this order and names the
            // first match; for example, an agent containing "Windows NT 6.1" gives "Windows 7". If
            // nothing matches, or agent is null and Contains throws, it returns Platform and agent
            // joined by a colon.
            try
            {
                string osName = "";
                if (agent.Contains("Windows NT 6.2"))
                {
                    osName = "Windows 8";
                }
                else if (agent.Contains("Windows NT 6.1"))
                {
                    osName = "Windows 7";
                }
                else if (agent.Contains("Windows NT 6.0"))
                {
                    osName = "Windows Vista";
                }
                else if (agent.Contains("5.2.3790"))
                {
                    osName = "Windows XP Progessional x64 Edition";
                }
                else if (agent.Contains("5.1.2600"))
                {
                    osName = "Windows XP";
                }
                else if (agent.Contains("Windows NT 5.0"))
                {
                    osName = "Windows 2000";
                }
                else if (agent.Contains("Win 9x 4.90"))
                {
                    osName = "Windows ME";
                }
                else if (agent.Contains("Windows 98"))
                {
                    osName = "Windows 98";
                }
                else if (agent.Contains("Windows NT 4.0"))
                {
                    osName = "Windows NT Workstation 4.0";
                }
                else if (agent.Contains("Windows 95"))
                {
                    osName = "Windows 95";
                }


                if (osName.Length == 0)
                {
                    return Platform + ":" + agent;
                }
                return osName;
            }
            catch (Exception)
            {

                return Platform + ":" + agent;
            }


        }
        /// <summary>
        /// Removes the login entries, clears and abandons the session, removes the cache entry
        /// named by key, and adds headers that tell browsers and proxies not to store this
        /// response. AppendToLog writes its text into the server's log entry for the request.
        /// </summary>
        public static void Logoff()
        {
            HttpContext.Current.Session.Remove("loginId");
            HttpContext.Current.Session.Remove("UserName");
            HttpContext.Current.Session.Clear();
            HttpContext.Current.Session.RemoveAll();
            HttpContext.Current.Session.Abandon();
            HttpContext.Current.Cache.Remove(key);
            HttpContext.Current.Response.AddHeader("Cache-control", "no-store, must-revalidate, private, no-cache");
            HttpContext.Current.Response.AddHeader("Pragma", "no-cache");
            HttpContext.Current.Response.AddHeader("Expires", "0");
            HttpContext.Current.Response.AppendToLog("window.location.reload();");
        }
    }
}
