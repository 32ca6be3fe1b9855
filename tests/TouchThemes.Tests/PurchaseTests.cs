/*
 * Drives the activation helper through HelperApp, and Touch Themes' purchase button, against the
 * local web services. Here the licence server refuses and billing never pays, so the activation
 * flows end on the "Activation failed" screen. SMS traffic is kept as files: InboxMessage writes a
 * received message, and Sent reads the outbox files written since a given time. Registry values
 * for Autorestore, reseller ID and default parameter are set before each helper starts. Helper
 * copies are found through PhoneApp.Processes by command line and this run's id, and are killed in
 * finally blocks.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Controls;
using Helpers;
using Microsoft.Win32;
using Xunit;
using static TouchThemes.Tests.HelperApp;

namespace TouchThemes.Tests
{
    // The helper's SMS activation, restore and self-update, and the purchase from Touch Themes
    // (shared/HOST.md R4, R9, R10, T6). The licence server refuses and billing never pays.
    public class PurchaseTests
    {
        /// <summary>
        /// The phone's message folders, placed at the host's root like the rest of its file system.
        /// </summary>
        const string Inbox = "/Windows/Messaging/Inbox";
        const string Outbox = "/Windows/Messaging/Outbox";

        static string InboxMessage(string name, string from, string subject)
        {
            Directory.CreateDirectory(Inbox);
            string path = Path.Combine(Inbox, name + ".sms");
            // One file per message, with From, Date (in sortable "s" format) and Subject lines.
            File.WriteAllText(path, "From: " + from + "\nDate: " + DateTime.Now.ToString("s") + "\nSubject: " + subject + "\n");
            return path;
        }

        static string[] Sent(DateTime since)
        {
            // A file written up to one second before since still counts. The result is empty when
            // there is no outbox.
            return Directory.Exists(Outbox) ? Directory.GetFiles(Outbox).Where(f => File.GetLastWriteTime(f) >= since.AddSeconds(-1)).Select(File.ReadAllText).ToArray() : new string[0];
        }

        /// <summary>
        /// Read through reflection from the helper's own SystemManager type.
        /// </summary>
        static string DeviceID { get { return (string)Type("Registration.Model.SystemManager").GetProperty("DeviceID").GetValue(null, null); } }

        static Form Failure(HelperApp app, int ms)
        {
            Form notice = null;
            // Waits up to ms for the helper's NotifyForm to report "Activation failed", and
            // returns that form.
            Assert.True(PhoneApp.WaitFor(() => (notice = app.Screen) != null && notice.GetType().Name == "NotifyForm" && Text(notice, "labelShortName") == "Activation failed", ms));
            return notice;
        }

        [Fact]
        public void R9_ActivationSendsTheSmsPollsAndEndsOnTheFailureScreen()
        {
            // Autorestore is on and the reseller is 10. The products key is removed so that the
            // numbers stored below come from this run.
            Registry.SetValue(@"HKEY_CURRENT_USER\Software\mActivor", "Autorestore", "True");
            Registry.SetValue(@"HKEY_CURRENT_USER\Software\mActivor", "ReselerID", 10, RegistryValueKind.DWord);
            try { Registry.CurrentUser.DeleteSubKeyTree(@"Software\galreLin\Products"); } catch (Exception) { }
            // A message unrelated to the activation, left in the inbox while the helper waits for
            // its answer.
            string hello = InboxMessage("r9-hello", "+447700900001", "Hello from a friend");
            try
            {
                using (WebServices web = new WebServices())
                using (HelperApp app = new HelperApp("product_id=1173", "action=activation", "reg_param=R9"))
                {
                    Form main = app.WaitScreen("MainForm");
                    DateTime start = DateTime.Now;
                    Click(main, "btnReg");

                    Form notice = app.WaitScreen("NotifyForm");
                    Assert.True(PhoneApp.WaitFor(() => Text(notice, "labelDescription").StartsWith("Waiting for the answer"), 40000));
                    string[] sms = Sent(start);
                    Assert.Equal(2, sms.Length);
                    // The SMS body is "TT M", then the product, reseller 10, the device id and
                    // reg_param. It goes to both numbers, which are then stored comma-joined under
                    // the product.
                    string body = "TT M 1173 10 " + DeviceID + " R9";
                    Assert.Contains("To: 80988\nBody: " + body + "\n", sms);
                    Assert.Contains("To: 80989\nBody: " + body + "\n", sms);
                    Assert.Equal("80988,80989", Registry.GetValue(@"HKEY_CURRENT_USER\Software\galreLin\Products", "1173", null));

                    // Polling may take up to 200 s, with at least 6 RestoreKey requests before
                    // "Key Not Found".
                    notice = Failure(app, 200000);
                    Assert.Equal("Key Not Found", Text(notice, "labelDescription"));
                    Assert.True(web.Requests.Count(r => r.Contains("method=RestoreKey")) >= 6);
                    // The notice's menu action returns to the main form.
                    Click(notice, "menuAction");
                    app.WaitScreen("MainForm");
                }
            }
            finally { File.Delete(hello); }
        }

        [Fact]
        public void R9_ATestModeProductAsksTheBillingStandInWhichDoesNotPay()
        {
            using (WebServices web = new WebServices())
            {
                string config = File.ReadAllText(Path.Combine(web.Data, "config", "1173.xml"));
                // Copies product 1173's config as product 9003 with TestMode set to 1.
                File.WriteAllText(Path.Combine(web.Data, "config", "9003.xml"), config.Replace("Id=\"1173\" Enabled=\"1\" TestMode=\"0\"", "Id=\"9003\" Enabled=\"1\" TestMode=\"1\""));
                DateTime start = DateTime.Now;
                using (HelperApp app = new HelperApp("product_id=9003", "action=activation", "reg_param=T"))
                {
                    Form main = app.WaitScreen("MainForm");
                    // In test mode the main form's bottom label is red.
                    Assert.Equal(Color(main), System.Drawing.Color.Red);
                    Click(main, "btnReg");
                    Failure(app, 60000);
                    // Test mode asks TestSMSAPI twice, with the country, and sends no SMS.
                    Assert.Equal(2, web.Requests.Count(r => r.Contains("method=TestSMSAPI") && r.Contains("country=United Kingdom")));
                    Assert.Empty(Sent(start));
                }
            }
        }

        static System.Drawing.Color Color(Form main)
        {
            return (System.Drawing.Color)main.Invoke(new Func<object>(() => ((Control)PhoneApp.Get(main, "labelBottom")).ForeColor));
        }

        [Fact]
        public void R10_RestoreShowsTheLicenceServersRefusalAsWords()
        {
            Registry.SetValue(@"HKEY_CURRENT_USER\Software\mActivor", "Autorestore", "True");
            // The default parameter fills txtParam, and with Autorestore on the form opens after
            // exactly one RestoreKey request.
            Registry.SetValue(@"HKEY_CURRENT_USER\Software\mActivor", "DefaultParam", "+447700900123");
            using (WebServices web = new WebServices())
            using (HelperApp app = new HelperApp("product_id=1173", "action=restore"))
            {
                Form restore = app.WaitScreen("RestoreForm");
                Assert.Equal("+447700900123", Text(restore, "txtParam"));
                Assert.Single(web.Requests.Where(r => r.Contains("method=RestoreKey")));
                Func<bool> enabled = () => (bool)restore.Invoke(new Func<bool>(() => ((Control)PhoneApp.Get(restore, "btnRestore")).Enabled));
                // An empty parameter disables the restore button, and a filled one enables it.
                Enter(restore, "txtParam", "");
                Assert.False(enabled());
                Enter(restore, "txtParam", "+447700900999");
                Assert.True(enabled());
                Click(restore, "btnRestore");

                Form notice = Failure(app, 30000);
                Assert.Equal("Key Not Found", Text(notice, "labelDescription"));
                // The refusal comes from a RestoreKey request that carries the typed number.
                Assert.Contains(web.Requests, r => r.Contains("method=RestoreKey") && r.Contains("447700900999"));
            }
            // Autorestore off: no restore by device, the form comes at once.
            Registry.SetValue(@"HKEY_CURRENT_USER\Software\mActivor", "Autorestore", "False");
            using (WebServices web = new WebServices())
            using (HelperApp app = new HelperApp("product_id=1173", "action=restore"))
            {
                app.WaitScreen("RestoreForm");
                Assert.DoesNotContain(web.Requests, r => r.Contains("method=RestoreKey"));
            }
            // Turns Autorestore back on for later tests.
            Registry.SetValue(@"HKEY_CURRENT_USER\Software\mActivor", "Autorestore", "True");
        }

        [Fact]
        public void R4_ANewerHelperIsDownloadedCheckedAndSwappedIn()
        {
            using (WebServices web = new WebServices())
            {
                web.Offer("WM", "1.1.0.9", Path.Combine(PhoneApp.ProgramFolder, "galreLin.exe"));
                Environment.SetEnvironmentVariable("http_proxy", web.Proxy);
                System.Diagnostics.Process run = Start("product_id=1173 action=activation reg_param=R4");
                try
                {
                    string second = null;
                    // The updated helper is started again with "not_update" in its command line,
                    // and the downloaded file has already been swapped in, so no new_ copy
                    // remains.
                    Assert.True(PhoneApp.WaitFor(() => (second = Copies().FirstOrDefault(c => c.Contains("not_update"))) != null, 60000));
                    Assert.Contains(web.Requests, r => r.StartsWith("GET http://themes.example/modules/WM/1.1.0.9/"));
                    Assert.False(File.Exists(Path.Combine(MainFolder, "new_galreLin.exe")));
                    // The restarted copy then goes on to load the product config.
                    Assert.True(PhoneApp.WaitFor(() => web.Requests.Any(r => r.Contains("ProductConfigXML")), 30000));
                }
                finally
                {
                    // Clears the proxy, ends every helper copy, and waits up to 20 s for the first
                    // process to exit.
                    Environment.SetEnvironmentVariable("http_proxy", null);
                    KillCopies();
                    run.WaitForExit(20000);
                }
            }
        }

        /// <summary>
        /// The command lines of this run's processes that run galreLin.exe.
        /// </summary>
        static string[] Copies() { return PhoneApp.Processes("galreLin.exe").Values.ToArray(); }

        /// <summary>
        /// Matches only copies started from the installed path.
        /// </summary>
        static void KillCopies() { PhoneApp.Kill(@"\Program Files\galreLin\galreLin.exe"); }

        [Fact]
        public void T6_APurchaseButtonRunsTheHelperAndAsksTheLicenceServerAgain()
        {
            using (WebServices web = new WebServices())
            using (PhoneApp app = new PhoneApp())
            {
                string folder = SystemManager.GetProgrammPath();
                // The helper and MAPI.dll are placed in Touch Themes' folder. A stale config lets
                // the test see the helper rewrite it.
                foreach (string f in new[] { "galreLin.exe", "MAPI.dll" })
                    File.Copy(Path.Combine(PhoneApp.ProgramFolder, f), Path.Combine(folder, f), true);
                File.WriteAllText(Path.Combine(folder, "mActivor2.cfg"), "stale");
                Environment.SetEnvironmentVariable("http_proxy", web.Proxy);
                try
                {
                    app.Ui(() =>
                    {
                        // A paid theme is selected, so that the registration screen offers
                        // purchase.
                        SettingManager.SelectedContent = new Catalog.Model.Theme { Name = "Green Forest", Hash = "0", IsFree = false };
                        SlideController.SlideTo(FormType.NagScreenForm, Direction.Right);
                    });
                    // Mono captures the pointer for the pressed button's picture until its handler returns.
                    Control pressed = (Control)PhoneApp.Get(app.Control("btnPurchaseMounth"), "_canvasForDraw");
                    app.Ui(() => { pressed.Capture = true; });
                    // TapLater is used because the button's handler waits for the helper and must
                    // not block this thread.
                    app.TapLater(app.Control("btnPurchaseMounth"));
                    string copy = null;
                    Assert.True(PhoneApp.WaitFor(() => (copy = Copies().FirstOrDefault(c => c.Contains(@"\Program Files\galreLin\galreLin.exe"))) != null, 30000));
                    Assert.Contains("product_id=1173", copy);
                    Assert.Contains("action=activation", copy);
                    // The helper is started for product 1173 with activation and the device id as
                    // reg_param, and the pointer capture is released while it runs.
                    Assert.Contains("reg_param=" + SystemManager.DeviceID, copy);
                    Assert.False(pressed.Capture);
                    Assert.True(PhoneApp.WaitFor(() => File.ReadAllText(Path.Combine(folder, "mActivor2.cfg")).Contains("Id=\"1173\""), 30000));
                    int asked = web.Requests.Count(r => r.Contains("method=IsUserRegistered"));

                    // Once the helper ends, Touch Themes asks IsUserRegistered 3 more times and
                    // leaves the registration screen.
                    KillCopies();
                    Assert.True(PhoneApp.WaitFor(() => web.Requests.Count(r => r.Contains("method=IsUserRegistered")) == asked + 3, 30000));
                    Assert.True(PhoneApp.WaitFor(() => !(app.Screen is Catalog.View.NagScreenForm)));
                }
                finally
                {
                    // Clears the proxy and ends any helper copy that is still running, even when
                    // an assertion failed.
                    Environment.SetEnvironmentVariable("http_proxy", null);
                    KillCopies();
                }
            }
        }
    }
}
