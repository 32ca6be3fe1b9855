/*
 * Static HTTP helpers. SendPost posts a form-encoded body and returns the response text. The other
 * methods either build parameter strings for it (registration checks, version lookup, error
 * reports, configuration download) or fetch URLs directly. requestTimeout is shared static state:
 * GetLastVersion sets it, and the next SendPost applies it and resets it to zero, so it affects
 * exactly one request. Most methods catch exceptions, log them through Loger, and return null,
 * false or an empty string. Error reports append device and environment details built by
 * GetDataForLog.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Net;
using System.IO;
using Microsoft.Win32;
using System.Globalization;
using System.Windows.Forms;
using System.Security.Cryptography;
using Microsoft.WindowsMobile.Status;

namespace Helpers
{
    class WebProvider
    {
        /// <summary>
        /// One-shot timeout for the next SendPost. Zero leaves the request's default timeout in
        /// place.
        /// </summary>
        private static int requestTimeout = 0;
        public static string SendPost(string url, string param)
        {
            HttpWebRequest req = (HttpWebRequest)WebRequest.Create(url);
            req.Method = "POST";

            req.ContentType = "application/x-www-form-urlencoded";

            byte[] sentData = Encoding.UTF8.GetBytes(param);
            // ContentLength counts UTF-8 bytes, not characters, so a non-ASCII character can add
            // two or more.
            req.ContentLength = sentData.Length;

            if (requestTimeout > 0)
            {
                req.Timeout = requestTimeout;
            }
            // Reset before any network I/O, so later calls use the default even if this request
            // throws.
            requestTimeout = 0;

            Stream sendStream = req.GetRequestStream();
            // The body is written only when there is something to send.
            if (sentData.Length > 0)
            {
                sendStream.Write(sentData, 0, sentData.Length);
                sendStream.Close();
            }

            // Exceptions from the request are not caught here; they reach the caller.
            HttpWebResponse res = (HttpWebResponse)req.GetResponse();
            Stream ReceiveStream = res.GetResponseStream();
            StreamReader sr = new StreamReader(ReceiveStream);

            string strResult = sr.ReadToEnd();

            sr.Close();
            ReceiveStream.Close();
            res.Close();

            // The keyword check is case-insensitive and only logs. The text is returned either
            // way, so callers must inspect it themselves.
            if ((strResult.ToLower().IndexOf("err:") != -1)
                || (strResult.ToLower().IndexOf("error") != -1)
                || (strResult.ToLower().IndexOf("exception") != -1))
            {
                Loger.WriteToLog("WebError: " + strResult);
            }

            return strResult;
        }

        public static bool DownloadFile(string path, string filename)
        {
            // Downloads without a checksum check.
            return DownloadFile(path, filename, null);
        }

        public static bool DownloadFile(string path, string filename, string MD5)
        {
            Loger.WriteToLog("DownloadFile(" + path + ", " + filename + ", " + MD5 + ")");

            WebRequest req = null;
            WebResponse response = null;
            
            FileStream saveFileStream = null;

            try
            {
                req = WebRequest.Create(path);
                response = req.GetResponse();

                Stream stream = response.GetResponseStream();

                int totalBytesCount = 0;
                // count starts non-zero so the loop runs at least once. It ends when Read returns
                // 0, and the final Write of zero bytes adds nothing.
                int count = 5000;
                byte[] buffer = new byte[count];

                if (!Directory.Exists(Path.GetDirectoryName(filename)))
                {
                    Directory.CreateDirectory(Path.GetDirectoryName(filename));
                }

                // Opened for reading as well, so the same stream can be rewound and hashed after
                // the download.
                saveFileStream = new FileStream(filename, FileMode.Create, FileAccess.ReadWrite);

                while (count > 0)
                {
                    count = stream.Read(buffer, 0, buffer.Length);
                    
                    saveFileStream.Write(buffer, 0, count);
                    totalBytesCount = totalBytesCount + count;
                }
                stream.Close();
                response.Close();

                // The hash is built as uppercase hex and compared case-insensitively. On a
                // mismatch the saved file is deleted and the result is false.
                if (!String.IsNullOrEmpty(MD5))
                {
                    string hashAsString = "";
                    HashAlgorithm algo = new MD5CryptoServiceProvider();
                    saveFileStream.Position = 0;
                    byte[] hash = algo.ComputeHash(saveFileStream);
                    saveFileStream.Close();

                    for (int i = 0; i < hash.Length; i++)
                        hashAsString += hash[i].ToString("X2");
                    
                    if (hashAsString.ToLower() == MD5.ToLower())
                        return true;
                    else
                    {
                        File.Delete(filename);
                        return false;
                    }
                }
                else
                {
                    saveFileStream.Close();
                    return true;
                }
            }
            catch (Exception e)
            {
                // Cleanup failures are swallowed so that the original exception is the one logged.
                // A partial file is deleted.
                try
                {
                    if (req != null)
                        req.Abort();
                    if (response != null)
                        response.Close();
                    if (saveFileStream != null)
                        saveFileStream.Close();
                    if (File.Exists(filename))
                        File.Delete(filename);
                }
                catch
                { }
                Loger.WriteToLog(e);
            }
            return false;
        }

        /// <summary>
        /// Returns the whole response body as text, or null on any failure.
        /// </summary>
        public static string DownloadFile(string path)
        {
            Loger.WriteToLog("DownloadFile(" + path + ")");

            WebRequest req = null;
            WebResponse response = null;

            try
            {
                req = WebRequest.Create(path);
                response = req.GetResponse();

                Stream stream = response.GetResponseStream();

                StreamReader SR = new StreamReader(stream);
                string result = SR.ReadToEnd();
                SR.Close();

                stream.Close();

                response.Close();

                return result;
            }
            catch(Exception E)
            {
                try
                {
                    if (req != null)
                        req.Abort();
                    if (response != null)
                        response.Close();
                }
                catch
                { }
                Loger.WriteToLog(E);   
            }
            return null;
        }

        /// <summary>
        /// Queries up to three product ids in turn. Any response that is null or lacks "err"
        /// returns false at once. The result is true only when all three responses contain "err".
        /// An exception also yields false.
        /// </summary>
        public static bool IsNotRegistred()
        {
            Loger.WriteToLog("IsNotRegistred()");

            string res;
            try
            {
                res = SendPost(String.Format("method={0}&productId={1}&deviceId={2}&phoneNumber={3}", "IsUserRegistered", "1173", SystemManager.DeviceID,""));
                bool error=false;
                if ((res != null) && (res.ToLower().IndexOf("err")!=-1) )
                   {
                       error = true;
                   }
                else
                    return false;

                if (error)
                {
                    res = SendPost(String.Format("method={0}&productId={1}&deviceId={2}&phoneNumber={3}", "IsUserRegistered", "1175", SystemManager.DeviceID, ""));
                    if ((res != null) && (res.ToLower().IndexOf("err") != -1))
                    {
                        error = true;
                    }
                    else
                        return false;
                }

                if (error)
                {
                    res = SendPost(String.Format("method={0}&productId={1}&deviceId={2}&phoneNumber={3}", "IsUserRegistered", "1176", SystemManager.DeviceID, ""));
                    if ((res != null) && (res.ToLower().IndexOf("err") != -1))
                    {
                        error = true;
                    }
                    else
                        return false;
                }
                return error;
            }
            catch (Exception e)
            {
                Loger.WriteToLog(e);
            }

            return false;
        }
        
        /// <summary>
        /// Tries the next product id only when the previous response was empty or contained "err".
        /// For example, if the first reply contains "ERR" and the second is "ok", the third id is
        /// skipped and the result is true. Any exception yields false.
        /// </summary>
        public static bool IsRegistred(string themeID)
        {
            Loger.WriteToLog("IsRegistred(" + themeID.ToString() + ")");
            bool All = true;
            string res;

            try
            {
                All = true;
                res = SendPost(String.Format("method={0}&productId={1}&deviceId={2}&phoneNumber={3}", "IsUserRegistered", "1173", SystemManager.DeviceID, ""));
                if (String.IsNullOrEmpty(res))
                    All = false;
                if ((res.ToLower().IndexOf("err") != -1))
                    All = false;

                if (!All)
                {
                    All = true;
                    res = SendPost(String.Format("method={0}&productId={1}&deviceId={2}&phoneNumber={3}", "IsUserRegistered", "1175", SystemManager.DeviceID, ""));
                    if (String.IsNullOrEmpty(res))
                        All = false;
                    else
                        if ((res.ToLower().IndexOf("err") != -1))
                            All = false;
                }

                if (!All)
                {
                    All = true;
                    res = SendPost(String.Format("method={0}&productId={1}&deviceId={2}&phoneNumber={3}", "IsUserRegistered", "1176", SystemManager.DeviceID, ""));
                    if (String.IsNullOrEmpty(res))
                        All = false;
                    else
                        if ((res.ToLower().IndexOf("err") != -1))
                            All = false;
                }
                return All;
            }
            catch (Exception e)
            {
                Loger.WriteToLog(e);
            }
            return false;
        }

        public static string SendPost(string param)
        {
           // Every call through this overload posts to the same fixed service endpoint.
           return  SendPost("http://api.service.example/galreLinAPI/http.php", param);
        }

        public static string GetLastVersion(string product, ref string link, ref string size, ref string md5)
        {
            return GetLastVersion(product, ref link, ref size, ref md5, 0);
        }

        public static string GetLastVersion(string product, ref string link, ref string size, ref string md5, int timeout)
        {
            Loger.WriteToLog("GetLastVersion");

            try
            {
                // Consumed by the SendPost call below; HttpWebRequest.Timeout is in milliseconds.
                requestTimeout = timeout;
                string res = SendPost("method=GetModuleVersion&platform=" + product + "&version=" + Version.Value);

                if (!string.IsNullOrEmpty(res))
                {
                    // The reply is read as newline-separated lines: version, link, size, md5. For
                    // "2.1\nL\n1024\nabc" the method returns "2.1". A reply with fewer than four
                    // lines throws at index 3 before any ref value is set, so the method returns
                    // null and leaves them unchanged.
                    md5 = res.Split('\n')[3];
                    size = res.Split('\n')[2];
                    link = res.Split('\n')[1];
                    return res.Split('\n')[0];
                }
            }
            catch (Exception E)
            {
                Loger.WriteToLog(E);
            }

            return null;
        }

        public static string GetSmsList(string country)
        {
            Loger.WriteToLog("GetSmsList(" + country + ")");

            return null;
        }

        public static string Restore(string RestoreParam, ref string error)
        {
            error = "";
            if (!string.IsNullOrEmpty(RestoreParam))
            {
                Loger.WriteToLog("Restore(" + RestoreParam + ")");
            }
            return "";
        }

        public static string TestSMSAPI(string country, string shortcode, string message)
        {
            Loger.WriteToLog("TestSMSAPI(" + country + ", " + shortcode + ", " + message + ")");

            try
            {
                // Only the message is URL-escaped; country and shortcode go in as given.
                return SendPost(String.Format("method={0}&country={1}&shortcode={2}&message={3}", "TestSMSAPI", country, shortcode, Uri.EscapeDataString(message)));
            }
            catch (Exception E)
            {
                Loger.WriteToLog(E);
            }
            return "";
        }

        public static bool SendErrorNotification(string message, string description)
        {
            try
            {
                bool isFeedbackFromUser = false;
                string email = "";
                // For a description containing "FeedbackFromUser\r\nUserEmail:x\r\nText", the
                // email is read from after the 10-character "UserEmail:" marker up to the next
                // '\r', giving "x". The description then resumes two characters past it, giving
                // "Text".
                if (description.IndexOf("FeedbackFromUser") != -1)
                {
                    isFeedbackFromUser = true;
                    Int32 _pos = description.IndexOf("UserEmail:");
                    email = description.Substring(_pos + 10);
                    email = email.Split('\r')[0];
                    description = description.Substring(_pos + 10 + email.Length + 2);
                }

                // This prefix means the description is never empty, so the loop below sends at
                // least one chunk.
                description ="SendTime = " + Loger.GetTime() + "\r\n" + description;

                if (isFeedbackFromUser)
                {
                    // User feedback goes as one report of type "1" with the email attached,
                    // whatever its length.
                    Helpers.WebProvider.SendPost(String.Format("method={0}&clientVersion={1}&os={2}&osVersion={3}&reportType={4}&subject={5}&body={6}&enviroment={7}&productId={8}&deviceId={9}&deviceTime={10}&userEmail={11}",
                        "ClientReport",
                        Uri.EscapeDataString(Version.Value),
                        Environment.OSVersion.Platform,
                        Environment.OSVersion.Version.ToString(),
                        "1",
                        Uri.EscapeDataString(message),
                        Uri.EscapeDataString(description),
                        Uri.EscapeDataString(GetDataForLog()),
                        "1173",
                        SystemManager.DeviceID,
                        Loger.GetTime(),
                        Uri.EscapeDataString(email)
                    ));
                    return true;
                }

                // Other reports are split into 5000-character chunks of type "2". For 12000
                // characters, chunks of 5000, 5000 and 2000 are sent, and the method returns true
                // after the last. The limit counts characters before escaping, so each encoded
                // body can be longer.
                while (!string.IsNullOrEmpty(description))
                {
                    if (description.Length > 5000)
                    {
                        string tmp = description.Substring(0, 5000);

                        description = description.Remove(0, 5000);

                        Helpers.WebProvider.SendPost(String.Format("method={0}&clientVersion={1}&os={2}&osVersion={3}&reportType={4}&subject={5}&body={6}&enviroment={7}&productId={8}&deviceId={9}&deviceTime={10}",
                            "ClientReport",
                            Uri.EscapeDataString(Version.Value),
                            Environment.OSVersion.Platform,
                            Environment.OSVersion.Version.ToString(),
                            "2",
                            Uri.EscapeDataString(message),
                            Uri.EscapeDataString(tmp),
                            Uri.EscapeDataString(GetDataForLog()),
                            "1173",
                            SystemManager.DeviceID,
                            Loger.GetTime()
                        ));
                    }
                    else
                    {
                        Helpers.WebProvider.SendPost(String.Format("method={0}&clientVersion={1}&os={2}&osVersion={3}&reportType={4}&subject={5}&body={6}&enviroment={7}&productId={8}&deviceId={9}&deviceTime={10}", 
                            "ClientReport", 
                            Uri.EscapeDataString(Version.Value),
                            Environment.OSVersion.Platform,
                            Environment.OSVersion.Version.ToString(),
                            "2", 
                            Uri.EscapeDataString(message), 
                            Uri.EscapeDataString(description),
                            Uri.EscapeDataString(GetDataForLog()),
                            "1173",
                            SystemManager.DeviceID,
                            Loger.GetTime()
                        ));
                        return true;
                    }
                }
            }
            catch (Exception E)
            {
                Loger.WriteToLog(E);
            }

            return false;
        }

        public static bool LoadNewConfiguration()
        {
            string sourceData = "";
            // The downloaded configuration overwrites this file in the program folder.
            string filename = System.IO.Path.Combine(Helpers.SystemManager.GetProgrammPath(), "galreLin2.cfg");

            try
            {
                Loger.WriteToLog("LoadNewConfiguration");

                sourceData = Helpers.WebProvider.SendPost(String.Format("method={0}&productId={1}", "ProductConfigXML", "1173"));
                
                // Only a non-empty reply is saved. Otherwise the existing file stays and the
                // result is false.
                if (!string.IsNullOrEmpty(sourceData))
                {
                    FileStream stream = new FileStream(filename, FileMode.Create);
                    StreamWriter writer = new StreamWriter(stream);
                    writer.Write(sourceData);
                    writer.Flush();
                    writer.Close();
                    stream.Close();
                    Loger.WriteToLog("WriteToFileNewConfiguration");
                    return true;
                }
            }
            catch (Exception E)
            {
                Loger.WriteToLog(E);
            }

            return false;
        }

        /// <summary>
        /// Builds the multi-line environment block attached to reports. A failure inside the try
        /// drops the rest of that block, but the runtime, OS, screen and device lines after it are
        /// still appended.
        /// </summary>
        private static string GetDataForLog()
        {
            DeviceInfo dev = new DeviceInfo();
            string deviceId = dev.DeviceID;
            RegionInfo region = new RegionInfo(CultureInfo.CurrentCulture.LCID);
            string regionName = region.EnglishName;

            // Trailing NUL characters and spaces are trimmed from the device id.
            string ret = "Device:\"" + deviceId.TrimEnd('\0', ' ') + " [" + dev.Device + "]\"";

            try
            {
                ret += "\r\nDeviceID:" + Helpers.SystemManager.DeviceID;
                ret += "\r\nDeviceName:" + System.Net.Dns.GetHostName();
                ret += GetOwnerInf();

                ret += "\r\nRegion:" + regionName;

                ret += "\r\nProgrammPath:" + Helpers.SystemManager.GetProgrammPath();
            }
            catch
            {
            }

            string _Net = System.Environment.Version.ToString();
            string _OS = System.Environment.OSVersion.Platform.ToString() + "_" + System.Environment.OSVersion.Version.ToString();
            string _Resolution = System.Windows.Forms.Screen.PrimaryScreen.Bounds.Width.ToString() + "x" + System.Windows.Forms.Screen.PrimaryScreen.Bounds.Height.ToString();

            ret += "\r\nNET:" + _Net;
            ret += "\r\nWindowsMobileOS:" + _OS;
            ret += "\r\nResolution:" + _Resolution;

            ret += "\r\nSRotate:" + dev.getScreenOrientation();

            ret += "\r\nFreeSpaces: " + dev.FreeSpace;

            ret += "\r\nManufacturer:" + dev.Man;
            ret += "\r\nDevLink:" + dev.DevLink;

            ret += " \r\n";

            return ret;
        }

        private static string GetOwnerInf()
        {
            // Registry.GetValue returns null when the key itself is missing, hence the extra
            // check.
            string OperatorName = (string)Registry.GetValue(@"HKEY_LOCAL_MACHINE\System\State\Phone", "Current Operator Name", "");
            if (OperatorName == null)
                OperatorName = "";

            return "\r\nOwnerName:" + SystemState.OwnerName +
                "\r\nOwnerEmail:" + SystemState.OwnerEmail +
                "\r\nOwnerPhoneNumber:" + SystemState.OwnerPhoneNumber +
                "\r\nOperatorName:" + OperatorName;
        }
    }
}
