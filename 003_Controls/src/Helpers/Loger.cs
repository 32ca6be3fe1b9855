/*
 * Collects timestamped log lines in memory and sends them as one session through WebProvider.
 * Sessions that fail to send are appended to data.log beside the program, and SendLogFile later
 * retries them.
 */
namespace Helpers
{
	using System;
	using System.Collections.Generic;

	public class Loger
	{
		static string data = "";

		public static string GetTime()
		{
			DateTime date = DateTime.Now;
			// The fields are not zero-padded.
			return date.Day + "/" + date.Month + "/" + date.Year + " " + date.Hour + ":" + date.Minute + ":" + date.Second;
		}
		public static bool SendLog()
		{
			data += GetTime() + "\tEnd Session\r\n";
			if (!WebProvider.SendErrorNotification("Log", data))
			{
				try
				{
					string logPath = SystemManager.GetProgrammPath() + "\\data.log";
					System.IO.FileStream fs = new System.IO.FileStream(logPath, System.IO.FileMode.Append);
					System.IO.StreamWriter wr = new System.IO.StreamWriter(fs);
					wr.Write(data);
					// Each stored session ends with a <SESSION> marker, which SendLogFile splits
					// on.
					wr.Write("\r\n<SESSION>");
					wr.Flush();
					wr.Close();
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
			string logPath = SystemManager.GetProgrammPath() + "\\data.log";
			if (!System.IO.File.Exists(logPath))
				return;

			System.IO.FileStream fs = new System.IO.FileStream(logPath, System.IO.FileMode.Open);
			System.IO.StreamReader wr = new System.IO.StreamReader(fs);
			string txt = wr.ReadToEnd();
			wr.Close();
			fs.Close();

			while (!string.IsNullOrEmpty(txt))
			{
				// Sends stored sessions oldest first and stops at the first failure, leaving the
				// rest in the file.
				int indexOf = txt.IndexOf("<SESSION>");
				if (indexOf == -1)
				{
					// Text after the last marker has no end marker and is dropped when the file is
					// deleted.
					txt = "";
					break;
				}

				string data = txt.Substring(0, indexOf);
				if (!WebProvider.SendErrorNotification("Log", data))
				{
					break;
				}
				else
				{
					// 9 is the length of the marker, so the sent session and its marker are
					// removed together.
					txt = txt.Remove(0, indexOf + 9);
				}

				if (!string.IsNullOrEmpty(txt))
				{
					// Rewrites the file with the unsent remainder after each success, so sessions
					// already sent are not sent again.
					fs = new System.IO.FileStream(logPath, System.IO.FileMode.Create);
					System.IO.StreamWriter writer = new System.IO.StreamWriter(fs);
					writer.WriteLine(txt);
					writer.Flush();
					writer.Close();
					fs.Close();
				}
			}
			if (string.IsNullOrEmpty(txt))
			{
				System.IO.File.Delete(logPath);
			}
		}
		public static void WriteToLog(Exception exc)
		{
			data += GetTime() + "\t" + exc.Message + "\r\n";
            data += GetTime() + "\t" + exc.StackTrace + "\r\n";
		}
		public static void WriteToLog(string str)
		{
			data += GetTime() + "\t" + str + "\r\n";
		}

	}
}
