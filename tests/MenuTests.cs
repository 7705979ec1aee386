/*
 * Drives Form1 through its menu items, clicking the items found by reflection, and checks the
 * messages, forms and files that result. Session shows a Form1 after writing or deleting its
 * settings file, and installs UiContext so that async menu handlers resume on the test thread's
 * message loop while Pump waits. Dialogs scopes catch message texts, and their handle callbacks
 * answer modal forms through Later, which posts the answer onto the modal form's own loop. Tests
 * that need a model server call StandIn.Start and stop it in finally; the Session is disposed
 * first because it ends with the try block.
 */
using System.Net.Http;
using System.Reflection;
using System.Text.Json;
using HelpControl;
using Xunit;

namespace NetWorthLedger.Tests
{
    /// <summary>
    /// The AI menu (issue #5) and the Help menu (issue #6), driven through Form1's menu items,
    /// with the Ollama stand-in and with the dialogs answered by the test.
    /// </summary>
    public class MenuTests
    {
        // ---------------- helpers ----------------

        /// <summary>
        /// A shown Form1 (after FT.sett, unless first start) whose async handlers resume on the
        /// test's thread, as under Application.Run. Dispose closes every window the test opened.
        /// </summary>
        sealed class Session : IDisposable
        {
            public readonly Form1 F;
            /// <summary>
            /// Captured when the Session is created and restored in Dispose, so later tests keep
            /// the context they started with.
            /// </summary>
            readonly SynchronizationContext? oldContext = SynchronizationContext.Current;
            /// <summary>
            /// The forms already open before the Session; Dispose closes only the ones opened
            /// since.
            /// </summary>
            readonly Form[] before = Application.OpenForms.Cast<Form>().ToArray();

            public Session(bool firstStart = false)
            {
                // XDG_DATA_HOME must be set; Path.Combine throws on a null part.
                string dir = Path.Combine(Environment.GetEnvironmentVariable("XDG_DATA_HOME")!, "Net Worth Ledger");
                Directory.CreateDirectory(dir);
                string sett = Path.Combine(dir, "FT.sett");
                // Deleting the settings makes Form1 start as on a first run. Otherwise the
                // settings written fix the splitters at 0.5, language and tab at 0, and an empty
                // lastTable.
                if (firstStart) File.Delete(sett);
                else File.WriteAllText(sett, "SplitterDistance1=0.5\r\nSplitterDistance2=0.5\r\nlanguage=0\r\ntabindex=0\r\nlastTable=");
                F = new Form1("");
                F.Show();
                // Set after Show, so continuations of async menu handlers are posted to F's
                // message loop and run while the tests pump messages.
                SynchronizationContext.SetSynchronizationContext(new UiContext(F));
            }

            public void Dispose()
            {
                // A Dialogs scope during closing, so a message box raised on close is answered
                // instead of blocking.
                using (new Dialogs())
                {
                    // ToArray copies the list first, because closing forms changes OpenForms while
                    // it is enumerated.
                    foreach (Form form in Application.OpenForms.Cast<Form>().Except(before).Where(x => x != F).ToArray())
                        form.Close();
                    // Sets the private flag by reflection so that Close proceeds without its
                    // warning.
                    F.GetType().GetField("bCloseNoWarning", BindingFlags.NonPublic | BindingFlags.Instance)!.SetValue(F, true);
                    F.Close();
                    F.Dispose();
                    // Form1 has no Dispose override for its components: its timers would tick on.
                    Field<System.ComponentModel.IContainer>(F, "components").Dispose();
                }
                SynchronizationContext.SetSynchronizationContext(oldContext);
            }
        }

        /// <summary>Runs continuations through the message loop of the control's thread.</summary>
        sealed class UiContext : SynchronizationContext
        {
            readonly Control target;
            public UiContext(Control target) { this.target = target; }
            /// <summary>
            /// Post queues the callback through BeginInvoke and returns; Send runs it synchronously
            /// through Invoke. Both need the target's handle to exist.
            /// </summary>
            public override void Post(SendOrPostCallback d, object? state) => target.BeginInvoke(d, new[] { state });
            public override void Send(SendOrPostCallback d, object? state) => target.Invoke(d, new[] { state });
            /// <summary>
            /// The only state is the target control, so this instance serves as its own copy.
            /// </summary>
            public override SynchronizationContext CreateCopy() => this;
        }

