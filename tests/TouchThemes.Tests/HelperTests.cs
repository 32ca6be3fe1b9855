using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Microsoft.Win32;
using Xunit;
using static TouchThemes.Tests.HelperApp;

namespace TouchThemes.Tests
{
    // The activation helper's start and screens (shared/HOST.md R1-R3, R5-R8, R11-R13), against
    // the web services' stand-in.
    public class HelperTests
    {
        static string PhonePath(string path) { return path.Replace('/', '\\'); }

        static Form Confirmation(HelperApp app)
        {
            Form main = app.WaitScreen("MainForm");
            return main;
        }

        [Fact]
        public void R1_RelocatesItselfAndRunsTheCopyThere()
        {
            using (WebServices web = new WebServices())
            {
                Environment.SetEnvironmentVariable("http_proxy", web.Proxy);
                try
                {
                    using (var run = Start("product_id=1174 action=bug_report body=R1"))
                        Assert.True(run.WaitForExit(60000));
                }
                finally { Environment.SetEnvironmentVariable("http_proxy", null); }
                Assert.True(File.Exists(Path.Combine(MainFolder, "galreLin.exe")));
                Assert.Equal(PhonePath(ProgramFolder()), Registry.GetValue(@"HKEY_CURRENT_USER\Software\galreLin\Paths", "1174", null));
                Assert.Contains(web.Requests, r => r.Contains("PROGRAM_BUG%3A%20R1") || r.Contains("PROGRAM_BUG: R1"));
            }
        }

        static string ProgramFolder() { return PhoneApp.ProgramFolder.TrimEnd('/'); }

        [Fact]
        public void R2_WithoutArgumentsItSaysSo()
        {
            using (HelperApp app = new HelperApp())
            {
                Form box = PhoneApp.QuestionBox();
                Assert.Contains("Parametrs is not specified", (string)box.Invoke(new Func<string>(() => string.Join(" ", box.Controls.Cast<Control>().Select(c => c.Text)) + box.Text + PhoneApp.Get(box, "msgbox_text"))));
                PhoneApp.Answer(box, "OK");
                Assert.True(app.Ended());
                Assert.Equal(0, app.Result);
            }
        }

        [Fact]
        public void R3_ABugReportIsSentWithoutAWindow()
        {
            using (WebServices web = new WebServices())
            using (HelperApp app = new HelperApp("product_id=1173", "action=bug_report", "body=R3 body"))
            {
                Assert.True(app.Ended());
                Assert.Equal(0, app.Result);
                Assert.Contains("PROGRAM_BUG: R3 body", web.Reports);
                Assert.Null(app.Screen);
            }
        }

        [Fact]
        public void R5_ActivationStartsOnTheConfirmationOrTheMissingCountryOrTheLockedScreen()
        {
            using (WebServices web = new WebServices())
            {
                string config = File.ReadAllText(Path.Combine(web.Data, "config", "1173.xml"));
                File.WriteAllText(Path.Combine(web.Data, "config", "9001.xml"), config.Replace("Id=\"1173\" Enabled=\"1\"", "Id=\"9001\" Enabled=\"0\""));
                File.WriteAllText(Path.Combine(web.Data, "config", "9002.xml"), config.Replace("Id=\"1173\"", "Id=\"9002\"").Replace("United Kingdom", "France"));
                File.Delete(Path.Combine(ProgramFolder(), "mActivor2.cfg"));

                using (HelperApp app = new HelperApp("product_id=1173", "action=activation", "reg_param=r5"))
                {
                    Form main = Confirmation(app);
                    Assert.Equal("£1.50", Text(main, "labelPrice"));
                    Assert.Equal("United Kingdom", Text(main, "linkLabelCountry"));
                    Assert.True(File.Exists(Path.Combine(ProgramFolder(), "mActivor2.cfg")));
                }
                using (HelperApp app = new HelperApp("product_id=9002", "action=activation"))
                {
                    Form missing = app.WaitScreen("MissingCountryForm");
                    Assert.Contains("United Kingdom", Text(missing, "labelInfo"));
                }
                using (HelperApp app = new HelperApp("product_id=9001", "action=activation"))
                {
                    Form notice = app.WaitScreen("NotifyForm");
                    Assert.True(PhoneApp.WaitFor(() => Text(notice, "labelShortName") == "This product is locked. Please contact support."));
                }
            }
        }

