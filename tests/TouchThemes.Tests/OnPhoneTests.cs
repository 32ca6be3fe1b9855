using System;
using System.Collections;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Catalog.Model;
using Controls;
using Helpers;
using Microsoft.Win32;
using Xunit;
using static TouchThemes.Tests.PhoneApp;

namespace TouchThemes.Tests
{
    // The jobs of Touch Themes that need no web service (shared/HOST.md T1, T3/T4, T7, T9, T10, T12,
    // T14) and the launcher's start (L1). No http_proxy is set: every web call fails.
    public class OnPhoneTests
    {
        static string[] Names(object listPreview)
        {
            return ((IEnumerable)Prop(listPreview, "Items")).Cast<object>().Select(i => (string)Prop(i, "Name")).ToArray();
        }

        static void Open(PhoneApp app, Theme theme, FormType screen)
        {
            app.Ui(() =>
            {
                SettingManager.SelectedContent = theme;
                SlideController.SlideTo(screen, Direction.Right);
            });
        }

        static Theme PhoneTheme(string path)
        {
            return new Theme { isSystem = true, Name = Path.GetFileNameWithoutExtension(path), Path = path };
        }

        [Fact]
        public void T1_StartsOnTheThemesScreenWithThePhonesThemes()
        {
            string[] paths = { Theme(MyDocuments, "T1Personal"), Theme(MyDocuments + "/Themes", "T1Themes"), Theme("/Windows", "T1Windows") };
            try
            {
                using (PhoneApp app = new PhoneApp())
                {
                    Assert.IsType<Catalog.View.ThemesForm>(app.Screen);
                    object list = app.Control("systemThemes");
                    Assert.True(WaitFor(() => new[] { "T1Personal", "T1Themes", "T1Windows" }.All(Names(list).Contains)));
                    Assert.Equal("loadWeb", Prop(app.Control("searchBtn"), "Name"));
                }
            }
            finally { foreach (string p in paths) File.Delete(p); }
        }

        [Fact]
        public void T4_ApplyingAPhoneThemeInstallsItAndShowsTheDoneMessage()
        {
            string path = Theme(MyDocuments, "T4Apply");
            SettingManager.ThemsStartPage = false; // left by a Programs visit before this start
            using (RegistryKey color = Registry.LocalMachine.CreateSubKey(@"Software\Microsoft\Color"))
                color.SetValue("old", 1);
            // A theme's own set-up program, which the phone runs with the theme before installing it.
            string cusTSK = Path.Combine(SystemManager.GetProgrammPath(), "cusTSK.exe");
            File.WriteAllText(cusTSK, "#!/bin/sh\necho \"$1\" > \"$0.log\"\n");
            System.Diagnostics.Process.Start("chmod", "+x \"" + cusTSK + "\"").WaitForExit();
            try
            {
                using (PhoneApp app = new PhoneApp())
                {
                    Open(app, PhoneTheme(path), FormType.ContentPreviewForm);
                    Assert.Contains("T4Apply", (string)Prop(app.Control("info"), "Text"));
                    app.Tap(app.Control("btnAplay"));

                    Assert.Equal(path, File.ReadAllText(cusTSK + ".log").Trim());
                    Assert.EndsWith(path, Lines("/Windows/wceload.log").Last());
                    Assert.Equal(path, TodaySkin);
                    Assert.Empty(Registry.LocalMachine.OpenSubKey(@"Software\Microsoft\Color").GetValueNames());
                    Assert.Equal("aplayThemeDone", Prop(Get(PublicControls.WaitForm, "head"), "Name"));
                    Assert.IsType<Catalog.View.ThemesForm>(app.Screen);
                }
            }
            finally { File.Delete(path); File.Delete(cusTSK); File.Delete(cusTSK + ".log"); }
        }

        [Fact]
        public void T7_DeletingAPhoneThemeAsksFirst()
        {
            string path = Theme(MyDocuments + "/Themes", "T7Delete");
            string kept = Theme(MyDocuments, "T7Kept");
            try
            {
                using (PhoneApp app = new PhoneApp())
                {
                    Open(app, PhoneTheme(path), FormType.ContentPreviewForm);
                    app.TapLater(app.Control("btnDel"));
                    Form question = QuestionBox();
                    Assert.True(File.Exists(path));
                    Answer(question, "Yes");

                    Assert.True(WaitFor(() => app.Screen is Catalog.View.ThemesForm && !File.Exists(path)));
                    object list = app.Control("systemThemes");
                    Assert.True(WaitFor(() => Names(list).Contains("T7Kept") && !(bool)Prop(list, "IsWait")));
                    Assert.DoesNotContain("T7Delete", Names(list));
                }
            }
            finally { File.Delete(path); File.Delete(kept); }
        }