        /// <summary>
        /// Reads a field by name through reflection, private ones included. A wrong name makes
        /// GetField return null, and GetValue on it throws NullReferenceException.
        /// </summary>
        static T Field<T>(object o, string name) =>
            (T)o.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance)!.GetValue(o)!;

        /// <summary>
        /// Clicks the menu item stored in the named Form1 field, running its Click handler as a
        /// user click would.
        /// </summary>
        static void Menu(Form1 f, string item) => Field<ToolStripMenuItem>(f, item).PerformClick();

        /// <summary>Acts on a modal form from its own message loop (not inside the Dialogs tick).</summary>
        static bool Later(Form form, Action act)
        {
            // BeginInvoke queues act on the form's thread, so it runs after the Dialogs handler
            // has returned; returning true lets Later end an && chain that claims the form.
            form.BeginInvoke(act);
            return true;
        }

        /// <summary>Answers GetString with text and OK.</summary>
        static Func<Form, bool> Typed(string text) => form => form is GetString g && Later(g, () =>
        {
            // Fills the text box named txt and presses the form's AcceptButton, which the cast
            // requires to be a Button; for any form other than GetString, Typed returns false.
            Field<TextBox>(g, "txt").Text = text;
            ((Button)g.AcceptButton).PerformClick();
        });

        static T[] Open<T>() => Application.OpenForms.OfType<T>().ToArray();

        /// <summary>
        /// The model directory from OLLAMA_MODELS, which Installed reads and the availability test
        /// deletes.
        /// </summary>
        static string Models => Environment.GetEnvironmentVariable("OLLAMA_MODELS")!;

        /// <summary>The models in the stand-in's store (a file per model holding its name).</summary>
        static string[] Installed() =>
            Directory.Exists(Models) ? Directory.GetFiles(Models, "*.model").Select(f => File.ReadAllText(f).Trim()).ToArray() : new string[0];

        /// <summary>Loads a model in the running server (an empty prompt), so that it is active.</summary>
        static void Load(string model) => Task.Run(async () =>
        {
            // The lambda runs on the pool through Task.Run, so its awaits do not need the
            // UiContext of this blocked thread; Wait blocks until the POST succeeds or rethrows
            // its failure inside AggregateException.
            using var client = new HttpClient();
            // A request with an empty prompt, enough to load the model.
            var body = new StringContent($"{{\"model\":\"{model}\",\"prompt\":\"\"}}", System.Text.Encoding.UTF8, "application/json");
            (await client.PostAsync("http://127.0.0.1:11434/api/generate", body)).EnsureSuccessStatusCode();
        }).Wait();

        static string Message(Dialogs d, int seconds = 30)
        {
            // Pumps the UI for up to the given seconds until Dialogs has caught at least one
            // message.
            Assert.True(Pump.Until(() => d.Messages.Count > 0, seconds), "no message was shown");
            // Returns the most recent message, so earlier ones in the same scope do not count.
            return d.Messages[d.Messages.Count - 1];
        }

        // ---------------- AI menu (issue #5) ----------------

