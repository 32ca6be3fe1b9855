/*
 * Handles the device's HTTP traffic with one server. A form-encoded POST helper returns the reply
 * text, and the public methods build query strings on top of it for version checks, short-code
 * lists, key restoration, SMS tests, error reports and configuration download. A separate plain
 * GET saves a file to disk. Each public method catches and logs exceptions, then returns a failure
 * value (false, null or an empty string) instead of throwing. Error reports append a device
 * profile built from system state, the registry and screen metrics.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.IO;
using System.Net;
using Microsoft.Win32;
using Microsoft.WindowsMobile.Status;
using System.Windows.Forms;
using Registration.Model;

namespace Registration.Presenter
{
    /// <summary>
    /// вспомогательный класс для взаимодействия с сервером
    /// </summary>
    class WebProvider
    {
        /// <summary>
        /// Закачать файл с сервера
        /// </summary>
        /// <param name="path">cсылка на файл на сервере</param>
        /// <param name="filename">имя файла</param>
        /// <param name="Process">событие для отображения процесса закачки</param>
        /// <returns>результат завершения операции</returns>
        public static bool DownloadFile(string path, string size, string filename, EventHandler<EventArgs> Process)
        {
            // Streams the response straight into a file under the program folder in 5000-byte
            // reads. The size argument only appears in the progress text and is never compared
            // with the bytes received.
            Loger.WriteToLog("DownloadFile(" + path + ", " + filename + ")");
            try
            {
                System.Net.WebRequest urlRequest = WebRequest.Create(path);
                System.Net.WebResponse urlResponse = urlRequest.GetResponse();
                System.IO.Stream webStream = urlResponse.GetResponseStream();

                int offset = 0;

                // Starting read at the buffer length makes the loop run at least once. The loop
                // stops when Read returns 0, after one zero-length write that does nothing.
                int read = 5000;
                byte[] temp = new byte[read];

                // FileMode.Create replaces any existing file of that name, so a leftover file from
                // an earlier attempt is overwritten.
                System.IO.FileStream file = new FileStream(@"\Program Files\galreLin\" + filename, FileMode.Create, FileAccess.ReadWrite);
                while (read > 0)
                {

                    read = webStream.Read(temp, 0, temp.Length);
                    file.Write(temp, 0, read);
                    offset += read;
                    // The progress text, such as "10000/52344" after two full 5000-byte reads, is
                    // passed as the sender argument with null event args. Handlers must therefore
                    // read sender, not e.
                    if (Process != null)
                        Process(offset.ToString() + "/" + size, null);
                }


                webStream.Close();
                urlResponse.Close();
                file.Close();
                return true;
            }
            catch (Exception exp)
            {
                Loger.WriteToLog(exp);
            }
            return false;
        }

        /// <summary>
        /// метод отправки POST запроса
        /// </summary>
        /// <param name="param">POST-запрос</param>
        /// <returns>результат выполнения как строка</returns>
        private static string SendPost(string param)
        {
            // Every public request in this class goes to this single endpoint.
            return SendPost("http://api.galrelin.example/galreLinAPI/http.php", param);
        }

        /// <summary>
        /// метод отправки POST запроса на опрееделенный url
        /// </summary>
        /// <param name="url">url на который слать запрос</param>
        /// <param name="param">POST-запрос</param>
        /// <returns>результат выполнения как строка</returns>
        private static string SendPost(string url, string param)
        {
            // создаем пост запрос из полученных параметров
            System.Net.HttpWebRequest request = (HttpWebRequest)System.Net.WebRequest.Create(url);
            request.Method = "POST";
            request.ContentType = @"application/x-www-form-urlencoded";
            byte[] bytes = Encoding.UTF8.GetBytes(param);
            // ContentLength is the UTF-8 byte count, not the character count, so non-ASCII text is
            // measured correctly.
            request.ContentLength = bytes.Length;
            System.IO.Stream os = request.GetRequestStream();
            os.Write(bytes, 0, bytes.Length); 
            // The request stream is closed before GetResponse so the whole body has been written
            // when the reply is requested.
            os.Close();

            
            // передаем ответ в виде строки результат выполнения POST запроса
            System.Net.HttpWebResponse resp = (HttpWebResponse)request.GetResponse();
            System.IO.Stream stream = resp.GetResponseStream();
            System.IO.StreamReader sr = new System.IO.StreamReader(stream);
            string Out = sr.ReadToEnd();
            sr.Close();
            stream.Close();
            resp.Close();
            // делабем лог
            if (Out.ToLower().IndexOf("err:") != -1 || Out.ToLower().IndexOf("error")!=-1 || Out.ToLower().IndexOf("exception") != -1)
            {
                // The lower-cased reply is searched anywhere for "err:", "error" or "exception". A
                // match is only logged and the text is still returned, so callers must run their
                // own checks.
                Loger.WriteToLog("WebError: " + Out);
            }
            return Out;
        }

        /// <summary>
        /// метод для закачки последней версии модуля с сервера
        /// </summary>
        /// <param name="link">ссылка для закачки</param>
        /// <param name="size">размер</param>
        /// <param name="md5">md5 закачиваемого файла</param>
        /// <returns>текущяя версия</returns>
        public static string GetLastVersion(ref string link, ref string size, ref string md5)
        {
            Loger.WriteToLog("GetLastVersion");
            //запрашиваем версию
            try
            {
                // The reply is read as four newline-separated lines: version, link, size, md5. For
                // example, "2.1\nlink\n1024\nab12" returns "2.1". Because index 3 is read first, a
                // reply with fewer than four lines throws before any ref argument changes, and the
                // method returns null.
                string repsonse = SendPost("method=GetModuleVersion&platform=WM&version=" + Version.Ver);

                //смотрим что получили, если ответ не пустой то парсим данные
                if (!string.IsNullOrEmpty(repsonse))
                {
                    //заполняем данные
                    md5 = repsonse.Split('\n')[3];
                    size = repsonse.Split('\n')[2];
                    link = repsonse.Split('\n')[1];
                    return repsonse.Split('\n')[0];
                }
            }
            catch (Exception exp)
            {
                Loger.WriteToLog(exp);
            }
            return null;
        }

        /// <summary>
        /// Получить список короткий номеров
        /// </summary>
        /// <param name="Country">Страна</param>
        /// <returns></returns>
        public static string GetSmsList(string country)
        {
            Loger.WriteToLog("GetSmsList(" + country + ")");
            try
            {
                string param = "method={0}&productId={1}&deviceId={2}&country={3}";
                // Only the country is URL-escaped; product and device IDs are inserted as they
                // are. Returns null if the request throws.
                return SendPost(string.Format(param, "GetIncompleteShortcodes", Parametrs.ProductID, SystemManager.DeviceID, Uri.EscapeDataString(country)));
            }
            catch (Exception exp)
            {
                Loger.WriteToLog(exp);
            }
            return null;
        }

        /// <summary>
        /// попытка вызова метода восстановления с параметрами восстановления
        /// </summary>
        /// <param name="RestoreParam">мыло или телефон(по умолчанию)</param>
        /// <param name="error">по ссылке содержит ошибку если ее нет то null</param>
        /// <returns>текущий ключ запроса для восстановления</returns>
        public static string Restore(string RestoreParam, ref string error)
        {
            // The log records which key source is used: an explicit e-mail or phone, or the device
            // ID when that is empty and auto-restore is on. If neither applies, the method returns
            // an empty string without contacting the server.
            error = "";
            if( !String.IsNullOrEmpty( RestoreParam ))
            {
                Loger.WriteToLog("Restore(" + RestoreParam + ")");
            }
            else if(Parametrs.Autorestore)
            {
                Loger.WriteToLog("Restore(DeiceID)");
            }
            else
            {
                Loger.WriteToLog("Autorestore disable");
                return "";
            }
            try
            {
                //запрашиваем ключ для восстановления
                string param = "method={0}&productId={1}&deviceId={2}&phoneNumber={3}&ownerName={4}";
                // A null parameter is sent as an empty phoneNumber, because Uri.EscapeDataString
                // rejects null.
                string repsonseStr = SendPost(string.Format(param, "RestoreKey", Parametrs.ProductID, SystemManager.DeviceID, Uri.EscapeDataString(RestoreParam ?? ""), Uri.EscapeDataString(Parametrs.RegistrationParam)));

                //если ответ содержит ошибку то передаем ее через error и возвращаем пустую строку
                if (repsonseStr.ToLower().IndexOf("err:") != -1 || repsonseStr.ToLower().IndexOf("error") != -1 || repsonseStr.ToLower().IndexOf("exception") != -1)
                {
                    // The same error markers that SendPost only logs become a failure here: the
                    // reply is passed back through error and the key is empty. Callers should test
                    // for an empty result; on success error stays "", not null.
                    error = repsonseStr;
                    return "";
                }
                return repsonseStr;
            }
            catch (Exception exp)
            {
                Loger.WriteToLog(exp);
            }
            return "";
        }

        /// <summary>
        /// Sends a test message for a country and short code and returns the raw reply, or an empty
        /// string if the request throws.
        /// </summary>
        public static string TestSMSAPI(string country, string shortcode, string message)
        {
            Loger.WriteToLog("TestSMSAPI(" + country + ", " + shortcode + ", " + message + ")");
            try
            {
                string param = "method={0}&country={1}&shortcode={2}&message={3}";
                return SendPost(string.Format(param, "TestSMSAPI", country, shortcode, Uri.EscapeDataString(message)));
            }
            catch (Exception exp)
            {
                Loger.WriteToLog(exp);
            }
            return "";
        }

        /// <summary>
        /// Метод отправки письма об ошибке
        /// </summary>
        /// <param name="message">Заголовок письма как правило ошибка</param>
        /// <param name="description">Описание к ошибке как правило стек источника ошибки</param>
        /// <returns>При удачном результате true</returns>
        public static bool SendErrorNotification(string message, string description)
        {
            try
            {
                bool feedback = false;
                string email = "";
                if (description.IndexOf("FeedbackFromUser") != -1)
                {
                    feedback = true;
                    int i = description.IndexOf("UserEmail:");
                    email = description.Substring(i + 10);
                    email = email.Split('\r')[0];
                    description = description.Substring(i + 10 + email.Length + 2);
                }

                // This prefix also guarantees description is non-empty, so the loop below always
                // sends at least one report and returns true.
                description = "SendTime = " + Loger.GetTime() + "\r\n" + description;
                if (feedback)
                {
                    // User feedback goes out as a single request with reportType 1 and the
                    // extracted email, whatever the body's length.
                    string param = "method={0}&clientVersion={1}&os={2}&osVersion={3}&reportType={4}&subject={5}&body={6}&enviroment={7}&productId={8}&deviceId={9}&deviceTime={10}&userEmail={11}";

                    SendPost(string.Format(param, "ClientReport", Uri.EscapeDataString(Version.Ver),
                        Environment.OSVersion.Platform, Environment.OSVersion.Version,
                        "1", Uri.EscapeDataString(message), Uri.EscapeDataString(description),
                        Uri.EscapeDataString(GetDataForLog()), Parametrs.ProductID, SystemManager.DeviceID, Loger.GetTime(), email));
                    return true;
                }
                // Error reports use reportType 2 and are split into 5000-character bodies, one
                // request each with the same subject. For example, 12000 characters go as 5000,
                // 5000 and 2000, and true is returned after the last one.
                while( !String.IsNullOrEmpty( description ) )
                {
                    if (description.Length > 5000)
                    {
                        string d = description.Substring(0, 5000);
                        description = description.Remove(0, 5000);
                        string param = "method={0}&clientVersion={1}&os={2}&osVersion={3}&reportType={4}&subject={5}&body={6}&enviroment={7}&productId={8}&deviceId={9}&deviceTime={10}";

                        SendPost(string.Format(param, "ClientReport", Uri.EscapeDataString(Version.Ver), 
                            Environment.OSVersion.Platform, Environment.OSVersion.Version,
                            "2", Uri.EscapeDataString(message), Uri.EscapeDataString(d), 
                            Uri.EscapeDataString(GetDataForLog()), Parametrs.ProductID, SystemManager.DeviceID, Loger.GetTime()));
                    }
                    else
                    {
                        string param = "method={0}&clientVersion={1}&os={2}&osVersion={3}&reportType={4}&subject={5}&body={6}&enviroment={7}&productId={8}&deviceId={9}&deviceTime={10}";

                        SendPost(string.Format(param, "ClientReport", Uri.EscapeDataString(Version.Ver), 
                            Environment.OSVersion.Platform, Environment.OSVersion.Version,
                            "2", Uri.EscapeDataString(message), Uri.EscapeDataString(description), 
                            Uri.EscapeDataString(GetDataForLog()), Parametrs.ProductID, SystemManager.DeviceID, Loger.GetTime()));
                        return true;
                    }
                }
            }
            catch (Exception exp)
            {
                // A null description throws on IndexOf and ends up here, returning false. Server
                // replies are never inspected, so true only means every request completed without
                // an exception.
                Loger.WriteToLog( exp );
            }
            return false;
        }

        /// <summary>
        /// получение и запись на диск новой конфигурации
        /// </summary>
        /// <returns>результат операции</returns>
        public static bool LoadNewConfiguration()
        {
            string repsonse = "";
            // The configuration file in the program folder is replaced whole by the server's
            // reply. An empty reply leaves the old file in place and returns false.
            string fileName = Path.Combine(Parametrs.PathToProgram, "mActivor2.cfg");
            try
            {
                Loger.WriteToLog("LoadNewConfiguration");
                //выполняем запрос о получении конфигурационного файла
                string param = "method={0}&productId={1}";
                repsonse = SendPost(string.Format(param, "ProductConfigXML", Parametrs.ProductID));

                //если ответ не пустой то
                if (!string.IsNullOrEmpty(repsonse))
                {
                    //пишем конфиг
                    FileStream file = new FileStream(fileName, FileMode.Create);
                    StreamWriter wr = new StreamWriter(file);
                    wr.Write(repsonse);
                    wr.Flush();
                    wr.Close();
                    file.Close();
                    Loger.WriteToLog("WriteToFileNewConfiguration");
                    return true;
                }
            }
            catch (Exception exp)
            {
                Loger.WriteToLog(exp);
            }
            return false;
        }

        /// <summary>
        /// получение данных прогрограммному обеспечению
        /// </summary>
        /// <returns>строка сформированная с данных об устройстве</returns>
        private static string GetDataForLog()
        {
            // Builds multi-line "Key:value" text joined with \r\n, which SendErrorNotification
            // sends as the enviroment field.
            DeviceInfo info = new DeviceInfo();
            string text = info.DeviceID;
            // The region lookup runs outside the try below, so a failure there propagates to the
            // caller's catch.
            string region = new System.Globalization.RegionInfo(System.Globalization.CultureInfo.CurrentCulture.LCID).EnglishName;
            // Trailing NUL and space characters are trimmed from the device ID text before it is
            // quoted.
            string res = "Device:\"" + text.TrimEnd(new char[] { '\0', ' ' }) + " [" + info.Device + "]\"";
            // If any lookup in this block throws, its remaining lines are skipped, but the
            // runtime, OS and screen details below are still appended.
            try
            {
                res += "\r\nDeviceID:" + SystemManager.DeviceID;
                res += "\r\nDeviceName:" + System.Net.Dns.GetHostName();
                res += GetOwnerInf();
                res += "\r\nRegion:" + region;
                res += "\r\nProgrammPath:" + SystemManager.GetProgrammPath();
            }
            catch
            {
                
            }
            
            //детали
            string net = System.Environment.Version.ToString();
            string windowsMobileOS = Environment.OSVersion.Platform + "_" + Environment.OSVersion.Version;
            string resolution = System.Windows.Forms.Screen.PrimaryScreen.Bounds.Width.ToString() + "x" + System.Windows.Forms.Screen.PrimaryScreen.Bounds.Height.ToString();


            res += "\r\nNET:" + net +
                "\r\nWindowsMobileOS:" + windowsMobileOS +
                "\r\nResolution:" + resolution +
                "\r\nSRotate:" + info.getScreenOrientation() +
                "\r\nFreeSpaces: " + info.FreeSpace + "\r\nManufacturer:" + info.Man + "\r\nDevLink:" + info.DevLink + " \r\n";
            return res;
        }

        /// <summary>
        /// Reads the current operator name from the registry and uses an empty string when the
        /// value or key is missing. Appends it as extra lines together with the owner's name,
        /// e-mail and phone and the saved default parameter.
        /// </summary>
        private static string GetOwnerInf()
        {
            string user = (string)Registry.GetValue("HKEY_LOCAL_MACHINE\\System\\State\\Phone", "Current Operator Name", "");
            if (user == null) user = "";
            return "\r\nOwnerName:" + SystemState.OwnerName + "\r\nOwnerEmail:" + SystemState.OwnerEmail
                + "\r\nOwnerPhoneNumber:" + SystemState.OwnerPhoneNumber + 
                  "\r\nOwnerSavedParam:" + Parametrs.DefaultParam + "\r\nOperatorName:" + user;
        }
    }
}
