/*
 * Collects a per-session text log in memory and delivers it through
 * WebProvider.SendErrorNotification. WriteToLog appends timestamped lines to one static buffer.
 * SendLog ends the session and uploads it; if the upload fails, it appends the session to data.log
 * in the program folder, followed by a <SESSION> marker. SendLogFile later sends that file one
 * session at a time.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace Registration.Model
{
    public class Loger
    {      
        /// <summary>
        /// Shared by all callers; emptied after each SendLog that sends or stores it.
        /// </summary>
        private static String data = "";

        public static String GetTime()
        {
            DateTime time = DateTime.Now;
            // Parts are not zero-padded, so a time such as 9:07:02 prints as 9:7:2.
            return time.Day.ToString() + "/" + time.Month.ToString() + "/" + time.Year.ToString() + " " + time.Hour.ToString() + ":" + time.Minute.ToString() + ":" + time.Second.ToString();
        }

        public static Boolean SendLog()
        {
            data += GetTime() + "\tEnd Session\r\n";  
            // Returns true only when the upload succeeds; if the file write also fails, the buffer
            // is kept and goes out with the next session.
            if (!Registration.Presenter.WebProvider.SendErrorNotification("Log",data))
            {
                try
                {
                    String path = SystemManager.GetProgrammPath() + "\\data.log";
                    FileStream fs = new FileStream(path, FileMode.Append);
                    StreamWriter sw = new StreamWriter(fs);
                    sw.Write(data);
                    // The marker ends each stored session, and SendLogFile splits on it.
                    sw.Write("\r\n<SESSION>");
                    sw.Flush();
                    sw.Close();
                    fs.Close();
                    data = "";
                }
                catch { }
                return false; 
            }
            data = "";
            return true;
        }

        public static void SendLogFile()
        {
            String path = SystemManager.GetProgrammPath() + "\\data.log";
            if (!File.Exists(path)) return;
            FileStream fs = new FileStream(path, FileMode.Open);
            StreamReader sr = new StreamReader(fs);
            String answer = sr.ReadToEnd();
            sr.Close();
            fs.Close();

            // Sends sessions in file order and stops at the first failed send, which leaves that
            // session and the rest in the file.
            while (!String.IsNullOrEmpty(answer))
            {
                int i_sn = answer.IndexOf("<SESSION>");
                // Text after the last marker, such as the line break that WriteLine adds, is
                // dropped, and the file is deleted.
                if (i_sn == -1) { answer = ""; break; }
                String ses = answer.Substring(0, i_sn);
                if (!Registration.Presenter.WebProvider.SendErrorNotification("Log", ses))
                    break;
                // 9 is the length of <SESSION>, so this drops the sent session and its marker; the
                // remainder is rewritten so that a later failure does not resend it.
                answer = answer.Remove(0, i_sn + 9);
                if (!String.IsNullOrEmpty(answer))
                {
                    fs = new FileStream(path, FileMode.Create);
                    StreamWriter sw = new StreamWriter(fs);
                    sw.WriteLine(answer);
                    sw.Flush();
                    sw.Close();
                    fs.Close();
                }
            }
            if (String.IsNullOrEmpty(answer))
                File.Delete(path);
        }

        public static void WriteToLog(Exception exc)
        {
            data += GetTime() + "\t" + exc.Message + "\r\n";
            data += GetTime() + "\t" + exc.StackTrace + "\r\n";
        }

        public static void WriteToLog(String str)
        {
            data += GetTime() + "\t" + str + "\r\n";
        }
    }
}
