/*
 * Exercises the object that Ledger() and Monthly() build, along with FinancialAdvisor,
 * AdvisorRtfBuilder, OllamaManager against a server that StandIn starts on this machine, and HCtrl
 * tours that show CommentsForm. Each test builds its own fixture from the static helpers, so no
 * instance state is shared between tests. Calls that can block or await go through Bounded, which
 * runs them on the thread pool with a time limit. Server tests bracket their work with
 * StandIn.Start and StandIn.Stop. Tour tests build a shown Tour and answer each CommentsForm
 * through a Dialogs handler installed around startHelp.
 */
using System.Diagnostics;
using System.Text.Json;
using Finance.Advisor;
using Finance.Core;
using HelpControl;
using Ollama.Core;
using Xunit;

namespace NetWorthLedger.Tests
{
    public class LibraryTests
    {
        /// <summary>
        /// Two dates one month apart. Ledger() fills D1, so D2 is the free date that tests use for
        /// a second snapshot or as a move target.
        /// </summary>
        static readonly DateTime D1 = new(2024, 1, 1), D2 = new(2024, 2, 1);

        /// <summary>
        /// Turns (name, amount) pairs into the balance map that AddSnapshot takes. ToDictionary
        /// throws ArgumentException if a name repeats, so each call names an account once.
        /// </summary>
        static Dictionary<string, decimal> B(params (string Name, decimal Amount)[] b) => b.ToDictionary(x => x.Name, x => x.Amount);

        /// <summary>Chk-Main 1000 and Crd-Visa 300 on D1.</summary>
        static FC Ledger()
        {
            var fc = new FC();
            fc.AddEntity("Chk-Main", EntityType.Asset);
            fc.AddEntity("Crd-Visa", EntityType.Liability, 19.9m);
            // Both entities defined above get a balance here, so GetBalance on D1 succeeds for
            // either, unlike entities that tests add later.
            fc.AddSnapshot(D1, B(("Chk-Main", 1000m), ("Crd-Visa", 300m)));
            return fc;
        }

        /// <summary>n monthly snapshots from Jan 2023: growing Chk-Main and Sav-1, and debt on Crd-Visa and Lns-Car.</summary>
        static FC Monthly(int n, decimal debt)
        {
            var fc = new FC();
            fc.AddEntity("Chk-Main", EntityType.Asset);
            fc.AddEntity("Sav-1", EntityType.Asset);
            fc.AddEntity("Crd-Visa", EntityType.Liability, 22m);
            fc.AddEntity("Lns-Car", EntityType.Liability, 7m);
            // Month i gives Chk-Main 1000 + 100i and Sav-1 500 + 50i, so with n = 4 the last
            // snapshot holds 1300 and 650. The debt is split a quarter to Crd-Visa and three
            // quarters to Lns-Car: 40000 gives 10000 and 30000 on every date.
            for (int i = 0; i < n; i++)
                fc.AddSnapshot(new DateTime(2023, 1, 1).AddMonths(i),
                    B(("Chk-Main", 1000m + 100 * i), ("Sav-1", 500m + 50 * i), ("Crd-Visa", debt / 4), ("Lns-Car", debt * 3 / 4)));
            return fc;
        }

        // ---------------- FC ----------------

        [Fact]
        public void AddSnapshot_UnknownEntity_ThrowsAndStoresNothing()
        {
            var fc = Ledger();
            // The unknown name follows a valid one, so the call must check every name before it
            // stores any balance; the next assertion sees only D1.
            Assert.Throws<InvalidOperationException>(() => fc.AddSnapshot(D2, B(("Chk-Main", 5m), ("Nope", 1m))));
            Assert.Equal(new[] { D1 }, fc.SnapshotDates);
        }

