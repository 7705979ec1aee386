/*
 * Runs xUnit tests that drive AdvisorForm through its private controls and handlers by reflection
 * (Field, Call) and wait on the message loop with Pump.Until, and tests DWLForm against a local
 * HttpListener. Ask is the usual path: it fills in the model and question, clicks btnAsk, lets the
 * test act while the answer streams, then waits for Ready. Dialogs captures modal dialogs, and
 * Watch drives them from a timer that ticks inside their own loop. Every form opened here goes
 * into forms for disposal after each test.
 */
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Text.RegularExpressions;
using Advisor.WinForms;
using jDownloader;
using Xunit;

namespace NetWorthLedger.Tests
{
    /// <summary>
    /// The advisor window's jobs, run through the real AdvisorForm, OllamaManager and the Ollama
    /// stand-in; and DWLForm against a small HTTP server on 127.0.0.1.
    /// </summary>
    public class AdvisorFormTests : IDisposable
    {
        /// <summary>
        /// Collects the main forms, advisor windows and loaded dialogs, so each is disposed after
        /// the test even when an assertion fails midway.
        /// </summary>
        readonly List<Form> forms = new();

        public AdvisorFormTests()
        {
            // Awaits in the form's handlers go back to the message loop that Pump runs.
            SynchronizationContext.SetSynchronizationContext(new WindowsFormsSynchronizationContext());
        }

        public void Dispose()
        {
            foreach (var f in forms) f.Dispose();
        }

        /// <summary>
        /// Gives the advisor a plain Form as the main program's window, plus the text that ends up
        /// in txtQuestion. The plain form is tracked so that it is disposed too.
        /// </summary>
        AdvisorForm FromMain(string text)
        {
            var main = new Form();
            forms.Add(main);
            return Open(new AdvisorForm(main, text));
        }

        /// <summary>The window as Program.Main builds it, with its startup (starting Ollama, the model list) stopped.</summary>
        AdvisorForm Alone()
        {
            var f = new AdvisorForm();
            Field<System.Windows.Forms.Timer>(f, "timer1").Stop();
            return Open(f);
        }

        AdvisorForm Open(AdvisorForm f)
        {
            // Show is modeless, so DoEvents handles the messages queued by showing the form before
            // the test touches its controls.
            forms.Add(f);
            f.Show();
            Application.DoEvents();
            return f;
        }

        /// <summary>
        /// GetField returns null for an unknown name, so a misspelt field ends in
        /// NullReferenceException, and a wrong T ends in InvalidCastException.
        /// </summary>
        static T Field<T>(object o, string name) =>
            (T)o.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance)!.GetValue(o);

        /// <summary>
        /// Reflection wraps anything the handler throws in TargetInvocationException, so a failing
        /// handler surfaces under that type.
        /// </summary>
        static void Call(object o, string name, params object[] args) =>
            o.GetType().GetMethod(name, BindingFlags.NonPublic | BindingFlags.Instance)!.Invoke(o, args);

        static string[] Chats() => Directory.Exists(ApplicationPaths.CAppPaths.GetChatsFolder())
            ? Directory.GetFiles(ApplicationPaths.CAppPaths.GetChatsFolder(), "*.rtf") : new string[0];

        /// <summary>Asks question with model and waits until the form says Ready again.</summary>
        static void Ask(AdvisorForm f, string model, string question, Action? whileThinking = null)
        {
            Field<ComboBox>(f, "cmbModels").Text = model;
            Field<TextBox>(f, "txtQuestion").Text = question;
            Field<Button>(f, "btnAsk").PerformClick();
            // whileThinking runs right after the click, while the answer may still be streaming.
            // The wait that follows passes 60 to Pump.Until for Ready with btnAsk shown again, and
            // a false result fails the test.
            whileThinking?.Invoke();
            Assert.True(Pump.Until(() => Field<Label>(f, "lblState").Text == "Ready" && Field<Button>(f, "btnAsk").Visible, 60));
        }

        /// <summary>Watches a modal form from a timer in its loop: done(form) ends the watch; closes it after 30 s.</summary>
        static bool Watch(Form form, Func<Form, bool> done)
        {
            var end = DateTime.UtcNow.AddSeconds(30);
            var timer = new System.Windows.Forms.Timer { Interval = 100 };
            // A WinForms timer ticks on the thread running the modal loop, so done can read and
            // click the dialog's controls. The watch ends when the form hides, when done returns
            // true or when the 30 s deadline passes, and a form that is still visible is then
            // closed.
            timer.Tick += (_, _) =>
            {
                if (!form.Visible || done(form) || DateTime.UtcNow > end)
                {
                    timer.Dispose();
                    if (form.Visible) form.Close();
                }
            };
            timer.Start();
            return true;
        }

