/*
 * Runs Touch Themes inside the test process against the local web services and checks its online
 * jobs from start to finish: the version lookup at start, catalogue groups and pages, previews,
 * downloads checked by hash, registration screens, program setup, the update screen, log upload
 * and the launcher's swap. Most tests first call FreshCatalogues, because ContentManager and
 * SettingManager keep static state between tests in one process. Each test then starts a
 * WebServices and a PhoneApp. The private helpers read the shown screen through PhoneApp's
 * reflection helpers. Open selects content on the UI thread before sliding to the preview form.
 */
using System;
using System.Collections;
using System.IO;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Catalog.Model;
using Controls;
using Helpers;
using Xunit;
using static TouchThemes.Tests.PhoneApp;

namespace TouchThemes.Tests
{
    // Touch Themes' online jobs and the launcher's update (shared/HOST.md T1, T2, T5, T6, T8,
    // T11, T13, T14, L2), against the web services' stand-in.
    public class OnlineTests
    {
        /// <summary>Forgets the catalogues loaded by an earlier test, as a new start of the program.</summary>
        static void FreshCatalogues()
        {
            // The static themes and programs fields are set to null through reflection, because
            // they are private.
            typeof(ContentManager).GetField("themes", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
            typeof(ContentManager).GetField("programs", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
            // An empty group and page 1 put the catalogue screen back at its first page with no
            // group open.
            SettingManager.SelectedGroop = "";
            SettingManager.Page = 1;
            // Setting the site version to the running version keeps a newer version stored by T13
            // or L2 from reaching the next test.
            SettingManager.VersionOnSite = Helpers.Version.Value;
        }

        static object[] Entries(PhoneApp app)
        {
            // The shown screen's "lst" control is enumerable; its current entries are copied into
            // an array so that each caller queries one snapshot.
            return ((IEnumerable)app.Control("lst")).Cast<object>().ToArray();
        }

        static string Value(PhoneApp app, string group)
        {
            // ListButton is matched by type name because the test does not reference that type.
            // Null means the group's button is not listed yet, which WaitFor conditions treat as
            // not loaded. Value holds the group's count, e.g. "44".
            object button = Entries(app).FirstOrDefault(c => c.GetType().Name == "ListButton" && (string)Prop(c, "Name") == group);
            return button == null ? null : (string)Prop(button, "Value");
        }

        static int PageSize(PhoneApp app)
        {
            object page = Entries(app).FirstOrDefault(c => c.GetType() == typeof(ListPreview) && (string)Prop(c, "Name") == "Abstract");
            // -1 while the Abstract preview is missing or still waiting, so a condition such as
            // PageSize(app) == 50 stays false until the page's items have loaded.
            return page == null || (bool)Prop(page, "IsWait") ? -1 : ((ListPreview)page).Items.Count;
        }

        static bool Listed(PhoneApp app, string field)
        {
            // True when the screen's field, such as nextBtn or prevBtn, is currently one of the
            // list's entries.
            return Entries(app).Contains(app.Control(field));
        }

        static void Open(PhoneApp app, Content content)
        {
            // Invoke runs on the UI thread and waits, so the preview form is shown when Open
            // returns. The content is selected before the slide, so the preview shows it.
            app.Ui(() =>
            {
                SettingManager.SelectedContent = content;
                SlideController.SlideTo(FormType.ContentPreviewForm, Direction.Right);
            });
        }

        static Theme Catalogued(string name)
        {
            // LoadThemes must succeed before the groups can be searched.
            Assert.True(ContentManager.LoadThemes());
            bool filter = SettingManager.ResolutionFilter;
            SettingManager.ResolutionFilter = false;
            // With the resolution filter off, every group is searched, including themes the filter
            // would hide. The finally block restores the user's filter setting even when First
            // throws because no theme has that name.
            try { return ContentManager.GetThemeGroops().SelectMany(ContentManager.GetThemeGroop).First(t => t.Name == name); }
            finally { SettingManager.ResolutionFilter = filter; }
        }

        /// <summary>
        /// The title of the shared wait form, e.g. "internetError" or "programError", tells a test
        /// which outcome the wait screen reports.
        /// </summary>
        static string WaitHeader { get { return (string)Prop(Get(PublicControls.WaitForm, "head"), "Name"); } }

        [Fact]
        public void T1_StartStoresTheSitesVersionForTheLauncher()
        {
            FreshCatalogues();
            using (WebServices web = new WebServices())
            using (PhoneApp app = new PhoneApp())
            {
                // The PhoneApp constructor returns once the window is shown, and by then the start
                // has already stored the site's version, link, MD5 and size.
                Assert.Equal(Helpers.Version.Value, SettingManager.VersionOnSite);
                Assert.Equal("http://themes.example/modules/Catalog/1.1.3.2%20Beta/Touch%20Themes.exe", SettingManager.LinkOnNewVersion);
                string exe = Path.Combine(ProgramFolder, "Touch Themes.exe");
                // The MD5 and size that the launcher will check are those of the exe that the web
                // services serve from ProgramFolder.
                Assert.Equal(SystemManager.CalculateHash(exe), SettingManager.VersionOnSiteMD5);
                Assert.Equal((int)new FileInfo(exe).Length, SettingManager.VersionOnSiteSize);
            }
        }

        [Fact]
        public void T2_CatalogueGroupsPagesFilterAndIcons()
        {
            FreshCatalogues();
            SettingManager.ResolutionFilter = true;
            string icons = Path.Combine(SystemManager.GetProgrammPath(), "icon");
            // The icon cache is deleted so that the icon count checked below can only come from
            // downloads made in this test.
            if (Directory.Exists(icons)) Directory.Delete(icons, true);
            using (WebServices web = new WebServices())
            using (PhoneApp app = new PhoneApp())
            {
                app.Tap(app.Control("searchBtn"));
                // With the filter on, Abstract counts 44 and Free counts 2. Turning resFilter off
                // below raises these to 55 and 3, so the filter hides 11 and 1.
                Assert.True(WaitFor(() => Value(app, "Abstract") == "44"));
                Assert.Equal("Free", Prop(Entries(app).First(c => c.GetType().Name == "ListButton"), "Name"));
                Assert.Equal("2", Value(app, "Free"));

                app.Tap(app.Control("resFilter"));
                Assert.True(WaitFor(() => Value(app, "Abstract") == "55"));
                Assert.Equal("3", Value(app, "Free"));

                // The Abstract group opens on its first page: 50 items, a next button and no
                // previous button.
                app.Tap(Entries(app).First(c => c.GetType().Name == "ListButton" && (string)Prop(c, "Name") == "Abstract"));
                Assert.True(WaitFor(() => PageSize(app) == 50 && Listed(app, "nextBtn")));
                Assert.False(Listed(app, "prevBtn"));
                // Only icon files whose name appears in a request the web services recorded are
                // counted, and there must be 50, one for each item on the page.
                Assert.True(WaitFor(() => Directory.GetFiles(icons).Count(f => web.Requests.Any(r => r.Contains(Path.GetFileName(f)))) == 50));

                // A drag moves the list; the pointer moving on without a press leaves it there.
                object scroll = app.Control("menu");
                // The handlers are called directly on the UI thread. The press at y 300 and
                // release at y 100 drag the list by 100 − 300 = −200, and the pointer's later move
                // back to 300 with no button pressed must leave _dislocation at that value.
                int dragged = app.Ui(() =>
                {
                    Call(scroll, "MouseDown", null, new MouseEventArgs(MouseButtons.Left, 1, 100, 300, 0));
                    Call(scroll, "MouseMove", null, new MouseEventArgs(MouseButtons.Left, 0, 100, 100, 0));
                    Call(scroll, "MouseUp", null, new MouseEventArgs(MouseButtons.Left, 1, 100, 100, 0));
                    Call(scroll, "MouseMove", null, new MouseEventArgs(MouseButtons.None, 0, 100, 300, 0));
                    return (int)Get(scroll, "_dislocation");
                });
                Assert.Equal(-200, dragged);

                // The second page holds the remaining 55 − 50 = 5 items and offers only the
                // previous button.
                app.Tap(app.Control("nextBtn"));
                Assert.True(WaitFor(() => PageSize(app) == 5 && Listed(app, "prevBtn")));
                Assert.False(Listed(app, "nextBtn"));
                app.Tap(app.Control("prevBtn"));
                Assert.True(WaitFor(() => PageSize(app) == 50));
                // Back at the group list, Abstract still shows 55, so the filter setting changed
                // earlier has stayed.
                app.Tap(app.Control("listBtn"));
                Assert.True(WaitFor(() => Value(app, "Abstract") == "55"));
            }
            // Turns the filter back on, because tapping resFilter above turned it off.
            SettingManager.ResolutionFilter = true;
        }

        [Fact]
        public void T2_WithoutTheServerTheRetryButtonWorksOnceItIsBack()
        {
            FreshCatalogues();
            IWebProxy before = WebRequest.DefaultWebProxy;
            // Until WebServices starts, every request goes through a proxy at local port 9, so the
            // catalogue cannot load.
            WebRequest.DefaultWebProxy = new WebProxy("http://127.0.0.1:9");
            try
            {
                using (PhoneApp app = new PhoneApp())
                {
                    app.Tap(app.Control("searchBtn"));
                    // After the failure, the screen shows "internetMising" and the search button
                    // comes back renamed "repReq", which makes it a retry button.
                    Assert.True(WaitFor(() => (string)Prop(app.Control("tmpTheme"), "Name") == "internetMising" && Listed(app, "searchBtn")));
                    Assert.Equal("repReq", Prop(app.Control("searchBtn"), "Name"));
                    using (WebServices web = new WebServices())
                    {
                        // The same button now reaches the web services and loads the group
                        // buttons.
                        app.Tap(app.Control("searchBtn"));
                        Assert.True(WaitFor(() => Value(app, "Free") != null));
                    }
                }
            }
            finally { WebRequest.DefaultWebProxy = before; }
        }

        [Fact]
        public void T3_ACataloguePreviewShowsBesideThePhonesThemes()
        {
            FreshCatalogues();
            // Both spellings of the preview cache folder are removed, so the preview must be
            // fetched again.
            foreach (string cache in new[] { "preview", "Preview" })
                if (Directory.Exists(Path.Combine(SystemManager.GetProgrammPath(), cache))) Directory.Delete(Path.Combine(SystemManager.GetProgrammPath(), cache), true);
            // A theme file saved in My Documents, which the phone's theme list must show.
            string phone = Theme(MyDocuments, "T3Phone");
            try
            {
                using (WebServices web = new WebServices())
                using (PhoneApp app = new PhoneApp())
                {
                    ListPreview list = (ListPreview)app.Control("systemThemes");
                    // The phone's own list must finish loading before a catalogue preview is
                    // opened beside it.
                    Assert.True(WaitFor(() => list.Items.Any(i => i.Name == "T3Phone") && list.Items.All(i => !i.IsWait)));
                    Open(app, Catalogued("Blue Sky"));
                    object picture = app.Control("imgPreview");
                    // The picture stays waiting until the preview has downloaded. After that it
                    // must hold an image, the info text must name the theme, and there must be an
                    // apply button.
                    Assert.True(WaitFor(() => !(bool)Prop(picture, "IsWait")));
                    Assert.NotNull(Prop(picture, "PreviewImage"));
                    Assert.Contains("Blue Sky", (string)Prop(app.Control("info"), "Text"));
                    Assert.NotNull(app.Control("btnAplay"));
                }
            }
            finally { File.Delete(phone); }
        }

        [Fact]
        public void T5_AFreeThemeIsDownloadedCheckedAndApplied()
        {
            FreshCatalogues();
            string saved = MyDocuments + "/Themes/Blue Sky.tsk";
            // Deleting the saved file means the hash check below can only pass for a fresh
            // download.
            File.Delete(saved);
            using (WebServices web = new WebServices())
            using (PhoneApp app = new PhoneApp())
            {
                Theme theme = Catalogued("Blue Sky");
                Open(app, theme);
                app.Tap(app.Control("btnAplay"));

                // Checked as soon as the tap returns. The saved file's MD5 equals the catalogue's
                // Hash, the last wceload.log line installs that file, and the Today screen's Skin
                // value points to it.
                Assert.Equal(theme.Hash, SystemManager.CalculateHash(saved));
                Assert.EndsWith(@"\My Documents\Themes\Blue Sky.tsk", Lines("/Windows/wceload.log").Last());
                Assert.Equal(@"\My Documents\Themes\Blue Sky.tsk", TodaySkin);

                // The site's file changed after it was indexed: its MD5 no longer matches.
                File.AppendAllText(Path.Combine(web.Data, "themes", "DeepSea.tsk"), "damaged");
                Open(app, Catalogued("Deep Sea"));
                app.Tap(app.Control("btnAplay"));
                // Because the hash does not match, the apply ends on the wait form with an
                // internetError heading.
                Assert.Equal("internetError", WaitHeader);
            }
            // Removes both downloads, so a later run starts without them.
            File.Delete(saved);
            File.Delete(MyDocuments + "/Themes/Deep Sea.tsk");
        }

        [Fact]
        public void T6_APaidThemeOpensTheRegistrationScreen()
        {
            FreshCatalogues();
            using (WebServices web = new WebServices())
            using (PhoneApp app = new PhoneApp())
            {
                Open(app, Catalogued("Green Forest"));
                app.Tap(app.Control("btnAplay"));
                Assert.IsType<Catalog.View.NagScreenForm>(app.Screen);
                // One apply of a paid theme asks the licence server IsUserRegistered 3 times
                // before the registration screen opens.
                Assert.Equal(3, web.Requests.Count(r => r.Contains("method=IsUserRegistered")));

                app.Tap(app.Control("btnSkip"));
                // Skip returns to the theme's preview.
                Assert.IsType<Catalog.View.ContentPreviewForm>(app.Screen);
            }
        }

        [Fact]
        public void T8_RotationRefusedByTheLicenceServerOpensRegistration()
        {
            // Auto-change starts off, so the tap below turns it on.
            SettingManager.AutoChange = false;
            using (WebServices web = new WebServices())
            using (PhoneApp app = new PhoneApp())
            {
                app.Ui(() => SlideController.SlideTo(FormType.TimeForm, Direction.Right));
                object interval = app.Control("timeSel");
                // The setter is called on the UI thread. Index 4 is the choice that the assertion
                // below expects to be stored as ChangeTime 30.
                app.Ui(() => { PhoneApp.Call(interval, "set_SelectIndex", 4); });
                app.Tap(app.Control("chAutochange"));
                // The interval is saved before the licence check; auto-change is turned off again.
                Assert.Equal(30, SettingManager.ChangeTime);
                Assert.False(SettingManager.AutoChange);
                Assert.IsType<Catalog.View.NagScreenForm>(app.Screen);
            }
        }

        [Fact]
        public void T11_ProgramsListAndSetupDownloadsTheCab()
        {
            FreshCatalogues();
            string saved = MyDocuments + "/Notes Pro.cab";
            File.Delete(saved);
            // The themes page is the start page, so BtnBack is needed to reach the screen with the
            // programs button.
            SettingManager.ThemsStartPage = true; // as a new phone has it
            using (WebServices web = new WebServices())
            using (PhoneApp app = new PhoneApp())
            {
                app.Tap(PublicControls.BtnBack);
                app.Tap(app.Control("btnPrograms"));
                ListPreview list = (ListPreview)app.Control("programsPrev");
                // An icon is shown (PrevImg) only at the list's next layout pass after loading ends.
                Assert.True(WaitFor(() => list.Items.Count == 2 && list.Items.All(i => !i.IsWait && i.PrevImg != null)));
                // Two programs are listed in this order, each with an icon.
                Assert.Equal(new[] { "Notes Pro", "Pocket Clock" }, list.Items.Select(i => i.Name).ToArray());
                Assert.All(list.Items, i => Assert.NotNull(i.PrevImg));

                // Each list item's Tag holds its Program model, and Open shows it like a theme.
                Catalog.Model.Program notes = (Catalog.Model.Program)list.Items[0].Tag;
                Open(app, notes);
                app.Tap(app.Control("btnAplay"));
                // The cab is saved with the catalogue's hash. Its install then ends on a wait form
                // with a programError heading, and Done returns to the programs list.
                Assert.Equal(notes.Hash, SystemManager.CalculateHash(saved));
                Assert.Equal("programError", WaitHeader);
                app.Tap(Get(PublicControls.WaitForm, "btnDone"));
                Assert.True(WaitFor(() => app.Screen is Catalog.View.ProgramsForm));
            }
            File.Delete(saved);
        }

        [Fact]
        public void T13_ANewerVersionOpensTheUpdateScreen()
        {
            FreshCatalogues();
            try
            {
                using (WebServices web = new WebServices())
                {
                    web.Offer("Catalog", "1.1.4.0", Path.Combine(ProgramFolder, "Touch Themes.exe"));
                    using (PhoneApp app = new PhoneApp())
                    {
                        // At start the newer version opens the update screen instead of the themes
                        // screen. The screen shows both the current version and the offered one.
                        Assert.IsType<Catalog.View.UpdateForm>(app.Screen);
                        Assert.Contains(Helpers.Version.Value, (string)Prop(app.Control("memoAbout"), "Text"));
                        Assert.Contains("1.1.4.0", (string)Prop(app.Control("memoUpdate"), "Text"));
                        app.Tap(app.Control("btnSkip"));
                        Assert.IsType<Catalog.View.ThemesForm>(app.Screen);

                        // The update screen is opened again. Its site button ends the program, and
                        // the end is seen as the UI thread stopping.
                        app.Ui(() => SlideController.SlideTo(FormType.UpdateForm, Direction.Right));
                        app.Tap(app.Control("btnSite"));
                        Assert.True(WaitFor(() => !app.Running));
                    }
                }
            }
            finally { FreshCatalogues(); }
        }

        [Fact]
        public void T14_TheLogReachesTheServerAndAWaitingLogFollows()
        {
            // A new session: what earlier tests logged in this process is not part of it.
            typeof(Loger).GetField("data", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, "");
            // data.log holds a line from an offline session followed by a "<SESSION>" line.
            // Sending it must carry that line to the server and delete the file.
            string dataLog = Path.Combine(SystemManager.GetProgrammPath(), "data.log");
            File.WriteAllText(dataLog, "offline session line\r\n<SESSION>");
            using (WebServices web = new WebServices())
            {
                Loger.SendLogFile();
                Assert.Contains("offline session line", web.Reports);
                Assert.False(File.Exists(dataLog));

                Loger.WriteToLog("T14 online line");
                // The log written in this session is sent at once, and the report is marked
                // "reportType: 2".
                Assert.True(Loger.SendLog());
                Assert.Contains("T14 online line", web.Reports);
                Assert.Contains("reportType: 2", web.Reports);
            }
        }

        [Fact]
        public void L2_TheLauncherDownloadsChecksAndSwapsTheNewVersion()
        {
            // The launcher's Program type is looked up by name in the launcher's assembly, and its
            // private Main is then called through reflection.
            Type launcher = typeof(Touch_Themes_Launcher.UpdateForm).Assembly.GetType("Touch_Themes_Launcher.Program");
            // The exe that the launcher swaps lies beside the launcher's own assembly.
            string exe = Path.Combine(Path.GetDirectoryName(launcher.Assembly.Location), "Touch Themes.exe");
            FreshCatalogues();
            try
            {
                using (WebServices web = new WebServices())
                {
                    web.Offer("Catalog", "1.1.4.0", Path.Combine(ProgramFolder, "Touch Themes.exe"));
                    // The app is only opened and closed, so that its start stores the offered
                    // version and its MD5.
                    using (PhoneApp app = new PhoneApp()) { }
                    Assert.Equal("1.1.4.0", SettingManager.VersionOnSite);
                    string md5 = SettingManager.VersionOnSiteMD5;

                    // With a recorded hash that the download does not match, the launcher must
                    // leave the exe's write time unchanged. DateOfUpdate is cleared before each
                    // run.
                    SettingManager.VersionOnSiteMD5 = "00000000000000000000000000000000";
                    SettingManager.DateOfUpdate = 0;
                    DateTime old = File.GetLastWriteTimeUtc(exe);
                    RunLauncher(launcher);
                    Assert.Equal(old, File.GetLastWriteTimeUtc(exe));

                    SettingManager.VersionOnSiteMD5 = md5;
                    SettingManager.DateOfUpdate = 0;
                    // With the right hash, the exe is replaced by the download, and DateOfUpdate
                    // is set to today's day of the month.
                    RunLauncher(launcher);
                    Assert.NotEqual(old, File.GetLastWriteTimeUtc(exe));
                    Assert.Equal(md5, SystemManager.CalculateHash(exe));
                    Assert.Equal(DateTime.Now.Day, SettingManager.DateOfUpdate);
                    // The file was fetched from the offered version's folder.
                    Assert.Contains(web.Requests, r => r.StartsWith("GET http://themes.example/modules/Catalog/1.1.4.0/"));
                }
            }
            finally { FreshCatalogues(); }
        }

        /// <summary>The launcher's Main, answering Yes to its question; the Touch Themes it starts is ended.</summary>
        static void RunLauncher(Type launcher)
        {
            // Main runs on its own thread because it blocks on a question box, which this thread
            // answers.
            Thread main = new Thread(() => launcher.GetMethod("Main", BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, null));
            main.Start();
            Answer(QuestionBox(), "Yes");
            // Allows up to 60 s for Main to return.
            Assert.True(main.Join(60000));
            // On the phone the launcher runs alone; here it shares Mono's registry handles with
            // SettingManager, and closing its key closes SettingManager's: open it again.
            typeof(SettingManager).GetField("_rKey", BindingFlags.NonPublic | BindingFlags.Static)
                .SetValue(null, Microsoft.Win32.Registry.CurrentUser.CreateSubKey(@"Software\JalnoVex\Catalog"));
            // Ends the Touch Themes that the launcher started, found among this test run's
            // processes.
            Kill("Touch Themes.exe");
        }
    }
}
