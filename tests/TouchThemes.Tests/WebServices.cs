/*
 * Runs a separate web server process for one test and routes this process's web requests through
 * it. The constructor copies the server's data folder to a fresh temp folder and points
 * modules.txt at the program folder. It then picks a free loopback port, starts WebServer.exe
 * under mono with the port, data and records folders, and waits for the server's first output
 * line. Only after that does it set the default proxy. Requests and Reports read the log files in
 * the records folder, Offer appends to the copied modules.txt, and Dispose restores the earlier
 * proxy and stops the server.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace TouchThemes.Tests
{
    /// <summary>
    /// The web services' stand-in (stubs/webserver) started for one test, on a copy of its data
    /// folder, with this process's web requests sent to it as http_proxy sends the programs'.
    /// </summary>
    public sealed class WebServices : IDisposable
    {
        public readonly int Port;
        public readonly string Data;
        public readonly string Records;
        readonly Process server;
        readonly IWebProxy before = WebRequest.DefaultWebProxy;

        public WebServices()
        {
            // The root is two levels above the program folder, and the stubs and build folders are
            // found under it.
            string root = Path.GetFullPath(Path.Combine(PhoneApp.ProgramFolder, "..", ".."));
            string temp = Path.Combine(Path.GetTempPath(), "webservices-" + Guid.NewGuid().ToString("N"));
            Data = Path.Combine(temp, "data");
            Records = Path.Combine(temp, "records");
            // Each test gets its own copy, so edits such as Offer's never touch the shared data
            // folder.
            Copy(Path.Combine(root, "stubs", "webserver", "data"), Data);
            // The modules' files lie in the program folder.
            File.WriteAllText(Path.Combine(Data, "modules.txt"), File.ReadAllText(Path.Combine(Data, "modules.txt"))
                .Replace("../../../build/program", PhoneApp.ProgramFolder));

            // Port 0 lets the system choose a free loopback port, which is freed again so the
            // server can bind it.
            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            Port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            ProcessStartInfo psi = new ProcessStartInfo("mono", "\"" + Path.Combine(root, "build", "webserver", "WebServer.exe") + "\" " + Port + " \"" + Data + "\" \"" + Records + "\"");
            psi.UseShellExecute = false;
            psi.RedirectStandardOutput = true;
            server = Process.Start(psi);
            // This blocks until the server writes a line, so no request is proxied to it before
            // then.
            server.StandardOutput.ReadLine();
            Use();
        }

        public string Proxy { get { return "http://127.0.0.1:" + Port; } }

        public void Use() { WebRequest.DefaultWebProxy = new WebProxy(Proxy); }

        /// <summary>Each request the stand-in took, one line each.</summary>
        public string[] Requests { get { return PhoneApp.Lines(Path.Combine(Records, "requests.log")); } }

        /// <summary>
        /// Returns an empty string when the log file doesn't exist.
        /// </summary>
        public string Reports { get { string f = Path.Combine(Records, "reports.log"); return File.Exists(f) ? File.ReadAllText(f) : ""; } }

        /// <summary>Adds a newer file of a platform to the site.</summary>
        public void Offer(string platform, string version, string file)
        {
            // Adds one tab-separated line with platform, version and file to the test's copy.
            File.AppendAllText(Path.Combine(Data, "modules.txt"), platform + "\t" + version + "\t" + file + "\n");
        }

        static void Copy(string from, string to)
        {
            Directory.CreateDirectory(to);
            foreach (string f in Directory.GetFiles(from)) File.Copy(f, Path.Combine(to, Path.GetFileName(f)));
            // Recurses so nested folders are copied with the same layout.
            foreach (string d in Directory.GetDirectories(from)) Copy(d, Path.Combine(to, Path.GetFileName(d)));
        }

        public void Dispose()
        {
            // Puts back the proxy saved at construction, so later code doesn't use this server's
            // port.
            WebRequest.DefaultWebProxy = before;
            // Kill throws if the process has already exited, so the error is ignored and the wait
            // still runs.
            try { server.Kill(); } catch (Exception) { }
            server.WaitForExit(5000);
        }
    }
}
