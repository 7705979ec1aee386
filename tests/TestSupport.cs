using System.Diagnostics;
using System.Reflection;
using System.Runtime.CompilerServices;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace NetWorthLedger.Tests
{
    /// <summary>
    /// Keeps every file the tests make under a temporary home: the program's folders
    /// (LocalApplicationData) and the Ollama stand-in's model store.
    /// </summary>
    internal static class TestHome
    {
        public static readonly string Root = Path.Combine(Path.GetTempPath(), "nwl-tests-" + Guid.NewGuid().ToString("N"));

        [ModuleInitializer]
        internal static void Init()
        {
            Directory.CreateDirectory(Root);
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", Path.Combine(Root, "data"));
            Environment.SetEnvironmentVariable("OLLAMA_MODELS", Path.Combine(Root, "models"));
        }
    }

    /// <summary>
    /// Answers the modal dialogs that the code under test opens, from a WinForms timer that runs
    /// inside their modal loops. Message boxes are recorded in Messages and answered by answer;
    /// any other modal form goes to handle, and is cancelled when handle leaves it open.
    /// </summary>
    internal sealed class Dialogs : IDisposable
    {
        public readonly List<string> Messages = new();
        readonly Func<string, DialogResult> answer;
        readonly Func<Form, bool> handle;
        readonly HashSet<Form> done;
        readonly System.Windows.Forms.Timer timer = new() { Interval = 50 };

        public Dialogs(Func<string, DialogResult>? answer = null, Func<Form, bool>? handle = null)
        {
            this.answer = answer ?? (_ => DialogResult.OK);
            this.handle = handle ?? (_ => false);
            done = new HashSet<Form>(Application.OpenForms.Cast<Form>());
            timer.Tick += (_, _) => Tick();
            timer.Start();
        }

        void Tick()
        {
            foreach (Form f in Application.OpenForms.Cast<Form>().ToArray())
            {
                if (done.Contains(f) || !f.Visible || !f.Modal) continue;
                done.Add(f);
                var text = f.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance);
                if (text != null)
                {
                    string message = (string)text.GetValue(f);
                    Messages.Add(message);
                    f.DialogResult = answer(message);
                }
                else if (!handle(f))
                {
                    f.DialogResult = DialogResult.Cancel;
                }
            }
        }

        public void Dispose()
        {
            timer.Stop();
            timer.Dispose();
        }
    }

    internal static class Pump
    {
        /// <summary>Runs the message loop until done() is true; false after the timeout.</summary>
        public static bool Until(Func<bool> done, int seconds = 20)
        {
            var end = DateTime.UtcNow.AddSeconds(seconds);
            while (!done())
            {
                if (DateTime.UtcNow > end) return false;
                Application.DoEvents();
                Thread.Sleep(10);
            }
            return true;
        }
    }

    /// <summary>
    /// The Ollama stand-in of stubs/ollama, put first on PATH as the README says.
    /// </summary>
    internal static class StandIn
    {
        public static readonly string Dir = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../../stubs/ollama"));
        static Process? server;

        public static void OnPath()
        {
            string path = Environment.GetEnvironmentVariable("PATH") ?? "";
            if (!path.StartsWith(Dir + Path.PathSeparator))
                Environment.SetEnvironmentVariable("PATH", Dir + Path.PathSeparator + path);
        }

        public static int Run(params string[] args)
        {
            var psi = new ProcessStartInfo(Path.Combine(Dir, "ollama"), string.Join(" ", args)) { UseShellExecute = false };
            using var p = Process.Start(psi)!;
            p.WaitForExit();
            return p.ExitCode;
        }

        public static bool Running()
        {
            try
            {
                using var client = new System.Net.Http.HttpClient { Timeout = TimeSpan.FromSeconds(2) };
                return client.GetAsync("http://127.0.0.1:11434/").Result.IsSuccessStatusCode;
            }
            catch { return false; }
        }

        public static void Start()
        {
            OnPath();
            if (Running()) return;
            server = Process.Start(new ProcessStartInfo(Path.Combine(Dir, "ollama.exe"), "serve") { UseShellExecute = false });
            Assert.True(Pump.Until(Running), "the stand-in did not start");
        }

        /// <summary>Stops every stand-in server, also those the code under test started.</summary>
        public static void Stop()
        {
            server = null;
            foreach (var p in Process.GetProcesses())
            {
                try
                {
                    if (File.ReadAllText($"/proc/{p.Id}/cmdline").Contains("ollama-stub.exe\0serve"))
                        p.Kill();
                }
                catch { }
            }
            Pump.Until(() => !Running(), 10);
        }
    }
}