        [Fact]
        public void AdvisorForm_opens_with_its_icon_and_ask_image()
        {
            var f = Open(new AdvisorForm());
            Assert.Equal(32, f.Icon.Width);
            Assert.Equal(new Size(24, 24), Field<Button>(f, "btnAsk").Image.Size);
        }

        [Fact]
        public void AdvisorForm_answer_streams_under_a_dated_header_then_is_redrawn_from_markdown()
        {
            StandIn.Start();
            StandIn.Run("pull", "phi3:mini");
            var f = Alone();
            var answer = Field<RichTextBox>(f, "rtxtAnswer");
            using var d = new Dialogs();
            bool streamed = false;
            string typed = "";
            // The question mixes CRLF, a backslash, braces, an arrow and a euro sign, which are
            // characters RTF must escape. The later check expects a lone \n because
            // RichTextBox.Text reports line breaks that way.
            const string question = "What is my net worth?\r\nIs C:\\{Docs} → 5 € safe?";
            Ask(f, "phi3:mini", question, () =>
            {
                // While the answer streams, the raw Markdown header "## phi3:mini" is visible, and
                // typed keeps that mid-stream text. After the redraw, the final text must have no
                // "## " left.
                streamed = Pump.Until(() => answer.Text.Contains("## phi3:mini"));
                typed = answer.Text;
                // Ctrl+Enter again while the answer streams asks nothing more.
                Call(f, "txtQuestion_KeyDown", Field<TextBox>(f, "txtQuestion"), new KeyEventArgs(Keys.Control | Keys.Enter));
            });

            Assert.True(streamed, "the Markdown answer did not stream in");
            Assert.Empty(d.Messages);
            Assert.Single(Regex.Matches(answer.Text, Regex.Escape(DateTime.Now.ToString("dd/MM/yyyy"))));
            Assert.Contains("phi3:mini", answer.Text);
            Assert.Contains("What is my net worth?\nIs C:\\{Docs} → 5 € safe?", typed); // the question as typed
            Assert.EndsWith("\nIs C:\\{Docs} → 5 € safe?", answer.Text.TrimEnd()); // the answer's last line
            Assert.DoesNotContain("## ", answer.Text);
            // lblTime must read two digits, a colon, two digits, a dot and one digit, for example
            // 00:07.3.
            Assert.Matches(@"^\d\d:\d\d\.\d$", Field<Label>(f, "lblTime").Text);
        }

        [Fact]
        public void AdvisorForm_ask_without_ollama_says_it_is_not_available()
        {
            StandIn.Stop();
            var f = Alone();
            using var d = new Dialogs();
            Ask(f, "phi3:mini", "Anything?");
            Assert.Contains(d.Messages, m => m.StartsWith("Ollama is not available."));
        }

        [Fact]
        public void AdvisorForm_cancel_stops_the_stream()
        {
            StandIn.Start();
            StandIn.Run("pull", "phi3:mini");
            var f = Alone();
            var answer = Field<RichTextBox>(f, "rtxtAnswer");
            // Builds "w0 w1 … w2999", a 3000-word question, so the test can press btnCancel once
            // the answer shows "- w0 ".
            string question = string.Join(" ", Enumerable.Range(0, 3000).Select(i => "w" + i));
            Ask(f, "phi3:mini", question, () =>
            {
                Assert.True(Pump.Until(() => answer.Text.Contains("- w0 ")));
                Field<Button>(f, "btnCancel").PerformClick();
            });
            Assert.EndsWith("[The user canceled the process]", answer.Text.TrimEnd());
            // Equal first and last indexes mean w2999 occurs at most once, in the echoed question,
            // so the stream stopped before reaching it. Both indexes would be -1 if it were
            // absent.
            Assert.Equal(answer.Text.IndexOf("w2999"), answer.Text.LastIndexOf("w2999")); // only the question's
        }

