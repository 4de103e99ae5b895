using System;
using System.IO;
using System.Reflection;
using System.Threading;
using Shared;
using Tallarix;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tallarix.Tests
{
    /// <summary>
    /// The program as MainClass starts it (MainWindow and Controller with DesktopSpecific), in Local
    /// mode, on a GTK thread of its own, with the device stand-in's unit file in the temp folder.
    /// </summary>
    public sealed partial class App
    {
        private static readonly object s_Lock = new object();
        private static App s_Instance;

        /// <summary>Created on first use, not in a type initializer: the GTK thread must not wait for one.</summary>
        public static App Instance
        {
            get
            {
                lock (s_Lock)
                {
                    return s_Instance ?? (s_Instance = new App());
                }
            }
        }

#if ONLINE
        public readonly string UnitFile = Path.Combine(Path.GetTempPath(), "tallarix-tests-online-unit.txt");
#else
        public readonly string UnitFile = Path.Combine(Path.GetTempPath(), "tallarix-tests-unit.txt");
#endif
        public MainWindow Window;
        public Controller Controller;
        /// <summary>How often the program quit its GTK loop; the loop is entered again for the next test.</summary>
        public int Quits;

        private App()
        {
            // Without an AppDomain of its own (see xunit.runner.json) the base directory is the test
            // host's; the program looks for its mode files there, so it is pointed at this folder.
            var setup = (AppDomainSetup)typeof(AppDomain).GetProperty("SetupInformationNoCopy", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(AppDomain.CurrentDomain);
            setup.ApplicationBase = Path.GetDirectoryName(typeof(App).Assembly.Location) + Path.DirectorySeparatorChar;
            Environment.SetEnvironmentVariable("TALLARIX_UNIT", UnitFile);
            File.Delete(UnitFile);
#if ONLINE
            StartServer();
#else
            File.WriteAllText(AppDomain.CurrentDomain.BaseDirectory + "local.txt", "");
#endif
            var ready = new ManualResetEvent(false);
            Exception error = null;
            new Thread(() =>
            {
                try
                {
                    Gtk.Application.Init();
                    Window = new MainWindow();
                    Controller = new Controller(new DesktopSpecific(), Window);
                }
                catch (Exception e)
                {
                    error = e;
                }
                ready.Set();
                while (true)
                {
                    Gtk.Application.Run();
                    Quits++;
                }
            }) { IsBackground = true }.Start();
            ready.WaitOne();
            if (error != null) throw new Exception("the program did not start", error);
#if ONLINE
            // The unit with user statistics is read at start, before the first upload pass.
            var upgradePanel = Get<FWUpgradePanel>(Window, "FWUpgradePanel");
            WaitFor(() => !Shows("NoConnectionImage") && Get<Gtk.Label>(upgradePanel, "DeviceStatusLabel").Text != "Checking Device...", "the first unit to be read");
            WaitFor(() => Directory.GetFiles(Path.GetTempPath(), "tallarix_statistics_*").Length > 0, "the statistics file");
#endif
        }

        /// <summary>Runs f on the GTK thread and returns its result.</summary>
        public T Run<T>(Func<T> f)
        {
            T result = default(T);
            Exception error = null;
            var done = new ManualResetEvent(false);
            Gtk.Application.Invoke(delegate
            {
                try { result = f(); }
                catch (Exception e) { error = e; }
                done.Set();
            });
            Assert.True(done.WaitOne(30000), "GTK thread did not answer");
            if (error != null) throw new Exception("on the GTK thread", error);
            return result;
        }

        public void Run(Action a) => Run(() => { a(); return 0; });

        /// <summary>Waits until condition, checked on the GTK thread, holds.</summary>
        public void WaitFor(Func<bool> condition, string what, int seconds = 30)
        {
            var until = DateTime.Now.AddSeconds(seconds);
            while (!Run(condition))
            {
                if (postError != null) throw new Exception("a posted call failed", postError);
                Assert.True(DateTime.Now < until, "timed out waiting for " + what);
                Thread.Sleep(100);
            }
        }

        /// <summary>Queues a on the GTK thread without waiting, for calls that open a modal dialog.</summary>
        public void Post(Action a) => Gtk.Application.Invoke(delegate
        {
            try { a(); }
            catch (Exception e) { postError = e; }
        });

        private Exception postError;

        /// <summary>Waits for a shown top-level window of type T, such as a dialog in its own loop.</summary>
        public T WaitForWindow<T>(string what) where T : Gtk.Window
        {
            T found = null;
            WaitFor(() => (found = Array.Find(Gtk.Window.ListToplevels(), w => w is T && w.Visible) as T) != null, what);
            return found;
        }

        public bool Shows(string field) => Get<Gtk.Widget>(Window, field).Visible;

        public string PopupText => Get<Gtk.Label>(Get<Popup>(Window, "PopupNotification"), "PopupText").Text;

        /// <summary>Waits for the result popup, checks its text and closes it.</summary>
        public void ExpectPopup(string text, int seconds = 60)
        {
            WaitFor(() => Shows("PopupNotification"), "the popup \"" + text + "\"", seconds);
            Assert.Equal(text, Run(() => PopupText));
            Run(() => Get<Popup>(Window, "PopupNotification").Visible = false);
        }

        public void Unplug()
        {
            File.Delete(UnitFile);
            WaitFor(() => Shows("NoConnectionImage"), "the unit to be unplugged");
        }

        /// <summary>Unplugs any unit, then plugs in one with these state-file lines and waits until it is read.</summary>
        public void Plug(params string[] lines)
        {
            Unplug();
            File.WriteAllLines(UnitFile, lines);
            var upgradePanel = Get<FWUpgradePanel>(Window, "FWUpgradePanel");
            WaitFor(() => !Shows("NoConnectionImage") && Get<Gtk.Label>(upgradePanel, "DeviceStatusLabel").Text != "Checking Device...", "the unit to be read");
        }

        public static T Get<T>(object owner, string field) =>
            (T)owner.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).GetValue(owner);

        /// <summary>Calls the handler of that name that takes these arguments (GTK's own overloads take fewer).</summary>
        public static object Call(object owner, string method, params object[] args) =>
            Array.Find(owner.GetType().GetMethods(BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public),
                m => m.Name == method && m.GetParameters().Length == args.Length).Invoke(owner, args);

        public string Label(object owner, string field) => Run(() => Get<Gtk.Label>(owner, field).Text);

        public bool Visible(object owner, string field) => Run(() => Get<Gtk.Widget>(owner, field).Visible);

        public T Widget<T>(string field) => Get<T>(Window, field);
    }
}