        [Fact]
        public void Online_ShowsTheAnswerOfTheEndpoint_OrWhyThereIsNone()
        {
            // Saved and restored in finally, because environment variables are process-wide.
            string? oldUrl = Environment.GetEnvironmentVariable("NWL_ONLINE_AI_URL");
            // Sends online requests to the chat completions path of the local server on port
            // 11434.
            Environment.SetEnvironmentVariable("NWL_ONLINE_AI_URL", "http://127.0.0.1:11434/v1/chat/completions");
            StandIn.Start();
            try
            {
                using var s = new Session();
                // Removes gpt-4o-mini, so the first request that has data gets an error body.
                StandIn.Run("rm", "gpt-4o-mini");

                // No table: nothing is asked.
                using (var d = new Dialogs())
                {
                    Menu(s.F, "onlineToolStripMenuItem");
                    // 5 s suffice, as no request is sent without a table.
                    Assert.Equal("There is not enough data available.", Message(d, 5));
                }

                // The endpoint answers with an error body (the model is not in the store).
                Menu(s.F, "loadAnExampleToolStripMenuItem");
                using (var d = new Dialogs())
                {
                    Menu(s.F, "onlineToolStripMenuItem");
                    Assert.Contains("\"gpt-4o-mini\" not found, try pulling it first", Message(d));
                    // No answer window may open when the reply is an error.
                    Assert.Empty(Open<RtfForm>());
                }

                // The answer: the stand-in echoes the question as a list under the model's name.
                Assert.Equal(0, StandIn.Run("pull", "gpt-4o-mini"));
                using (var d = new Dialogs())
                {
                    Menu(s.F, "onlineToolStripMenuItem");
                    // Waits for either outcome, so a failure message ends the wait early and
                    // Assert.Empty below then shows its text.
                    Assert.True(Pump.Until(() => Open<RtfForm>().Length > 0 || d.Messages.Count > 0, 30), "no answer was shown");
                    Assert.Empty(d.Messages);
                    RtfForm answer = Assert.Single(Open<RtfForm>());
                    Assert.Equal("Advice (online)", answer.Text);
                    string text = Field<RichTextBox>(answer, "rtxt1").Text;
                    // The expected reply holds the model name and the prompt's lines, including
                    // the CSV row for Chk-Main.
                    Assert.Contains("gpt-4o-mini:latest", text);
                    Assert.Contains("Below, I am providing my financial situation in a table in CSV format.", text);
                    Assert.Contains("\"Chk-Main\",\"+\"", text);
                    Assert.Contains("The first column represents the bank account.", text);
                    answer.Close();
                }
            }
            finally
            {
                // Session s was disposed at the end of the try block, so Form1 is closed before
                // the server stops.
                StandIn.Stop();
                Environment.SetEnvironmentVariable("NWL_ONLINE_AI_URL", oldUrl);
            }
        }

        [Fact]
        public void Availability_StartsOllama_AndListsInstalledAndActiveModels()
        {
            // No server running and no models stored, so the first query finds nothing installed
            // and the handler must start the server itself.
            StandIn.Stop();
            StandIn.OnPath();
            if (Directory.Exists(Models)) Directory.Delete(Models, true);
            try
            {
                using var s = new Session();
                using (var d = new Dialogs())
                {
                    Menu(s.F, "availabilityToolStripMenuItem");
                    Assert.StartsWith("No local model is installed.", Message(d));
                }
                // Checked after the message, so starting the server is part of the handler.
                Assert.True(StandIn.Running(), "the handler did not start Ollama");

                Assert.Equal(0, StandIn.Run("pull", "phi3:mini"));
                Assert.Equal(0, StandIn.Run("pull", "llama3.2:3b"));
                // Both models are pulled but only phi3:mini is loaded, so it alone should be
                // listed as active.
                Load("phi3:mini");

                using (var d = new Dialogs())
                {
                    Menu(s.F, "availabilityToolStripMenuItem");
                    string text = Message(d);
                    int active = text.IndexOf("Active models:");
                    // active > 0 also requires the Active heading to be present and to follow the
                    // installed list, not to be missing (-1) or first (0).
                    Assert.True(text.StartsWith("Installed models:") && active > 0, text);
                    string installedPart = text.Substring(0, active), activePart = text.Substring(active);
                    Assert.Contains("phi3:mini", installedPart);
                    Assert.Contains("llama3.2:3b", installedPart);
                    Assert.Contains("phi3:mini", activePart);
                    Assert.DoesNotContain("llama3.2:3b", activePart);
                }
            }
            finally { StandIn.Stop(); }
        }

        [Fact]
        public void Recommended_NamesTheModelsTheProgramIsSetUpFor()
        {
            using var s = new Session();
            using var d = new Dialogs();
            // No server is started here; the text alone must name both models.
            Menu(s.F, "recommendedToolStripMenuItem");
            string text = Message(d, 5);
            Assert.Contains("phi3:mini", text);
            Assert.Contains("llama3.2:3b", text);
        }