        [Fact]
        public void R5_R7_UnderARussianRegionTheScreensAreInRussian()
        {
            CultureInfo.DefaultThreadCurrentCulture = new CultureInfo("ru-RU");
            try
            {
                using (WebServices web = new WebServices())
                using (HelperApp app = new HelperApp("product_id=1173", "action=activation", "reg_param=ru"))
                {
                    Form main = Confirmation(app);
                    Assert.Equal("Russia", Text(main, "linkLabelCountry"));
                    Assert.Equal("Активировать!", Text(main, "btnReg"));
                    Click(main, "menuTerms");
                    Form terms = app.WaitScreen("TermsForm");
                    Assert.Contains("Стоимость SMS списывает ваш оператор связи.", Text(terms, "textTerms"));
                    Click(terms, "menuBack");
                    Confirmation(app);
                }
            }
            finally { CultureInfo.DefaultThreadCurrentCulture = null; }
        }

        [Fact]
        public void R6_R7_R8_CountryTermsAndAboutFromTheMenu()
        {
            using (WebServices web = new WebServices())
            using (HelperApp app = new HelperApp("product_id=1173", "action=activation", "reg_param=r6"))
            {
                Form main = Confirmation(app);
                Click(main, "menuCountry");
                Form country = app.WaitScreen("CountryForm");
                country.Invoke(new Action(() => ((ComboBox)PhoneApp.Get(country, "cmbCountries")).SelectedItem = "Germany"));
                Click(country, "btnSet");
                main = Confirmation(app);
                Assert.Equal("Germany", Text(main, "linkLabelCountry"));
                Assert.Equal("€1.99", Text(main, "labelPrice"));

                Click(main, "menuTerms");
                Form terms = app.WaitScreen("TermsForm");
                Assert.Contains("Touch Themes (month)", Text(terms, "textTerms"));
                Assert.Contains("Einmalig", Text(terms, "textTerms"));
                Click(terms, "menuBack");
                main = Confirmation(app);

                Click(main, "menuAbout");
                Form about = app.WaitScreen("AboutForm");
                Assert.Equal("1.1.0.8 Beta", Text(about, "labelVersion"));
                Click(about, "menuBack");
                Confirmation(app);
            }
        }

        [Fact]
        public void R11_FeedbackIsSentOnlyWithAValidEmailAndText()
        {
            using (WebServices web = new WebServices())
            using (HelperApp app = new HelperApp("product_id=1173", "action=feedback"))
            {
                Form feedback = app.WaitScreen("FeedbackForm");
                Func<bool> sendable = () => (bool)feedback.Invoke(new Func<bool>(() => ((Control)PhoneApp.Get(feedback, "btnSend")).Enabled));
                Enter(feedback, "txtFeedback", "Themes are great");
                Enter(feedback, "txtEmail", "not-an-address");
                Assert.False(sendable());
                Enter(feedback, "txtEmail", "user@example.org");
                Assert.True(sendable());
                Enter(feedback, "txtFeedback", "");
                Assert.False(sendable());
                Enter(feedback, "txtFeedback", "Themes are great");
                Click(feedback, "btnSend");

                Assert.True(PhoneApp.WaitFor(() => web.Reports.Contains("userEmail: user@example.org")));
                Assert.Contains("reportType: 1", web.Reports);
                Assert.Contains("Themes are great", web.Reports);
            }
        }

        [Fact]
        public void R12_R13_AutorestoreToggleIsSavedAndExitEnds()
        {
            Registry.SetValue(@"HKEY_CURRENT_USER\Software\mActivor", "Autorestore", "True");
            using (WebServices web = new WebServices())
            using (HelperApp app = new HelperApp("product_id=1173", "action=activation"))
            {
                Form main = Confirmation(app);
                Click(main, "menuAutorestore");
                Assert.Equal("False", Registry.GetValue(@"HKEY_CURRENT_USER\Software\mActivor", "Autorestore", null));
                Click(main, "menuAutorestore");
                Assert.Equal("True", Registry.GetValue(@"HKEY_CURRENT_USER\Software\mActivor", "Autorestore", null));

                Click(main, "menuExit");
                Assert.True(app.Ended());
            }
        }
    }
}