        [Fact]
        public void AddSnapshot_DuplicateDate_ThrowsAndKeepsTheFirst()
        {
            var fc = Ledger();
            // The date Ledger() already used is expected to throw rather than merge or replace,
            // and the next asserts confirm that both original balances survive.
            Assert.Throws<InvalidOperationException>(() => fc.AddSnapshot(D1, B(("Chk-Main", 5m))));
            Assert.Equal(new[] { D1 }, fc.SnapshotDates);
            Assert.Equal(1000m, fc.GetBalance(D1, "Chk-Main"));
            Assert.Equal(300m, fc.GetBalance(D1, "Crd-Visa"));
        }

        [Fact]
        public void ChangeSnapshotDate_MovesTheBalances()
        {
            var fc = Ledger();
            // Returns true when the move succeeds; the old date disappears from SnapshotDates and
            // its balances follow to D2.
            Assert.True(fc.ChangeSnapshotDate(D1, D2));
            Assert.Equal(new[] { D2 }, fc.SnapshotDates);
            Assert.Equal(1000m, fc.GetBalance(D2, "Chk-Main"));
        }

        [Fact]
        public void ChangeSnapshotDate_ToAnExistingDate_IsRefusedAndChangesNothing()
        {
            var fc = Ledger();
            fc.AddSnapshot(D2, B(("Chk-Main", 2000m)));
            // Moving D1 onto the occupied D2 returns false instead of throwing, unlike AddSnapshot
            // with a duplicate date.
            Assert.False(fc.ChangeSnapshotDate(D1, D2));
            Assert.Equal(new[] { D1, D2 }, fc.SnapshotDates);
            Assert.Equal(1000m, fc.GetBalance(D1, "Chk-Main"));
            Assert.Equal(2000m, fc.GetBalance(D2, "Chk-Main"));
        }

        [Fact]
        public void UpdateBalance_ReplacesAnExistingBalanceOnly()
        {
            var fc = Ledger();
            fc.AddEntity("Sav-1", EntityType.Asset); // defined, but without a balance on D1
            Assert.True(fc.UpdateBalance(D1, "Chk-Main", 1500m));
            Assert.Equal(1500m, fc.GetBalance(D1, "Chk-Main"));
            // 1500 minus the 300 on Crd-Visa gives 1200, so the total is recomputed from the
            // updated balance.
            Assert.Equal(1200m, fc.GetTotal(D1));
            // Sav-1 has no balance on D1, so UpdateBalance returns false rather than adding one,
            // and GetBalance for it still throws.
            Assert.False(fc.UpdateBalance(D1, "Sav-1", 5m));
            Assert.Throws<InvalidOperationException>(() => fc.GetBalance(D1, "Sav-1"));
        }

        [Fact]
        public void GetTotal_IsAssetsMinusLiabilities()
        {
            var fc = Ledger();
            fc.AddEntity("Sav-1", EntityType.Asset);
            fc.AddEntity("Lns-Car", EntityType.Liability);
            fc.AddSnapshot(D2, B(("Chk-Main", 1000m), ("Sav-1", 500m), ("Crd-Visa", 300m), ("Lns-Car", 2000m)));
            // 1000 + 500 - 300 - 2000 = -800; a negative total comes back unchanged.
            Assert.Equal(-800m, fc.GetTotal(D2));
        }

        [Fact]
        public void SerializerRoundTrip_KeepsEntitiesBalancesAndAMissingBalanceMissing()
        {
            var fc = Ledger();
            fc.AddSnapshot(D2, B(("Chk-Main", 1200m))); // no Crd-Visa balance on D2
            // The text from SerializeLedger must parse as LedgerDto with default JsonSerializer
            // options before FromDto rebuilds the object.
            var json = FCSerializer.SerializeLedger(FCSerializer.ToDto(fc));
            var back = FCDeserializer.FromDto(JsonSerializer.Deserialize<LedgerDto>(json));
            // Compares name, type and rate of every entity in order.
            Assert.Equal(fc.Entities.Select(e => (e.Name, e.Type, e.InterestRate)), back.Entities.Select(e => (e.Name, e.Type, e.InterestRate)));
            Assert.Equal(new[] { D1, D2 }, back.SnapshotDates);
            Assert.Equal(300m, back.GetBalance(D1, "Crd-Visa"));
            Assert.Equal(1200m, back.GetBalance(D2, "Chk-Main"));
            // A balance absent before serializing must stay absent afterwards rather than come
            // back as 0.
            Assert.Throws<InvalidOperationException>(() => back.GetBalance(D2, "Crd-Visa"));
        }