        [Fact]
        public void Install_PullsTheTypedModel_OrSaysWhyItCouldNot()
        {
            StandIn.Start();
            try
            {
                using var s = new Session();
                // Removes the model first, so the install has to pull it.
                StandIn.Run("rm", "tinyllama:1b");

                // The handler types the model name into the GetString prompt and presses OK.
                using (var d = new Dialogs(handle: Typed("tinyllama:1b")))
                {
                    Menu(s.F, "installToolStripMenuItem");
                    Assert.Equal("Model tinyllama:1b was installed.", Message(d));
                }
                Assert.Contains("tinyllama:1b", Installed());
                // The progress window must close within 5 s after the result is shown.
                Assert.True(Pump.Until(() => Open<jControls.MarqueeWithCancelForm>().Length == 0, 5), "the progress window stayed open");

                using (var d = new Dialogs(handle: Typed("Bad Name!")))
                {
                    Menu(s.F, "installToolStripMenuItem");
                    string text = Message(d);
                    Assert.StartsWith("Model Bad Name! couldn't be installed.", text);
                    Assert.Contains("invalid model name", text, StringComparison.OrdinalIgnoreCase);
                }
                // Nothing whose name begins with Bad may land in the store.
                Assert.DoesNotContain(Installed(), n => n.StartsWith("Bad"));
                Assert.True(Pump.Until(() => Open<jControls.MarqueeWithCancelForm>().Length == 0, 5), "the progress window stayed open");
            }
            finally { StandIn.Stop(); }
        }

        [Fact]
        public void Uninstall_RemovesTheTypedModel_OrSaysWhyItCouldNot()
        {
            StandIn.Start();
            try
            {
                using var s = new Session();
                // Pulls the model so the first uninstall has something to remove.
                Assert.Equal(0, StandIn.Run("pull", "tinyllama:1b"));

                using (var d = new Dialogs(handle: Typed("tinyllama:1b")))
                {
                    Menu(s.F, "uninstallToolStripMenuItem");
                    Assert.Equal("Model tinyllama:1b was uninstalled.", Message(d));
                }
                Assert.DoesNotContain("tinyllama:1b", Installed());

                // A second uninstall of the same model must fail and report why.
                using (var d = new Dialogs(handle: Typed("tinyllama:1b")))
                {
                    Menu(s.F, "uninstallToolStripMenuItem");
                    string text = Message(d);
                    Assert.StartsWith("Model tinyllama:1b couldn't be uninstalled.", text);
                    Assert.Contains("not found", text);
                }
            }
            finally { StandIn.Stop(); }
        }

        [Fact]
        public void GetAdvice_OpensTheAdvisorWithTheFinancialSituation()
        {
            using var s = new Session();
            using (var d = new Dialogs())
            {
                Menu(s.F, "receiveAdviceToolStripMenuItem");
                Assert.Equal("There is not enough data available.", Message(d, 5));
                // With no table loaded, the advisor form must not open.
                Assert.Empty(Open<Advisor.WinForms.AdvisorForm>());
            }

            Menu(s.F, "loadAnExampleToolStripMenuItem");
            // getFinancialSituation must succeed once the example is loaded; its text is what the
            // advisor's question box should hold.
            Assert.True(s.F.getFinancialSituation(out string expected, out _));
            Menu(s.F, "receiveAdviceToolStripMenuItem");
            // Checked and closed before its timer's 5th tick, which would look for Ollama.
            var advisor = Assert.Single(Open<Advisor.WinForms.AdvisorForm>());
            Assert.Equal(expected, Field<TextBox>(advisor, "txtQuestion").Text);
            advisor.Close();
        }

        // ---------------- Help menu (issue #6) ----------------