        [Fact]
        public void AdvisorForm_chats_are_saved_loaded_and_shown()
        {
            var f = Alone();
            var answer = Field<RichTextBox>(f, "rtxtAnswer");
            var question = Field<TextBox>(f, "txtQuestion");
            var old = Chats();
            string shown = "", saved = "";
            // The handle sees each dialog. For a ShowTextDlg it only records the text and returns
            // false, while any other form, here the file dialog, is driven by Watch.
            using var d = new Dialogs(handle: form =>
            {
                if (form is ShowTextDlg) shown = form.Controls.OfType<RichTextBox>().Single().Text;
                if (form is ShowTextDlg) return false;
                return Watch(form, dlg => // the file dialog: pick the saved chat and press Open
                {
                    var all = dlg.Controls.Cast<Control>().SelectMany(c => new[] { c }.Concat(c.Controls.Cast<Control>()));
                    // saved is read when the file dialog opens, which is after the Assert.Single
                    // below has set it to the path of the newly saved chat.
                    all.OfType<ComboBox>().First(c => c.Visible && c.DropDownStyle == ComboBoxStyle.DropDown).Text = saved;
                    all.OfType<Button>().First(b => b.Text == "Open").PerformClick();
                    return true;
                });
            });

            question.Text = "a question";
            Call(f, "lblClearQuestion_Click", f, EventArgs.Empty);
            Assert.Equal("", question.Text);

            answer.Text = "line one\nline two\nFirst chat";
            // A left double click at (5, 5) shows the whole answer in a ShowTextDlg, and the
            // handle copies that text into shown.
            Call(f, "rtxtAnswer_MouseDoubleClick", answer, new MouseEventArgs(MouseButtons.Left, 2, 5, 5, 0));
            Assert.Contains("First chat", shown);

            Call(f, "lblClearAnswer_Click", f, EventArgs.Empty);
            Assert.Equal("", answer.Text);
            // Exactly one new .rtf file must appear, and its name contains the answer's last line,
            // "First chat".
            saved = Assert.Single(Chats().Except(old));
            Assert.Contains("First chat", Path.GetFileName(saved));

            Call(f, "lblLoad_Click", f, EventArgs.Empty);
            // The loaded chat opens as a modeless ShowTextDlg that is still open after the handler
            // returns, so it is added to forms for disposal.
            var loaded = Application.OpenForms.OfType<ShowTextDlg>().Single();
            forms.Add(loaded);
            Assert.Contains("First chat", loaded.Controls.OfType<RichTextBox>().Single().Text);

            answer.Text = "closing\nsaves\nSecond chat";
            f.Close();
            Assert.Contains(Chats(), c => c.Contains("Second chat"));
            Assert.Empty(d.Messages);
        }

        [Fact]
        public void AdvisorForm_from_the_main_program_starts_ollama_and_lists_the_models()
        {
            StandIn.Stop();
            StandIn.OnPath();
            StandIn.Run("pull", "gemma3:1b");
            StandIn.Run("pull", "llama3.2:3b");
            var f = FromMain("Is my portfolio balanced?");
            using var d = new Dialogs();
            var models = Field<ComboBox>(f, "cmbModels");

            Assert.Equal("Is my portfolio balanced?", Field<TextBox>(f, "txtQuestion").Text);
            Assert.True(Pump.Until(() => models.Items.Count > 0, 60), string.Join("\n", d.Messages));
            Assert.True(StandIn.Running());
            // Two models were pulled. The list must contain gemma3:1b, while llama3.2:3b is the
            // one selected.
            Assert.Contains("gemma3:1b", models.Items.Cast<string>());
            Assert.Equal("llama3.2:3b", models.Text);
            Assert.Empty(d.Messages);
        }

        [Fact]
        public void AdvisorForm_started_alone_starts_ollama_and_lists_the_models()
        {
            StandIn.Stop();
            StandIn.OnPath();
            StandIn.Run("pull", "llama3.2:3b");
            // Unlike Alone, timer1 keeps running here, so the form's own startup must make
            // StandIn.Running() true and fill the list.
            var f = Open(new AdvisorForm());
            using var d = new Dialogs();
            var models = Field<ComboBox>(f, "cmbModels");
            Assert.True(Pump.Until(() => models.Items.Count > 0, 60), string.Join("\n", d.Messages));
            Assert.True(StandIn.Running());
            Assert.Equal("llama3.2:3b", models.Text);
        }

        [Fact]
        public void AdvisorForm_from_the_main_program_with_no_model_says_so_and_closes()
        {
            StandIn.Start();
            string store = Environment.GetEnvironmentVariable("OLLAMA_MODELS")!;
            // Deleting the OLLAMA_MODELS folder leaves no installed model, so the form must report
            // that and dispose itself within the wait.
            if (Directory.Exists(store)) Directory.Delete(store, true);
            var f = FromMain("");
            using var d = new Dialogs();
            Assert.True(Pump.Until(() => f.IsDisposed, 60));
            Assert.Contains(d.Messages, m => m.StartsWith("No installed model was found."));
        }