        // ---------------- FinancialAdvisor ----------------

        [Fact]
        public void Analyze_WithOneSnapshot_GivesOnlyTheNotEnoughDataInsight()
        {
            // A single snapshot gives nothing to compare, so exactly one insight is expected.
            var report = new FinancialAdvisor().Analyze(Ledger());
            var only = Assert.Single(report.Insights);
            Assert.Equal(("More data needed", InsightSeverity.Info), (only.Title, only.Severity));
            Assert.Contains("enough history", report.Summary);
        }

        [Theory]
        [InlineData(6, "all 6 available records")]
        [InlineData(10, "your 7 most recent records")] // Apr 1 (Oct 1 minus six months) to Oct 1
        public void Analyze_KeepsAtMostTheLastSixMonths(int months, string period)
        {
            // With 6 months, January to June, every record lies within six months of the June
            // snapshot, so all of them are kept.
            var report = new FinancialAdvisor().Analyze(Monthly(months, 0m));
            Assert.Contains(period, report.Summary);
        }

        [Theory]
        [InlineData(0, "Debt-free", InsightSeverity.Info, false)]
        [InlineData(40000, "Debt needs attention", InsightSeverity.Alert, true)]
        public void Analyze_RatesTheDebtLevel(int debt, string title, InsightSeverity severity, bool alerts)
        {
            // With debt 40000 the last snapshot holds 1950 in assets against 40000 owed; with 0
            // every liability is zero. Assert.Single requires exactly one insight with the title.
            var report = new FinancialAdvisor().Analyze(Monthly(4, debt));
            Assert.Equal(severity, Assert.Single(report.Insights, i => i.Title == title).Severity);
            Assert.Equal(alerts, report.HasAlerts);
        }

        [Fact]
        public void Analyze_CountsAMissingBalanceAsZero()
        {
            var fc = Ledger();
            // The second date has only Chk-Main. Debt-free is still expected, so the 300 owed on
            // Crd-Visa on the first date does not count for the second.
            fc.AddSnapshot(D1.AddMonths(1), B(("Chk-Main", 1200m)));
            var report = new FinancialAdvisor().Analyze(fc);
            Assert.Contains(report.Insights, i => i.Title == "Debt-free");
        }

        [Fact]
        public void Analyze_InSpanish_WritesEveryTextInSpanish()
        {
            var en = new FinancialAdvisor().Analyze(Monthly(3, 0m));
            var es = new FinancialAdvisor().Analyze(Monthly(3, 0m), language: AdvisorLanguage.Spanish);
            Assert.StartsWith("Este análisis considera todos tus 3 registros disponibles", es.Summary);
            Assert.Contains("En general", es.Summary);
            Assert.Contains(es.Insights, i => i.Title == "Sin deudas");
            // The same data must give the same number of insights; only the wording changes.
            Assert.Equal(en.Insights.Count, es.Insights.Count);
            // No title or message may be identical between the two reports, so no text may fall
            // back to English.
            Assert.Empty(es.Insights.Select(i => i.Title).Intersect(en.Insights.Select(i => i.Title)));
            Assert.Empty(es.Insights.Select(i => i.Message).Intersect(en.Insights.Select(i => i.Message)));
        }

        // ---------------- AdvisorRtfBuilder ----------------

        static FinancialInsight Insight(InsightSeverity s, string title, string message = "m") => new() { Severity = s, Title = title, Message = message };

