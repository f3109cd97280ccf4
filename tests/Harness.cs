using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using CDPM_CFG;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace CDPM_CFG.Tests
{
    /// <summary>
    /// The meter stand-in's settings, through the files that stubs/run names.
    /// </summary>
    static class Meter
    {
        public static Dictionary<string, string> State()
        {
            return File.ReadAllLines(Environment.GetEnvironmentVariable("CDPM_METER_STATE"))
                .Where(l => l.Contains("=")).ToDictionary(l => l.Split('=')[0], l => l.Substring(l.IndexOf('=') + 1));
        }

        public static string Get(string key)
        {
            return State()[key];
        }

        /// <summary>
        /// Settings as key=value over the stand-in's defaults; taken before its next frame.
        /// </summary>
        public static void Reset(params string[] settings)
        {
            string path = Environment.GetEnvironmentVariable("CDPM_METER_RESET");
            File.WriteAllLines(path + ".tmp", settings);
            File.Copy(path + ".tmp", path, true);
            File.Delete(path + ".tmp");
        }
    }

    /// <summary>
    /// One Form1, shown on the one UI thread that every test uses. Modal boxes that come up
    /// (MessageBox, the save dialog) are closed by a watchdog and their text kept in Dialogs.
    /// </summary>
    sealed class App
    {
        static readonly BlockingCollection<Action> queue = new BlockingCollection<Action>();
        static App()
        {
            Thread ui = new Thread(() => { foreach (Action a in queue.GetConsumingEnumerable()) a(); });
            ui.IsBackground = true;
            ui.SetApartmentState(ApartmentState.STA);
            ui.Start();
        }

        public const int TEXT = 1, RTU = 2, ASCII = 3;
        public Form1 Form;
        public List<string> Dialogs = new List<string>();
        /// <summary>
        /// While set, the watchdog presses a modal form's accept button (Save) instead of closing it.
        /// </summary>
        public bool Accept;
        System.Windows.Forms.Timer watchdog;

        /// <summary>
        /// Runs body on the UI thread with a new form; the meter stand-in starts from its defaults
        /// plus meter settings, and the settings and log files next to the exe are removed.
        /// </summary>
        public static void Run(Action<App> body, params string[] meter)
        {
            Exception failure = null;
            ManualResetEvent done = new ManualResetEvent(false);
            queue.Add(() =>
            {
                App app = null;
                try
                {
                    Meter.Reset(meter);
                    Install();
                    app = new App();
                    body(app);
                }
                catch (Exception ex)
                {
                    failure = ex;
                }
                finally
                {
                    if (app != null) app.Close();
                    Uninstall();
                    done.Set();
                }
            });
            Assert.True(done.WaitOne(TimeSpan.FromMinutes(3)), "the test did not finish");
            if (failure != null)
                throw new Exception(failure.Message, failure);
        }

        /// <summary>
        /// The program's folder, where its pages and images are shipped.
        /// </summary>
        public static readonly string ProgramDir = Path.GetDirectoryName(new Uri(typeof(Form1).Assembly.CodeBase).LocalPath);
        static readonly string[] shipped = { "checkmark.gif", "redx.gif", "CDPMHardware.htm", "ConfigOverview.htm", "CDPMScaling.htm", "CDPMStarted.htm", "CDPMMultiple.htm" };

        /// <summary>
        /// Under the test host Application.StartupPath is the host's folder: the program's files
        /// are put there for the test and taken away after it, with its settings and log.
        /// </summary>
        static void Install()
        {
            if (Application.StartupPath == ProgramDir)
                return;
            Uninstall();
            foreach (string f in shipped)
                File.Copy(Path.Combine(ProgramDir, f), Path.Combine(Application.StartupPath, f), true);
        }

        static void Uninstall()
        {
            if (Application.StartupPath == ProgramDir)
                return;
            foreach (string f in shipped.Concat(new[] { "CDPM_CFG.cfg", "CDPM_CFG.log" }))
                File.Delete(Path.Combine(Application.StartupPath, f));
        }

        public App()
        {
            watchdog = new System.Windows.Forms.Timer();
            watchdog.Interval = 200;
            watchdog.Tick += (s, e) =>
            {
                foreach (Form f in Application.OpenForms.Cast<Form>().Where(f => f.Modal).ToList())
                {
                    // Mono's message box draws its text itself: it is read from the form's fields
                    Dialogs.Add(f.Text + ": " + string.Join(" ", f.GetType().GetFields(BindingFlags.Instance | BindingFlags.NonPublic)
                        .Where(x => x.FieldType == typeof(string)).Select(x => x.GetValue(f))));
                    if (Accept && f.AcceptButton != null)
                        f.AcceptButton.PerformClick();
                    else
                        f.Close();
                }
            };
            watchdog.Start();
            Form = new Form1();
            Form.Show();
            Pump(300);
        }

        /// <summary>
        /// Closes the program, as a user would, and starts it again.
        /// </summary>
        public void Restart()
        {
            Form.Close();
            Form.Dispose();
            Form = new Form1();
            Form.Show();
            Pump(300);
        }

        public void Close()
        {
            Form.Close();
            Form.Dispose();
            watchdog.Dispose();
            Pump(50);
        }

        public static void Pump(int ms)
        {
            System.Diagnostics.Stopwatch sw = System.Diagnostics.Stopwatch.StartNew();
            while (sw.ElapsedMilliseconds < ms)
            {
                Application.DoEvents();
                Thread.Sleep(5);
            }
        }

        public T Get<T>(string name)
        {
            return (T)typeof(Form1).GetField(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).GetValue(Form);
        }

        public object Call(string method, params object[] args)
        {
            return typeof(Form1).GetMethods(BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public)
                .First(m => m.Name == method && m.GetParameters().Length == args.Length).Invoke(Form, args);
        }

        public string Text(string control) { return Get<Control>(control).Text; }
        public void SetText(string control, string text) { Get<Control>(control).Text = text; }
        public void Click(string button) { Get<Button>(button).PerformClick(); }
        public void Menu(string item) { Get<ToolStripMenuItem>(item).PerformClick(); }
        public void Select(string combo, int index) { Get<ComboBox>(combo).SelectedIndex = index; }
        public string Label { get { return Text("labelsuccess"); } }
        public string Status { get { return string.Join("\n", Get<ListBox>("listStatus").Items.Cast<object>()); } }
        public bool Connected { get { return Get<bool>("CDPM_connected"); } }

        /// <summary>
        /// Chooses the protocol and the hex address, then presses Connect.
        /// </summary>
        public void Connect(int protocol, string address = "01")
        {
            Select("cboProtocol", protocol);
            SetText("tbAddress", address);
            Click("button1");
        }

        public void Login(string passcode = "6475")
        {
            Menu("administratorToolStripMenuItem");
            SetText("textBoxAccessPassword", passcode);
            Click("buttonAccessSubmit");
        }

        /// <summary>
        /// Selects a command, as a user picks it from the command list, and returns the panel's
        /// first parameter box.
        /// </summary>
        public string Command(int index)
        {
            Select("comboCommand", index);
            return Text("textBoxParam1");
        }

        /// <summary>
        /// Selects a command, fills its first box or first list, and presses Send.
        /// </summary>
        public void Send(int index, string param1 = null, int choice = -1)
        {
            Select("comboCommand", index);
            if (param1 != null) SetText("textBoxParam1", param1);
            if (choice >= 0) Select("comboParam", choice);
            Click("buttonSendCmd");
        }
    }
}