        [Fact]
        public void AdvisorForm_without_ollama_offers_to_install_and_stops_without_internet()
        {
            string path = Environment.GetEnvironmentVariable("PATH")!;
            // Drops every PATH entry that holds ollama.exe, so no copy can be found. The finally
            // block restores the original value.
            Environment.SetEnvironmentVariable("PATH", string.Join(Path.PathSeparator.ToString(),
                path.Split(Path.PathSeparator).Where(p => !File.Exists(Path.Combine(p, "ollama.exe")))));
            try
            {
                var f = FromMain("");
                using var d = new Dialogs(answer: _ => DialogResult.Yes);
                bool marquee = false;
                Assert.True(Pump.Until(() =>
                {
                    // |= keeps marquee true once the topmost "Checking internet access..." window
                    // has been seen at any poll, since it may already have closed when the two
                    // messages arrive.
                    marquee |= Application.OpenForms.Cast<Form>().Any(m => m.TopMost && m.Controls.OfType<Label>().Any(l => l.Text == "Checking internet access..."));
                    return d.Messages.Count == 2;
                }, 60));
                Assert.StartsWith("To access the AI privately, you need to have Ollama installed.", d.Messages[0]);
                Assert.StartsWith("There is no internet access", d.Messages[1]);
                Assert.True(marquee);
                Assert.DoesNotContain(Application.OpenForms.Cast<Form>(), m => m.TopMost);
            }
            finally { Environment.SetEnvironmentVariable("PATH", path); }
        }

        /// <summary>Serves data at /files/OllamaSetup.exe and 404 elsewhere, on a free port of 127.0.0.1.</summary>
        static HttpListener Serve(byte[] data, out string root)
        {
            // Binding to port 0 makes the OS choose a free port, and the probe is stopped to
            // release that port for HttpListener.
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            root = $"http://127.0.0.1:{port}/";
            var listener = new HttpListener();
            listener.Prefixes.Add(root);
            listener.Start();
            // Serves requests one at a time on a pool thread for as long as the listener is
            // listening.
            Task.Run(async () =>
            {
                while (listener.IsListening)
                {
                    var ctx = await listener.GetContextAsync();
                    if (ctx.Request.Url.AbsolutePath == "/files/OllamaSetup.exe")
                    {
                        ctx.Response.ContentLength64 = data.Length;
                        await ctx.Response.OutputStream.WriteAsync(data, 0, data.Length);
                    }
                    else ctx.Response.StatusCode = 404;
                    ctx.Response.Close();
                }
            });
            return listener;
        }

        /// <summary>
        /// Each call makes a fresh folder under TestHome.Root, named by a 32-hex-digit GUID, so
        /// tests never share a destination.
        /// </summary>
        static string NewDir() => Directory.CreateDirectory(Path.Combine(TestHome.Root, Guid.NewGuid().ToString("N"))).FullName;

        [Fact]
        public void DWLForm_downloads_the_whole_file()
        {
            // (byte)(i * 7) wraps modulo 256; for example, i = 37 gives 259, stored as 3. The 300
            // 000 bytes therefore vary, and a misplaced or lost chunk changes the file.
            byte[] data = Enumerable.Range(0, 300_000).Select(i => (byte)(i * 7)).ToArray();
            using var server = Serve(data, out string root);
            string dir = NewDir();
            using var dwl = new DWLForm(root + "files/OllamaSetup.exe", dir);
            // done never returns true here, so any dialog the download raises is left alone until
            // it hides or the 30 s watch closes it.
            using (new Dialogs(handle: form => Watch(form, _ => false)))
                dwl.ShowDialog();
            Assert.True(dwl.bCompleted);
            Assert.Equal(dir, dwl.csDestDir);
            Assert.Equal(data, File.ReadAllBytes(Path.Combine(dir, "OllamaSetup.exe")));
        }

        [Fact]
        public void DWLForm_shows_the_reason_of_a_failed_download()
        {
            using var server = Serve(new byte[10], out string root);
            string dir = NewDir();
            string info = "";
            using var dwl = new DWLForm(root + "missing/OllamaSetup.exe", dir);
            using (new Dialogs(handle: form => Watch(form, dlg =>
            {
                var button = dlg.Controls.OfType<Button>().Single();
                // Polls until the dialog's single button reads Close, then keeps the label's text
                // and presses the button.
                if (button.Text != "Close") return false;
                info = dlg.Controls.OfType<Label>().Single().Text;
                button.PerformClick();
                return true;
            })))
                dwl.ShowDialog();
            Assert.False(dwl.bCompleted);
            Assert.Contains("404", info);
            Assert.Empty(Directory.GetFiles(dir));
        }
    }
}
