using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Microsoft.Win32;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace TouchThemes.Tests
{
    /// <summary>
    /// Touch Themes as the program starts it (WMForm under Application.Run), on a UI thread of the
    /// test process, with the helpers the tests use to tap its controls and read its state.
    /// </summary>
    public sealed class PhoneApp : IDisposable
    {
        readonly Thread ui;
        Form form;

        public PhoneApp()
        {
            ManualResetEvent shown = new ManualResetEvent(false);
            ui = new Thread(() =>
            {
                form = new Catalog.WMForm();
                form.Shown += delegate { shown.Set(); };
                Application.Run(form);
            });
            ui.SetApartmentState(ApartmentState.STA);
            ui.IsBackground = true;
            ui.Start();
            Assert.True(shown.WaitOne(30000), "Touch Themes did not open its window");
        }

        public bool Running { get { return ui.IsAlive; } }

        public T Ui<T>(Func<T> f) { return (T)form.Invoke(f); }
        public void Ui(Action a) { form.Invoke(a); }

        /// <summary>The screen shown now (SlideController's current canvas).</summary>
        public object Screen
        {
            get { return Ui(() => Static(typeof(Controls.SlideController), "currentCanvas")); }
        }

        public object Control(string field) { return Get(Screen, field); }

        /// <summary>A finger's tap on a list entry or a skinned button of the shown screen.</summary>
        public void Tap(object control)
        {
            Ui(() => TapNow(control));
        }

        /// <summary>A tap whose handler waits for an answer (a question box): it does not wait.</summary>
        public void TapLater(object control)
        {
            form.BeginInvoke(new Action(() => TapNow(control)));
        }

        static void TapNow(object control)
        {
            MethodInfo down = control.GetType().GetMethod("MouseDown", BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance);
            if (down.GetParameters().Length == 3)
            {
                System.Drawing.Rectangle r = (System.Drawing.Rectangle)Prop(control, "location");
                Call(control, "MouseDown", r.X + 1, r.Y + 1, 0);
                Call(control, "MouseUp", r.X + 1, r.Y + 1, 0);
            }
            else
            {
                MouseEventArgs e = new MouseEventArgs(MouseButtons.Left, 1, 1, 1, 0);
                Call(control, "MouseDown", null, e);
                Call(control, "MouseUp", null, e);
            }
        }

        public static bool WaitFor(Func<bool> condition, int ms = 20000)
        {
            Stopwatch sw = Stopwatch.StartNew();
            while (sw.ElapsedMilliseconds < ms)
            {
                try { if (condition()) return true; } catch (Exception) { }
                Thread.Sleep(100);
            }
            return condition();
        }

        /// <summary>Waits for a question box of this process and returns it.</summary>
        public static Form QuestionBox()
        {
            Form box = null;
            Assert.True(WaitFor(() => (box = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.GetType().Name.Contains("MessageBox"))) != null));
            return box;
        }

        /// <summary>Presses the button of a question box that bears the answer.</summary>
        public static void Answer(Form box, string answer)
        {
            box.Invoke(new Action(() => box.Controls.OfType<System.Windows.Forms.Button>().First(b => b.Text.Replace("&", "") == answer).PerformClick()));
        }

        public static object Get(object o, string field)
        {
            return o.GetType().GetField(field, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance).GetValue(o);
        }

        public static object Prop(object o, string property)
        {
            return o.GetType().GetProperty(property, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance).GetValue(o, null);
        }

        public static object Static(Type t, string field)
        {
            return t.GetField(field, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
        }

        public static object Call(object o, string method, params object[] args)
        {
            return o.GetType().GetMethod(method, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance).Invoke(o, args);
        }

        public void Dispose()
        {
            if (ui.IsAlive)
            {
                try { form.BeginInvoke(new Action(Application.Exit)); } catch (Exception) { }
                ui.Join(10000);
            }
        }

        /// <summary>The phone's file system lies at this host's root (shared/HOST.md).</summary>
        public static string Theme(string folder, string name)
        {
            Directory.CreateDirectory(folder);
            string path = Path.Combine(folder, name + ".tsk");
            File.WriteAllText(path, "theme " + name);
            return path;
        }

        public const string MyDocuments = "/My Documents";

        public static string[] Lines(string path)
        {
            return File.Exists(path) ? File.ReadAllLines(path) : new string[0];
        }

        /// <summary>The program folder as the installed programs see it.</summary>
        public static string ProgramFolder
        {
            get { return Environment.GetEnvironmentVariable("MONO_PATH").Split(':')[0]; }
        }

        /// <summary>Runs one of the installed programs with the phone's environment and waits.</summary>
        public static Process Start(string program, string args)
        {
            ProcessStartInfo psi = new ProcessStartInfo("mono", "\"" + Path.Combine(ProgramFolder, program) + "\" " + args);
            psi.UseShellExecute = false;
            return Process.Start(psi);
        }

        /// <summary>
        /// Marks the processes of this test run: each program a test starts, and each that one
        /// starts in turn, inherits this variable from the test process.
        /// </summary>
        static readonly string RunId = Guid.NewGuid().ToString("N");

        static PhoneApp() { Environment.SetEnvironmentVariable("TOUCHTHEMES_TEST_RUN", RunId); }

        /// <summary>The command lines of this test run's processes that hold the text, by process id.</summary>
        public static System.Collections.Generic.Dictionary<int, string> Processes(string text)
        {
            System.Collections.Generic.Dictionary<int, string> found = new System.Collections.Generic.Dictionary<int, string>();
            foreach (string proc in Directory.GetDirectories("/proc"))
            {
                int pid;
                string cmd = "", environment = "";
                try { cmd = File.ReadAllText(proc + "/cmdline").Replace('\0', ' '); environment = File.ReadAllText(proc + "/environ"); } catch (Exception) { }
                if (cmd.Contains(text) && environment.Split('\0').Contains("TOUCHTHEMES_TEST_RUN=" + RunId) && int.TryParse(Path.GetFileName(proc), out pid)) found[pid] = cmd;
            }
            return found;
        }

        public static void Kill(string text)
        {
            foreach (int pid in Processes(text).Keys)
                try { Process.GetProcessById(pid).Kill(); } catch (Exception) { }
        }

        public static object TodaySkin
        {
            get { return Registry.CurrentUser.OpenSubKey(@"Software\Microsoft\Today").GetValue("Skin"); }
        }
    }
}
