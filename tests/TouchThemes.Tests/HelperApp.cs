using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Xunit;

namespace TouchThemes.Tests
{
    /// <summary>
    /// The activation helper as it runs after its relocation: galreLin.exe loaded from
    /// \Program Files\galreLin, its Program.Main on a UI thread of the test process, with each run
    /// starting from the helper's defaults as a new process would.
    /// </summary>
    public sealed class HelperApp : IDisposable
    {
        public const string MainFolder = "/Program Files/galreLin";
        static Assembly assembly;
        readonly Thread main;
        public int? Result;

        public static Assembly Assembly
        {
            get
            {
                if (assembly == null)
                {
                    Directory.CreateDirectory(MainFolder);
                    foreach (string f in new[] { "galreLin.exe", "MAPI.dll" })
                        File.Copy(Path.Combine(PhoneApp.ProgramFolder, f), Path.Combine(MainFolder, f), true);
                    assembly = Assembly.LoadFrom(Path.Combine(MainFolder, "galreLin.exe"));
                }
                return assembly;
            }
        }

        public static Type Type(string name) { return Assembly.GetType(name); }

        public static void SetStatic(string type, string field, object value)
        {
            Type(type).GetField(field, BindingFlags.NonPublic | BindingFlags.Static | BindingFlags.Public).SetValue(null, value);
        }

        public HelperApp(params string[] args)
        {
            // A new process: files the last run left open are closed (Configuration.Load leaves
            // its reader to the process's end), and the arguments are parsed afresh over the
            // defaults.
            GC.Collect();
            GC.WaitForPendingFinalizers();
            SetStatic("Registration.Parametrs", "_action", Enum.Parse(Type("Registration.ActionType"), "activation"));
            SetStatic("Registration.Parametrs", "_update", true);
            SetStatic("Registration.Parametrs", "_ProductID", -1);
            SetStatic("Registration.Parametrs", "_RegistrationParam", "");
            SetStatic("Registration.Parametrs", "_errorBody", "");
            SetStatic("Registration.Parametrs", "_pathToProgram", PhoneApp.ProgramFolder);
            SetStatic("Registration.Parametrs", "_Autorestore", true);
            SetStatic("Registration.Parametrs", "_DefaultParam", "");
            SetStatic("Registration.Presenter.SmsProvider", "DoneProcess", null);
            SetStatic("Registration.Presenter.SmsProvider", "ChangeState", null);
            MethodInfo entry = Type("Registration.Program").GetMethod("Main", BindingFlags.NonPublic | BindingFlags.Static);
            main = new Thread(() => Result = (int)entry.Invoke(null, new object[] { args }));
            main.SetApartmentState(ApartmentState.STA);
            main.IsBackground = true;
            main.Start();
        }

        public bool Ended(int ms = 30000) { return main.Join(ms); }

        /// <summary>The helper's window now in front: MainForm shows one of its screens at a time.</summary>
        public Form Screen
        {
            get
            {
                // The first screen is always the notice, whose DoneProcess handler is MainForm's.
                Form notice = Application.OpenForms.Cast<Form>().LastOrDefault(f => f.GetType().Name == "NotifyForm" && !f.IsDisposed);
                Delegate done = notice == null ? null : (Delegate)PhoneApp.Get(notice, "DoneProcess");
                if (done == null) return null;
                Form main = (Form)done.Target;
                return (Form)main.Invoke(new Func<object>(() => PhoneApp.Get(main, "currentForm")));
            }
        }

        /// <summary>Waits for a screen of the given type and returns it.</summary>
        public Form WaitScreen(string type, int ms = 30000)
        {
            Form screen = null;
            Assert.True(PhoneApp.WaitFor(() => (screen = Screen) != null && screen.GetType().Name == type && screen.Visible, ms),
                "expected " + type + ", shown: " + (Screen == null ? "none" : Screen.GetType().Name
                + (Screen is Form && Screen.GetType().Name == "NotifyForm" ? " " + Text(Screen, "labelHead") + " / " + Text(Screen, "labelShortName") + " / " + Text(Screen, "labelDescription") : "")));
            return screen;
        }

        public static string Text(Form form, string control)
        {
            return (string)form.Invoke(new Func<object>(() => ((Control)PhoneApp.Get(form, control)).Text));
        }

        public static void Click(Form form, string menuOrButton)
        {
            form.Invoke(new Action(() =>
            {
                object c = PhoneApp.Get(form, menuOrButton);
                if (c is MenuItem) ((MenuItem)c).PerformClick();
                else ((System.Windows.Forms.Button)c).PerformClick();
            }));
        }

        public static void Enter(Form form, string textBox, string text)
        {
            form.Invoke(new Action(() => ((Control)PhoneApp.Get(form, textBox)).Text = text));
        }

        /// <summary>Runs the helper from the program folder as a program, as Touch Themes starts it.</summary>
        public static Process Start(string args)
        {
            return PhoneApp.Start("galreLin.exe", args);
        }

        public void Dispose()
        {
            if (main.IsAlive)
            {
                Form f = Screen;
                try { if (f != null) f.BeginInvoke(new Action(Application.Exit)); } catch (Exception) { }
                main.Join(10000);
            }
        }
    }
}