        [Fact]
        public void Welcome_FromTheMenu_AppliesTheLanguage_AndDashboardDoesNothingMore()
        {
            using var s = new Session();
            // Records every form offered to the handler, whether claimed or not.
            var handled = new List<Form>();
            using var d = new Dialogs(handle: form =>
            {
                handled.Add(form);
                // Only Introduction is claimed, and its answer runs later on its own loop.
                return form is Introduction intro && Later(intro, () =>
                {
                    Field<RadioButton>(intro, "radEs").PerformClick();   // shows its own message
                    Field<RadioButton>(intro, "rbDashboard").Checked = true;
                    Field<Button>(intro, "btnContinue").PerformClick();
                });
            });
            Menu(s.F, "welcomeToolStripMenuItem");

            // Exactly one form reached the handler; the message raised by radEs is caught in
            // d.Messages instead.
            Assert.IsType<Introduction>(Assert.Single(handled));
            Assert.Contains("Las ayudas y el reporte se mostrarán en Español", d.Messages);
            // Language 1 goes with the Spanish menu item checked and the English one unchecked.
            Assert.Equal(1, s.F.language);
            Assert.True(Field<ToolStripMenuItem>(s.F, "españolToolStripMenuItem").Checked);
            Assert.False(Field<ToolStripMenuItem>(s.F, "englishToolStripMenuItem").Checked);
            Assert.Equal(1, Field<DataGridView>(s.F, "dgv1").Rows.Count);   // no example was loaded
            Assert.Empty(Open<CommentsForm>());
        }

        [Fact]
        public void Welcome_OnFirstStart_AppearsByItself()
        {
            var handled = new List<Form>();
            // Dialogs is set up before the Session, so a welcome shown while Form1 starts is
            // already caught.
            using var d = new Dialogs(handle: form =>
            {
                handled.Add(form);
                return form is Introduction intro && Later(intro, () =>
                {
                    Field<RadioButton>(intro, "rbDashboard").Checked = true;
                    Field<Button>(intro, "btnContinue").PerformClick();
                });
            });
            using var s = new Session(firstStart: true);
            // Nothing has been offered yet when the constructor returns; the welcome appears only
            // once messages are pumped.
            Assert.Empty(handled);
            Assert.True(Pump.Until(() => handled.Count > 0, 10), "the welcome did not appear");
            Assert.IsType<Introduction>(Assert.Single(handled));
            // Language stays 0, as the answer picks no language.
            Assert.Equal(0, s.F.language);
        }

        [Fact]
        public void ExampleWalkthrough_PlaysTheGlobes_ThenAddsTodaysSnapshotWithTheLatestBalances()
        {
            using var s = new Session();
            var grid = Field<DataGridView>(s.F, "dgv1");
            string csv = Path.Combine(Environment.GetEnvironmentVariable("XDG_DATA_HOME")!, "Net Worth Ledger", "Tables", "Example0.csv");
            // Skips the header, takes the first three account rows and parses the last non-empty
            // cell of each with the invariant culture, giving the latest balance per account.
            decimal[] latest = File.ReadLines(csv).Skip(1).Take(3)
                .Select(l => decimal.Parse(l.Split(',').Last(v => v != ""), System.Globalization.CultureInfo.InvariantCulture)).ToArray();

            DateTime? date = null;
            decimal[]? shown = null;
            int columns = -1;
            // Answers only NewSnapshot: records the picker's date, the values in column index 3 of
            // its first three rows and the main grid's column count, then presses OK.
            using var d = new Dialogs(handle: form => form is NewSnapshot ns && Later(ns, () =>
            {
                date = Field<DateTimePicker>(ns, "dateTimePicker1").Value.Date;
                var rows = Field<DataGridView>(ns, "dgv1").Rows;
                shown = Enumerable.Range(0, 3).Select(r => Convert.ToDecimal(rows[r].Cells[3].Value)).ToArray();
                columns = grid.Columns.Count;
                Field<Button>(ns, "btnOK").PerformClick();
            }));
            Menu(s.F, "quickStartToolStripMenuItem");   // about 25 s of globes

            // columns stays -1 unless the dialog appeared, and more than 3 columns shows the
            // example had loaded by then.
            Assert.True(columns > 3, "the new snapshot dialog did not appear after the example was loaded: " + string.Join(" | ", d.Messages));
            Assert.Empty(d.Messages);
            Assert.Empty(Open<Globe>());
            Assert.Equal(DateTime.Today, date);
            Assert.Equal(latest, shown);
            // OK adds exactly one column to the main grid.
            Assert.Equal(columns + 1, grid.Columns.Count);
            var last = grid.Columns[grid.Columns.Count - 1];
            // The header begins with monthCharFromMonthNum of today's month, then the day and the
            // two-digit year, each followed by an underscore.
            Assert.StartsWith(s.F.monthCharFromMonthNum(DateTime.Today.Month) + DateTime.Today.ToString("dd_yy_"), last.HeaderText);
            // The new column holds the same latest balances the dialog showed.
            Assert.Equal(latest, Enumerable.Range(0, 3).Select(r => Convert.ToDecimal(grid.Rows[r].Cells[last.Index].Value)).ToArray());
        }