        [Fact]
        public void T9_ScheduledRunAppliesAnotherThemeAndRearms()
        {
            string current = Theme(MyDocuments, "T9Current");
            string[] others = { Theme(MyDocuments + "/Themes", "T9Other"), Theme("/Windows", "T9Third") };
            using (RegistryKey today = Registry.CurrentUser.OpenSubKey(@"Software\Microsoft\Today", true))
                today.SetValue("Skin", current);
            int armed = Lines("/Windows/CeRunAppAtTime.log").Length;
            try
            {
                using (var run = Start("Touch Themes.exe", "AppRunAtTime"))
                    Assert.True(run.WaitForExit(60000));

                string applied = Lines("/Windows/wceload.log").Last();
                Assert.DoesNotContain("T9Current", applied);
                Assert.Contains(".tsk", applied);
                Assert.True(Lines("/Windows/CeRunAppAtTime.log").Length > armed);
                // The run reads back the theme it applied (its log waits in data.log).
                string finish = Lines(Path.Combine(ProgramFolder, "data.log")).Last(l => l.Contains("FinishTheme = "));
                Assert.EndsWith(finish.Substring(finish.IndexOf("FinishTheme = ") + "FinishTheme = ".Length), applied);
            }
            finally { File.Delete(current); foreach (string p in others) File.Delete(p); }
        }

        [Fact]
        public void T10_MainMenuSavesVibroAndTheCloseButtonExits()
        {
            SettingManager.ViboEffect = true;
            using (PhoneApp app = new PhoneApp())
            {
                app.Tap(PublicControls.BtnBack);
                Assert.IsType<Catalog.View.MainForm>(app.Screen);
                app.Tap(app.Control("chVibro"));
                Assert.False(SettingManager.ViboEffect);

                app.Tap(PublicControls.BtnClose);
                Assert.True(WaitFor(() => !app.Running));
            }
            SettingManager.ViboEffect = true;
        }

        [Fact]
        public void T12_ChoosingALanguageSavesItAndRedraws()
        {
            try
            {
                using (PhoneApp app = new PhoneApp())
                {
                    app.Ui(() => SlideController.SlideTo(FormType.LanguageForm, Direction.Right));
                    object select = app.Control("selLanguageList");
                    var languages = (System.Collections.Generic.List<string>)Prop(select, "List");
                    Assert.Contains("English", languages);
                    app.Ui(() =>
                    {
                        // A tap on the row of Russian.
                        var r = (System.Drawing.Rectangle)Prop(select, "location");
                        int y = r.Y + languages.IndexOf("Russian") * ((int)Get(select, "_heigh") + (int)Get(select, "_spaces")) + 1;
                        PhoneApp.Call(select, "MouseDown", r.X + 1, y, 0);
                        PhoneApp.Call(select, "MouseUp", r.X + 1, y, 0);
                    });

                    Assert.Equal("Russian", SettingManager.Language);
                    Assert.Equal("Темы", l10n.GetString("Themes"));
                    Assert.IsType<Catalog.View.LanguageForm>(app.Screen);
                }
            }
            finally { SettingManager.Language = "English"; l10n.Init(); }
        }

        [Fact]
        public void T14_WithoutTheServerTheLogWaitsInDataLog()
        {
            string dataLog = Path.Combine(SystemManager.GetProgrammPath(), "data.log");
            File.Delete(dataLog);
            Loger.WriteToLog("T14 session line");

            Assert.False(Loger.SendLog());
            string saved = File.ReadAllText(dataLog);
            Assert.Contains("T14 session line", saved);
            Assert.EndsWith("<SESSION>", saved);
        }

        [Fact]
        public void L1_TheLauncherSetsTheResellerAndStartsTouchThemes()
        {
            SettingManager.DateOfUpdate = DateTime.Now.Day;
            using (var run = Start("Touch Themes Launcher.exe", ""))
                Assert.True(run.WaitForExit(60000));

            Assert.Contains("<value name=\"ReselerID\"\ntype=\"int\">10</value>", File.ReadAllText(MyDocuments + "/.mono/registry/CurrentUser/software/mactivor/values.xml"));
            Assert.True(WaitFor(() => Processes("Touch Themes.exe").Count > 0));
            Kill("Touch Themes.exe");
        }
    }
}