        [Fact]
        public void BuildAdvisorRtf_ColoursEachTitleBySeverity()
        {
            var report = new FinancialReport { Summary = "Sum" };
            report.Insights.AddRange(new[] { Insight(InsightSeverity.Info, "TI"), Insight(InsightSeverity.Warning, "TW"), Insight(InsightSeverity.Alert, "TA") });
            string rtf = Finance.Advisor.AdvisorRtfBuilder.BuildAdvisorRtf(report);
            // The summary uses colour 1, and titles use colours 2, 3 and 4 for Info, Warning and
            // Alert; each title is bolded with \b and closed with \b0.
            Assert.Contains(@"\cf1 Sum\par", rtf);
            Assert.Contains(@"\cf2\b TI\b0", rtf);
            Assert.Contains(@"\cf3\b TW\b0", rtf);
            Assert.Contains(@"\cf4\b TA\b0", rtf);
        }

        [Fact]
        public void BuildAdvisorRtf_EscapesBracesBackslashesAndLineBreaks()
        {
            var report = new FinancialReport();
            report.Insights.Add(Insight(InsightSeverity.Info, @"a{b}c\d", "x\r\ny\nzé•"));
            string rtf = Finance.Advisor.AdvisorRtfBuilder.BuildAdvisorRtf(report);
            Assert.Contains(@"\cf2\b a\{b\}c\\d\b0\par \cf0 x\par y\par z\u233?\u8226?\par", rtf);
            // The raw a{b} must appear nowhere, not only in the title.
            Assert.DoesNotContain("a{b}", rtf);
        }

        // ---------------- OllamaManager against the stand-in ----------------

        /// <summary>Runs f off the test thread (no synchronization context) and fails instead of hanging.</summary>
        static T Bounded<T>(Func<T> f, int seconds = 60)
        {
            // Task.Run puts f on a pool thread with no synchronization context, so awaits inside
            // it resume on the pool instead of waiting for this thread.
            var task = Task.Run(f);
            // Wait returns false on timeout and the assert fails the test; the task itself keeps
            // running in the background.
            Assert.True(task.Wait(TimeSpan.FromSeconds(seconds)), "timed out");
            // Result rethrows a failure of f wrapped in AggregateException.
            return task.Result;
        }

        /// <summary>
        /// Blocks a pool thread on the task that f returns; GetResult rethrows the original
        /// exception, which Result in the other overload then wraps.
        /// </summary>
        static T Bounded<T>(Func<Task<T>> f) => Bounded(() => f().GetAwaiter().GetResult());

        /// <summary>
        /// Keeps only the installedModels part of the tuple that GetAvailableModels returns.
        /// </summary>
        static string[] Installed() => Bounded(OllamaManager.GetAvailableModels).installedModels;

        /// <summary>Runs test with the stand-in serving, and stops every stand-in server afterwards.</summary>
        static void WithServer(Action test)
        {
            StandIn.Start();
            // Stop runs in finally, so a failed assertion does not leave the server running for
            // the next test.
            try { test(); } finally { StandIn.Stop(); }
        }

        [Fact]
        public void InstallModel_PullsAndTheServerListsIt() => WithServer(() =>
        {
            // (true, "") means success with an empty message; the pulled tag must then appear in
            // the installed list.
            Assert.Equal((true, ""), Bounded(() => OllamaManager.InstallModelAsync("tinymodel:1b")));
            Assert.Contains("tinymodel:1b", Installed());
            // The progress lines name the model; a 404 in its tag is no error.
            Assert.Equal((true, ""), Bounded(() => OllamaManager.InstallModelAsync("gemma3:404m")));
        });

        [Fact]
        public void InstallModel_RefusesAnInvalidName()
        {
            // No server is started here; the call is expected to return within the bounded wait
            // with ok set to false.
            StandIn.OnPath();
            var (ok, message) = Bounded(() => OllamaManager.InstallModelAsync("Bad Name!"));
            Assert.False(ok, message);
            Assert.Contains("invalid", message, StringComparison.OrdinalIgnoreCase);
        }