        [Fact]
        public void GuidedTour_GoesForwardAndBack_EndsOnEnd_AndPutsTheWindowBack()
        {
            using var s = new Session();
            var menu = Field<ContextMenuStrip>(s.F, "contextMenuStrip1");
            Panel profile = Field<Panel>(s.F, "panel10"), password = Field<Panel>(s.F, "panel7");
            // Recorded so that the password panel can be checked after the tour; the profile panel
            // must start hidden.
            bool passwordBefore = password.Visible;
            Assert.False(profile.Visible);

            // Next, Next, Back, then Next up to step 14 (the 2nd context-menu step), and End there.
            var script = new Queue<string>(new[] { "Next", "Next", "Back" }.Concat(Enumerable.Repeat("Next", 12)).Concat(new[] { "End" }));
            // Per shown step: step label, comment text, whether the context menu is open, the
            // close flag and whether the profile panel is visible.
            var seen = new List<(string Step, string Text, bool MenuOpen, bool CanClose, bool Profile)>();
            Func<Form, bool> tour = form => form is CommentsForm c && Later(c, () =>
            {
                seen.Add((Field<Label>(c, "lblStep").Text, Field<Label>(c, "lblComment").Text, menu.Visible,
                          Field<bool>(s.F, "bCanCloseContextMenuStrip1"), profile.Visible));
                // End once the script is used up, so an extra step cannot hang the test.
                string button = script.Count > 0 ? script.Dequeue() : "End";
                // Single throws if the form has no button with that text.
                c.Controls.OfType<Button>().Single(b => b.Text == button).PerformClick();
            });

            using (new Dialogs(handle: tour))
                Menu(s.F, "guidedHelpToolStripMenuItem");

            var steps = seen.Select(x => x.Step).ToArray();
            // Twelve Next presses after returning to step 2 show steps 3 through 14, sixteen
            // entries in all.
            Assert.Equal(new[] { 1, 2, 3, 2 }.Concat(Enumerable.Range(3, 12)).Select(n => $"Step {n} of 24"), steps);
            Assert.Equal("New: starts an empty table (Ctrl+N).", seen[0].Text);
            // seen[14] is step 13, the first context-menu step, so Skip(14) covers steps 13 and
            // 14.
            Assert.Equal("Right-click the table: add a snapshot of today's balances.", seen[14].Text);
            // During every step the profile panel is shown and the context menu may not close.
            Assert.All(seen, x => Assert.True(x.Profile && !x.CanClose, x.Step));
            Assert.All(seen.Skip(14), x => Assert.True(x.MenuOpen, x.Step + ": the context menu was not open"));
            // After the tour, the flag, menu, profile panel, its menu check and the password panel
            // are all expected back as before.
            Assert.True(Field<bool>(s.F, "bCanCloseContextMenuStrip1"));
            Assert.False(menu.Visible);
            Assert.False(profile.Visible);
            Assert.False(Field<ToolStripMenuItem>(s.F, "userProfileToolStripMenuItem").Checked);
            Assert.Equal(passwordBefore, password.Visible);

            // In Spanish; End on the first step ends at once.
            s.F.setLanguage(1);
            seen.Clear();
            // The script is empty after the first tour, so End is the only answer.
            script.Enqueue("End");
            using (new Dialogs(handle: tour))
                Menu(s.F, "guidedHelpToolStripMenuItem");
            Assert.Equal("Nuevo: empieza una tabla vacía (Ctrl+N).", Assert.Single(seen).Text);
        }

        [Fact]
        public void About_NamesTheProgramAndItsVersion()
        {
            using var s = new Session();
            using var d = new Dialogs();
            Menu(s.F, "aboutFinancialTrackerToolStripMenuItem");
            // 5 s is the limit for the message to appear.
            string text = Message(d, 5);
            Assert.Contains("Net Worth Ledger", text);
            Assert.Contains("Version", text);
        }
    }
}
