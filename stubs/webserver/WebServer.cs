/*
 * Stand-in for the web services that the programs call (see shared/HOST.md): one HTTP server on
 * 127.0.0.1, reached through http_proxy, that answers every host by the path and the form fields
 * of the request. Everything it answers comes from the files of its data folder:
 *   modules.txt         platform <TAB> version <TAB> file (relative to the data folder); the
 *                       newest version of a platform is its GetModuleVersion answer
 *   content.dat,        the catalogues, served as they are; themes/*.tsk and programs/*.cab are
 *   programs.dat        the files behind them, found by their MD5 (indexed at start)
 *   config/<id>.xml     ProductConfigXML; GetIncompleteShortcodes reads the country's shortcodes
 *   blank.gif/.jpg      the icon and preview of every catalogue entry
 * What it is sent is stored in the records folder: requests.log (one line a request) and
 * reports.log (every ClientReport, field by field). The licence server always refuses and the
 * billing service never pays; no key is ever made.
 * Usage: mono WebServer.exe PORT DATA_FOLDER RECORDS_FOLDER
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;

namespace WebServer
{
    public static class Program
    {
        static string data;
        static string records;
        static readonly object recordLock = new object();
        // MD5 of each theme and program file, computed once at start as the site's index.
        static readonly Dictionary<string, string> themeIndex = new Dictionary<string, string>();
        static readonly Dictionary<string, string> programIndex = new Dictionary<string, string>();

        public static void Main(string[] args)
        {
            int port = int.Parse(args[0]);
            data = Path.GetFullPath(args[1]);
            records = Path.GetFullPath(args[2]);
            Directory.CreateDirectory(records);
            Index("themes", "*.tsk", themeIndex);
            Index("programs", "*.cab", programIndex);

            TcpListener listener = new TcpListener(IPAddress.Loopback, port);
            listener.Start();
            Console.WriteLine("listening on 127.0.0.1:" + port);
            while (true)
            {
                TcpClient client = listener.AcceptTcpClient();
                new Thread(() => Serve(client)) { IsBackground = true }.Start();
            }
        }

        static void Index(string folder, string pattern, Dictionary<string, string> index)
        {
            string dir = Path.Combine(data, folder);
            if (!Directory.Exists(dir)) return;
            foreach (string file in Directory.GetFiles(dir, pattern))
                index[Md5(file)] = Path.GetFileName(file);
        }

        static void Serve(TcpClient client)
        {
            using (client)
            using (NetworkStream stream = client.GetStream())
            {
                try
                {
                    string requestLine = ReadLine(stream);
                    if (string.IsNullOrEmpty(requestLine)) return;
                    Dictionary<string, string> headers = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
                    for (string line = ReadLine(stream); !string.IsNullOrEmpty(line); line = ReadLine(stream))
                    {
                        int colon = line.IndexOf(':');
                        if (colon > 0) headers[line.Substring(0, colon).Trim()] = line.Substring(colon + 1).Trim();
                    }
                    string[] parts = requestLine.Split(' ');
                    string method = parts[0];
                    Uri url = new Uri(parts[1].StartsWith("http") ? parts[1] : "http://" + headers["Host"] + parts[1]);
                    if (headers.ContainsKey("Expect")) Write(stream, "HTTP/1.1 100 Continue\r\n\r\n");
                    int length = headers.ContainsKey("Content-Length") ? int.Parse(headers["Content-Length"]) : 0;
                    byte[] body = new byte[length];
                    for (int read = 0; read < length; )
                    {
                        int n = stream.Read(body, read, length - read);
                        if (n <= 0) break;
                        read += n;
                    }
                    string form = Encoding.UTF8.GetString(body);
                    Record("requests.log", method + " " + url + (form.Length > 0 ? " " + Summary(form) : "") + "\n");

                    byte[] answer = Answer(method, url, form);
                    if (answer == null)
                        Respond(stream, "404 Not Found", Encoding.UTF8.GetBytes("Not found"));
                    else
                        Respond(stream, "200 OK", answer);
                }
                catch (Exception e)
                {
                    Console.WriteLine(e);
                }
            }
        }

        static byte[] Answer(string method, Uri url, string form)
        {
            string path = Uri.UnescapeDataString(url.AbsolutePath);
            if (method == "POST" && path.EndsWith("/galreLinAPI/http.php"))
                return Encoding.UTF8.GetBytes(Api(Fields(form)));
            if (method == "POST" && path == "/get_path.php")
                return Encoding.UTF8.GetBytes(Link(Fields(form), themeIndex, "themes"));
            if (method == "POST" && path == "/get_path_prog.php")
                return Encoding.UTF8.GetBytes(Link(Fields(form), programIndex, "programs"));
            if (method != "GET") return null;

            Match m = Regex.Match(path, @"^/downloads/(icon|preview)/([0-9a-fA-F]{32})\.(gif|jpg)$");
            if (m.Success)
                return InCatalogue(m.Groups[2].Value) ? File.ReadAllBytes(Path.Combine(data, "blank." + m.Groups[3].Value)) : null;
            m = Regex.Match(path, @"^/modules/([^/]+)/([^/]+)/[^/]+$");
            if (m.Success)
            {
                string[] module = Newest(m.Groups[1].Value);
                return module != null && module[1] == m.Groups[2].Value ? File.ReadAllBytes(module[2]) : null;
            }
            m = Regex.Match(path, @"^/(themes|programs)/([^/]+)$");
            if (m.Success && File.Exists(Path.Combine(data, m.Groups[1].Value, m.Groups[2].Value)))
                return File.ReadAllBytes(Path.Combine(data, m.Groups[1].Value, m.Groups[2].Value));
            return null;
        }

        static string Api(Dictionary<string, string> f)
        {
            switch (Field(f, "method"))
            {
                case "GetModuleVersion":
                    {
                        string[] module = Newest(Field(f, "platform"));
                        if (module == null) return "";
                        return module[1] + "\n" + "http://themes.example/modules/" + Uri.EscapeDataString(module[0]) + "/" +
                            Uri.EscapeDataString(module[1]) + "/" + Uri.EscapeDataString(Path.GetFileName(module[2])) + "\n" +
                            new FileInfo(module[2]).Length + "\n" + Md5(module[2]);
                    }
                case "ProductConfigXML":
                    {
                        string config = ConfigFile(Field(f, "productId"));
                        return config == null ? "Err: ProductNotFound" : File.ReadAllText(config);
                    }
                case "GetIncompleteShortcodes":
                    {
                        string config = ConfigFile(Field(f, "productId"));
                        if (config == null) return "Err: ProductNotFound";
                        foreach (Match c in Regex.Matches(File.ReadAllText(config), "<Country [^>]*>"))
                            if (Attribute(c.Value, "Name") == Field(f, "country"))
                                return Attribute(c.Value, "Shortcodes");
                        return "Err: CountryNotFound";
                    }
                case "ClientReport":
                    {
                        StringBuilder report = new StringBuilder("=== ClientReport " + DateTime.Now.ToString("s") + "\n");
                        foreach (KeyValuePair<string, string> field in f)
                            report.Append(field.Key).Append(": ").Append(field.Value).Append('\n');
                        Record("reports.log", report.ToString());
                        return "OK";
                    }
                case "IsUserRegistered":
                    return "Err: UserNotRegistered";
                case "RestoreKey":
                    return "Err: KeyNotFound\n404KeyNotFound";
                case "TestSMSAPI":
                    // The billing service of test-mode products: the message is taken, nothing is
                    // paid, so no key reply comes back.
                    return "Message to " + Field(f, "shortcode") + " accepted; not paid";
                default:
                    return "Err: UnknownMethod";
            }
        }

        static string Link(Dictionary<string, string> f, Dictionary<string, string> index, string folder)
        {
            string file;
            if (!index.TryGetValue(Field(f, "hash").ToLower(), out file)) return "Err: NotFound";
            return "http://themes.example/" + folder + "/" + Uri.EscapeDataString(file);
        }

        static bool InCatalogue(string hash)
        {
            foreach (string catalogue in new[] { "content.dat", "programs.dat" })
                foreach (string line in File.ReadAllLines(Path.Combine(data, catalogue)))
                {
                    string[] words = line.Split('\t');
                    if (words.Length > 1 && string.Equals(words[1], hash, StringComparison.OrdinalIgnoreCase)) return true;
                }
            return false;
        }

        /// <summary>platform, version and full path of the newest file of a platform, or null.</summary>
        static string[] Newest(string platform)
        {
            string[] best = null;
            foreach (string line in File.ReadAllLines(Path.Combine(data, "modules.txt")))
            {
                string[] w = line.Split('\t');
                if (w.Length < 3 || w[0] != platform) continue;
                string file = Path.GetFullPath(Path.Combine(data, w[2]));
                if (!File.Exists(file)) continue;
                if (best == null || CompareVersions(w[1], best[1]) > 0) best = new[] { w[0], w[1], file };
            }
            return best;
        }

        static int CompareVersions(string a, string b)
        {
            string[] x = a.Split(' ')[0].Split('.'), y = b.Split(' ')[0].Split('.');
            for (int i = 0; i < Math.Max(x.Length, y.Length); i++)
            {
                int p = i < x.Length ? int.Parse(x[i]) : 0, q = i < y.Length ? int.Parse(y[i]) : 0;
                if (p != q) return p.CompareTo(q);
            }
            return 0;
        }

        static string ConfigFile(string productId)
        {
            string file = Path.Combine(data, "config", Path.GetFileName(productId) + ".xml");
            return File.Exists(file) ? file : null;
        }

        static string Attribute(string element, string name)
        {
            Match m = Regex.Match(element, name + "=\"([^\"]*)\"");
            return m.Success ? WebUtility.HtmlDecode(m.Groups[1].Value) : "";
        }

        static Dictionary<string, string> Fields(string form)
        {
            Dictionary<string, string> f = new Dictionary<string, string>();
            foreach (string pair in form.Split('&'))
            {
                int eq = pair.IndexOf('=');
                if (eq > 0) f[pair.Substring(0, eq)] = Uri.UnescapeDataString(pair.Substring(eq + 1).Replace('+', ' '));
            }
            return f;
        }

        static string Field(Dictionary<string, string> f, string name)
        {
            string value;
            return f.TryGetValue(name, out value) ? value : "";
        }

        static string Summary(string form)
        {
            string s = form.Replace("\r", "").Replace("\n", " ");
            return s.Length > 300 ? s.Substring(0, 300) + "..." : s;
        }

        static void Record(string file, string text)
        {
            lock (recordLock) File.AppendAllText(Path.Combine(records, file), text);
        }

        static string Md5(string file)
        {
            using (MD5 md5 = MD5.Create())
            using (FileStream fs = File.OpenRead(file))
                return BitConverter.ToString(md5.ComputeHash(fs)).Replace("-", "").ToLower();
        }

        static string ReadLine(Stream s)
        {
            StringBuilder sb = new StringBuilder();
            int b;
            while ((b = s.ReadByte()) != -1 && b != '\n')
                if (b != '\r') sb.Append((char)b);
            return b == -1 && sb.Length == 0 ? null : sb.ToString();
        }

        static void Write(Stream s, string text)
        {
            byte[] b = Encoding.ASCII.GetBytes(text);
            s.Write(b, 0, b.Length);
        }

        static void Respond(Stream s, string status, byte[] body)
        {
            Write(s, "HTTP/1.1 " + status + "\r\nContent-Type: application/octet-stream\r\nContent-Length: " + body.Length + "\r\nConnection: close\r\nProxy-Connection: close\r\n\r\n");
            s.Write(body, 0, body.Length);
        }
    }
}