        [Fact]
        public void UninstallModel_RemovesAModelAndFailsOnAMissingOne() => WithServer(() =>
        {
            // Run returns an exit code, and 0 means the pull succeeded.
            Assert.Equal(0, StandIn.Run("pull", "gonemodel"));
            Assert.Equal((true, ""), Bounded(() => OllamaManager.UninstallModelAsync("gonemodel")));
            // Checked as gonemodel:latest, the form in which the list is expected to report a name
            // given without a tag.
            Assert.DoesNotContain("gonemodel:latest", Installed());
            // A second uninstall of the same name must fail with a message.
            var (ok, message) = Bounded(() => OllamaManager.UninstallModelAsync("gonemodel"));
            Assert.False(ok, message);
            Assert.Contains("not found", message);
        });

        [Fact]
        public void IsOllamaInstalled_FindsOllamaExeOnPath()
        {
            StandIn.OnPath();
            // PATH is process-wide, so it is saved here and restored in finally for the tests that
            // run after this one.
            string path = Environment.GetEnvironmentVariable("PATH");
            try
            {
                Assert.True(OllamaManager.IsOllamaInstalled());
                // A PATH holding only system directories, where the executable is expected to be
                // absent.
                Environment.SetEnvironmentVariable("PATH", "/usr/bin:/bin");
                Assert.False(OllamaManager.IsOllamaInstalled());
            }
            finally { Environment.SetEnvironmentVariable("PATH", path); }
        }

        /// <summary>Whether p is a stand-in server started by this process (the field after the state in /proc/PID/stat is the parent).</summary>
        static bool ServerStartedHere(Process p)
        {
            // cmdline holds the arguments separated by NUL characters. stat is split on its last
            // ')' because the name in parentheses may contain spaces. The remainder, such as " S
            // 4321 ...", splits into "", the state and the parent id, hence index 2. Any read or
            // parse failure, such as a process that exited meanwhile, gives false.
            try { return File.ReadAllText($"/proc/{p.Id}/cmdline").Contains("ollama-stub.exe\0serve")
                         && File.ReadAllText($"/proc/{p.Id}/stat").Split(')').Last().Split(' ')[2] == Process.GetCurrentProcess().Id.ToString(); }
            catch { return false; }
        }

        [Fact]
        public void ActiveOllama_StartsTheServerWhenItIsNotRunning()
        {
            StandIn.OnPath();
            // Stops the server first, so ActiveOllama finds none running and has to start one.
            StandIn.Stop();
            try
            {
                Assert.False(StandIn.Running());
                // Success maps to "" and failure to the error text, so a failed start shows its
                // reason in the assert; the limit is 30 s.
                Assert.Equal("", Bounded(() => OllamaManager.ActiveOllama(out string e) ? "" : e, 30));
                Assert.True(StandIn.Running());
                // The port is shared with any other test run on this machine: make sure this process started the server.
                Assert.Contains(Process.GetProcesses(), ServerStartedHere);
            }
            finally { StandIn.Stop(); }
        }

        // ---------------- HCtrl and CommentsForm ----------------

        /// <summary>A shown form with a menu, the four frame panels and one target control per rectangle.</summary>
        sealed class Tour : IDisposable
        {
            /// <summary>
            /// Manual start position keeps the Bounds set in the constructor instead of letting
            /// Windows place the form.
            /// </summary>
            public readonly Form Form = new() { StartPosition = FormStartPosition.Manual, Text = "Tour" };
            public readonly Panel[] Frame = { new(), new(), new(), new() };
            public readonly HCtrl Help;

