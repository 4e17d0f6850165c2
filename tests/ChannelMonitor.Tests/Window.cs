/*
 * Runs the program's main window for tests on one shared UI thread, with all control access
 * marshalled to it. A static constructor starts an STA thread with a message loop and a hidden
 * control, then starts serial event polling once for every test. Each Window writes settings
 * through the program's writer, opens Form1 and waits, by repeated polling, for the window to
 * settle. Device runs a Python script on a fixed pty path, and Silence suspends it while its port
 * stays open.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using GALVONEX;
using SerialDriverStandIn;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace ChannelMonitor.Tests
{
    // The main window as the program runs it, on one UI thread shared by all tests.
    public sealed class Window : IDisposable
    {
        /// <summary>
        /// Computed through TestBaseDirectory, so it ends with "/"; SettingsFile, initialized next,
        /// relies on that.
        /// </summary>
        public static readonly string BaseDirectory = TestBaseDirectory();
        public static readonly string SettingsFile = Path.Combine(BaseDirectory, "Data", "settings.dat");
        /// <summary>
        /// Every Invoke in UI runs on the thread that created this control.
        /// </summary>
        private static Control ui;

        public Form1 Form;
        /// <summary>
        /// Unique per Window, and deleted with its contents in Dispose.
        /// </summary>
        public readonly string Folder = Path.Combine(Path.GetTempPath(), "ChannelMonitorTest" + Guid.NewGuid().ToString("N")) + "/";

        static Window()
        {
            // Until ready is set, ui would still be null and Invoke could not be used.
            ManualResetEvent ready = new ManualResetEvent(false);
            Control control = null;
            Thread thread = new Thread(() =>
            {
                control = new Control();
                // Forces the handle to be created, since Invoke needs one.
                control.CreateControl();
                ready.Set();
                // With no form passed, the loop keeps running, and IsBackground lets the process
                // exit anyway.
                Application.Run();
            }) { IsBackground = true };
            // WinForms controls need a single-threaded apartment.
            thread.SetApartmentState(ApartmentState.STA);
            thread.Start();
            ready.WaitOne();
            ui = control;
            SerialDriverEvents.Start();
        }

        // xunit's domain has its base folder without the trailing separator that the program's
        // own has and appends file names to: give it one.
        private static string TestBaseDirectory()
        {
            // Edits the domain's own setup, so the BaseDirectory read afterwards carries the
            // separator.
            AppDomainSetup setup = (AppDomainSetup)typeof(AppDomain).GetProperty("SetupInformationNoCopy", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(AppDomain.CurrentDomain);
            if (!setup.ApplicationBase.EndsWith("/"))
                setup.ApplicationBase += "/";
            return AppDomain.CurrentDomain.BaseDirectory;
        }

        // Opens the window over settings written by the program (Folder for protocols and logs),
        // or, with writeSettings false, over the settings file as the test left it.
        public Window(bool writeSettings = true, Func<Main.ApplicationSettingStruct, Main.ApplicationSettingStruct> change = null)
        {
            // Created before the settings that point at it are written.
            Directory.CreateDirectory(Folder);
            if (writeSettings)
                FileIO.WriteSettingFileThread(change == null ? Settings(Folder) : change(Settings(Folder)));
            UI(() => { Form = new Form1(); Form.Show(); });
            if (writeSettings)
                Until(() => Form.label3.Text.Length > 0 && MessageBoxes().Length == 0);
        }

        // Settings written through the program's own writer, with this test's folder.
        public static Main.ApplicationSettingStruct Settings(string folder)
        {
            return new Main.ApplicationSettingStruct
            {
                PortName = "COM7",
                BaudRate = 3,
                AddressSL = 1,
                DirectoryLogPath = folder,
                DirectoryProtocolPath = folder,
                SaveModeFlag = true,
                FileFormatCode = 0,
                NameChannel = new[] { "Ch1", "Ch2", "Ch3" },
                LineVerticalChannel = new[] { 10, 10, 10 },
                NameValueChannel = new[] { "mA", "mA", "mA" },
                MaxValueChannel = new double[] { 25, 25, 25 },
                MinValueChannel = new double[] { 0, 0, 0 }
            };
        }

        public static void UI(Action action)
        {
            ui.Invoke(action);
        }

        public static T UI<T>(Func<T> func)
        {
            return (T)ui.Invoke(func);
        }

        // Waits until the condition, read on the UI thread, holds.
        public static void Until(Func<bool> condition, int seconds = 15)
        {
            DateTime end = DateTime.Now.AddSeconds(seconds);
            // The condition runs on the UI thread; with 15 seconds it is retried about 300 times,
            // 50 ms apart, before the TimeoutException.
            while (!UI(condition))
            {
                if (DateTime.Now > end)
                    throw new TimeoutException("condition not met in " + seconds + " s");
                Thread.Sleep(50);
            }
        }

        public string Log()
        {
            // Cast<string> throws if any list item is not a string.
            return UI(() => string.Join("\n", Form.listBox1.Items.Cast<string>()));
        }

        // How many times the text stands in the log.
        public int LogCount(string text)
        {
            // Escape makes the text match literally, so "a.b" doesn't count "axb"; matches don't
            // overlap, so "aa" in "aaa" counts once.
            return System.Text.RegularExpressions.Regex.Matches(Log(), System.Text.RegularExpressions.Regex.Escape(text)).Count;
        }

        public static Form[] MessageBoxes()
        {
            // Any open form other than Form1 and Form2 counts, and ToArray gives a snapshot that
            // can be closed while iterating.
            return UI(() => Application.OpenForms.Cast<Form>().Where(f => !(f is Form1) && !(f is Form2)).ToArray());
        }

        public static void CloseMessageBoxes()
        {
            UI(() => { foreach (Form form in MessageBoxes()) form.Close(); });
        }

        // Raises a control's own event handler, as a key press or a choice would.
        public static void Raise(Control control, string method, EventArgs eventArgs)
        {
            // The method is looked up by the runtime type of eventArgs, for example
            // OnKeyDown(KeyEventArgs).
            UI(() => control.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.NonPublic, null, new[] { eventArgs.GetType() }, null).Invoke(control, new object[] { eventArgs }));
        }

        public void Enter(TextBox textBox, string text)
        {
            UI(() => textBox.Text = text);
            // Raised after the text is set, so the handler reads the new text.
            Raise(textBox, "OnKeyDown", new KeyEventArgs(Keys.Enter));
        }

        public void Connect(int address = 1, int baudCode = 3)
        {
            UI(() => { Form.comboBox1.Text = Device.Port; Form.comboBox2.SelectedIndex = baudCode; Form.textBox1.Text = address.ToString(); Form.button4.PerformClick(); });
            // Waiting first for button4 to turn disabled keeps the next wait from passing at once,
            // while button4 is still enabled from before the click.
            Until(() => !Form.button4.Enabled);
            Until(() => Form.button1.Enabled || Form.button4.Enabled);
        }

        public void StartPolling()
        {
            Connect();
            UI(() => Form.button5.PerformClick());
            // Returns only once each channel's index has passed 2.
            Until(() => Main.indexCh1 > 2 && Main.indexCh2 > 2 && Main.indexCh3 > 2);
        }

        public void Dispose()
        {
            CloseMessageBoxes();
            UI(() => { if (!Form.IsDisposed) Form.Close(); });
            // The port is closed after the window, before the folder is deleted.
            Modbus.ClosePort();
            Directory.Delete(Folder, true);
        }
    }

    // The stand-in device (stubs/eni751_device.py) on its own pty.
    public sealed class Device : IDisposable
    {
        public const string Port = "/dev/ttyUSB7";
        private readonly Process process;

        public Device(int address = 1)
        {
            process = Process.Start(new ProcessStartInfo("python3", "\"" + Path.Combine(Window.BaseDirectory, "eni751_device.py") + "\" " + Port + " " + address) { UseShellExecute = false });
            // Waits at most 100 × 50 ms = 5 s for the pty to appear, and carries on without error
            // if it doesn't.
            for (int i = 0; i < 100 && !File.Exists(Port); i++)
                Thread.Sleep(50);
        }

        // The device stops answering; the line stays as it was.
        public void Silence()
        {
            // SIGSTOP suspends the process without closing its pty, so the port stays open but
            // nothing answers.
            Process.Start("kill", "-STOP " + process.Id).WaitForExit();
        }

        public void Dispose()
        {
            if (!process.HasExited)
                process.Kill();
            process.WaitForExit();
            // Removes the port path so the next Device waits for a fresh one.
            File.Delete(Port);
        }
    }
}