            public Tour(Rectangle bounds, params Control[] targets)
            {
                var menu = new MenuStrip { Items = { "File" } };
                Form.Controls.Add(menu);
                // The panels start hidden; the tour test checks that they are visible during each
                // step and hidden again afterwards.
                foreach (var p in Frame) { p.Visible = false; Form.Controls.Add(p); }
                Form.Controls.AddRange(targets);
                Form.Bounds = bounds;
                Help = new HCtrl(Form, menu, Frame[0], Frame[1], Frame[2], Frame[3]);
                // One step per target in the order given, so step n shows the n-th control.
                foreach (var t in targets) Help.addHelpStep(t, "About " + t.GetType().Name, 3, Color.Red);
                Form.Show();
                // Pumps messages for up to 10 s until the form is visible and has a handle, before
                // any tour starts.
                Assert.True(Pump.Until(() => Form.Visible && Form.IsHandleCreated, 10));
            }

            /// <summary>
            /// Closes the form before disposing it.
            /// </summary>
            public void Dispose() { Form.Close(); Form.Dispose(); }
        }

        /// <summary>
        /// First throws if the form has no button with that text.
        /// </summary>
        static Button Btn(Form f, string text) => f.Controls.OfType<Button>().First(b => b.Text == text);

        /// <summary>Clicks the named button of a CommentsForm; cancels it if the click left it open.</summary>
        static void Click(Form f, string text)
        {
            // If the named button is disabled, such as Back on step 1, End is clicked instead.
            var b = Btn(f, text);
            (b.Enabled ? b : Btn(f, "End")).PerformClick();
            // A click that left the form open with no result, such as Next on the last step, is
            // turned into Cancel so that the modal form closes and the tour moves on.
            if (f.Visible && f.DialogResult == DialogResult.None) f.DialogResult = DialogResult.Cancel;
        }

        /// <summary>Runs the tour on this thread, giving each CommentsForm to answer (which must close it).</summary>
        static void RunTour(Tour tour, Action<Form> answer)
        {
            // The handler claims only CommentsForm instances by returning true and leaves any
            // other form to Dialogs. startHelp runs inside the using, so the handler is active for
            // every step and removed when the tour returns.
            using (new Dialogs(handle: f => { if (f is not CommentsForm) return false; answer(f); return true; }))
                tour.Help.startHelp();
        }

        [Theory]
        [InlineData("Next Next Back Next End", "1 2 3 2 3")]
        [InlineData("Next Next Next End", "1 2 3 3")] // Next on the last step stays there
        public void StartHelp_StepsThroughTheCommentsFormAnswers(string clicks, string expected)
        {
            // Step 1 is the button, step 2 the text box and step 3 the list box.
            using var tour = new Tour(new Rectangle(60, 60, 600, 400),
                new Button { Text = "Go", Bounds = new Rectangle(20, 60, 100, 30) },
                new TextBox { Bounds = new Rectangle(200, 60, 150, 25) },
                new ListBox { Bounds = new Rectangle(20, 150, 300, 150) });
            var script = new Queue<string>(clicks.Split(' '));
            // Parallel records for each shown step: its label, whether Back was enabled, and
            // whether all four frame panels were visible.
            var (steps, backEnabled, framed) = (new List<string>(), new List<bool>(), new List<bool>());
            RunTour(tour, f =>
            {
                steps.Add(f.Controls.OfType<Label>().Single(l => l.Text.StartsWith("Step ")).Text);
                backEnabled.Add(Btn(f, "Back").Enabled);
                framed.Add(tour.Frame.All(p => p.Visible));
                // Once the script is used up, End is clicked, so an extra step ends the tour
                // instead of hanging.
                Click(f, script.Count > 0 ? script.Dequeue() : "End");
            });

            // For "Next Next Back Next End": step 1, Next to 2, Next to 3, Back to 2, Next to 3,
            // then End there, giving 1 2 3 2 3.
            Assert.Equal(expected.Split(' ').Select(n => $"Step {n} of 3"), steps);
            Assert.Empty(script); // startHelp returned right after End, not before
            // Back is expected to be enabled on every step except step 1.
            Assert.Equal(steps.Select(s => s != "Step 1 of 3"), backEnabled);
            Assert.All(framed, Assert.True);
            Assert.All(tour.Frame, p => Assert.False(p.Visible));
        }

        [Fact]
        public void StartHelp_SkipsTheStepsItCannotShow_AndColoursAMenuItemPastASeparator()
        {
            var target = new Button { Text = "Go", Bounds = new Rectangle(20, 60, 100, 30) };
            using var tour = new Tour(new Rectangle(60, 60, 600, 400), target);
            var menu = tour.Form.Controls.OfType<MenuStrip>().Single();
            ((ToolStripMenuItem)menu.Items[0]).DropDownItems.Add(new ToolStripMenuItem("Open") { Name = "mnuOpen" });
            // The separator goes first, so File, whose drop-down holds mnuOpen, moves to index 1.
            menu.Items.Insert(0, new ToolStripSeparator());
            var context = new ContextMenuStrip { Items = { new ToolStripMenuItem("Copy") { Name = "mnuCopy" } } };
            // Drops the step Tour added for the button, so only the four steps below count.
            tour.Help.helpSteps.Clear();
            // Step 1 names an item of a context menu with no owner control and is expected to be
            // skipped.
            tour.Help.addHelpStep(context, "mnuCopy", "No owner control", 3, Color.Red);
            tour.Help.addHelpStep(target, "The button", 3, Color.Red);
            tour.Help.addHelpStep(menu, "mnuOpen", "The menu item", 3, Color.Red);
            // Step 4 names mnuPaste, which the context menu does not contain, so it is also
            // skipped.
            tour.Help.addHelpStep(context, target, "mnuPaste", "No such item", 3, Color.Red);
            var steps = new List<string>();
            // Every shown step is answered with Next.
            RunTour(tour, f => { steps.Add(f.Controls.OfType<Label>().Single(l => l.Text.StartsWith("Step ")).Text); Click(f, "Next"); });

            Assert.Equal(new[] { "Step 2 of 4", "Step 3 of 4" }, steps); // and Next past the last shown step ends the tour
        }

        /// <summary>Target rectangles (in the working area, in fractions of it): roomy, in the bottom-right corner,
        /// full height, full width.</summary>
        [Theory]
        [InlineData(0.05, 0.05, 0.1, 0.05)]
        [InlineData(0.85, 0.88, 0.1, 0.05)]
        [InlineData(0.3, 0.02, 0.1, 0.9)]
        [InlineData(0.02, 0.3, 0.95, 0.05)]
        public void CommentsForm_SitsBesideTheTargetInsideTheWorkingArea(double x, double y, double w, double h)
        {
            Rectangle wa = Screen.PrimaryScreen.WorkingArea;
            var target = new Button { Text = "Target" };
            // The form covers the whole working area, so the target can be placed anywhere in it.
            using var tour = new Tour(wa, target);
            // Fractions become screen pixels and then client coordinates. On a 1000 by 800 working
            // area, the second row gives a 100 by 40 target at 850, 704, near the bottom-right
            // corner.
            target.Bounds = tour.Form.RectangleToClient(new Rectangle(wa.Left + (int)(x * wa.Width), wa.Top + (int)(y * wa.Height),
                                                                      (int)(w * wa.Width), (int)(h * wa.Height)));
            // Back to screen coordinates through the parent, which are the same coordinates as the
            // CommentsForm Bounds it is compared with.
            Rectangle targetRect = target.Parent.RectangleToScreen(target.Bounds);

            Rectangle shown = Rectangle.Empty;
            // Records where the first CommentsForm was shown, then ends the tour at once.
            RunTour(tour, f => { shown = f.Bounds; Click(f, "End"); });

            Assert.False(shown.IsEmpty, "no CommentsForm was shown");
            Assert.False(shown.IntersectsWith(targetRect), $"{shown} covers the target {targetRect}");
            Assert.True(wa.Contains(shown), $"{shown} is outside the working area {wa}");
        }
    }
}
