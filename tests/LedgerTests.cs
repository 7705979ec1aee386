/*
 * Drives Form1 end to end through reflection: each test writes the settings and profile files,
 * starts the form, then triggers menu items, grid edits and mouse events while an Answer scope
 * replies to the message boxes, text prompts, file dialogs and other modal forms that appear.
 * Private fields and methods are read, written and invoked by name through the Field, Get, Set and
 * Call helpers. Started forms are kept in a list so Dispose can stop their timers and close them
 * without prompts. The last group calls the grid, CSV, encryption and header-date rules directly,
 * mostly on a form that is never shown.
 */
using System.Data;
using System.Drawing.Imaging;
using System.Reflection;
using System.Runtime.ExceptionServices;
using DataExportImport.Core;
using Encry;
using Finance.Core;
using Xunit;

namespace NetWorthLedger.Tests
{
    /// <summary>
    /// Issue #4: the main program's jobs through Form1 as Program builds it (real grid, real file
    /// code, dialogs answered), then the rules under them.
    /// </summary>
    public class LedgerTests : IDisposable
    {
        /// <summary>
        /// Instance and static, public and non-public together, so one lookup finds private
        /// designer fields, protected On* handlers and static helpers alike.
        /// </summary>
        const BindingFlags All = BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance | BindingFlags.Static;
        /// <summary>
        /// The settings path is built by plain string concatenation rather than Path.Combine, the
        /// same way Start builds the profile path, so both depend on the folder string as AppPaths
        /// returns it.
        /// </summary>
        static readonly string AppDir = AppPaths.GetAppDataFolder(), Sett = AppDir + "FT.sett";
        /// <summary>
        /// The example table shipped in the tables folder; several tests expect it to hold 7
        /// accounts and 8 snapshot dates.
        /// </summary>
        static readonly string Example = Path.Combine(AppPaths.GetTablesFolder(), "Example0.csv");
        /// <summary>
        /// Six CRLF-separated profile lines in the order Start_Restores checks them: age, monthly
        /// income, fixed expenses, dependents, then two flags that drive the report checkbox and
        /// protection, both false here.
        /// </summary>
        const string NoProfile = "30\r\n0\r\n0\r\n0\r\nfalse\r\nfalse";
        /// <summary>
        /// A fresh folder per test instance, so saved files from one test never satisfy another
        /// test's Directory.GetFiles or File.ReadAllLines checks.
        /// </summary>
        readonly string dir = Path.Combine(TestHome.Root, "t" + Guid.NewGuid().ToString("N"));
        readonly List<Form1> forms = new();
        /// <summary>
        /// Snapshot of the forms already open when the test class is built; Dispose compares
        /// against it so that it only disposes forms this test opened.
        /// </summary>
        readonly HashSet<Form> before = new(Application.OpenForms.Cast<Form>());

        public LedgerTests() => Directory.CreateDirectory(dir);

        public void Dispose()
        {
            foreach (var f in forms)
            {
                // Timers are stopped first so no tick runs against a form that is being closed and
                // disposed.
                Get<System.Windows.Forms.Timer>(f, "timer1").Stop();
                Get<System.Windows.Forms.Timer>(f, "timer2").Stop();
                // Set before Close because closing a form with unsaved changes raises message
                // boxes, and no Answer scope is active here to reply to them.
                Set(f, "bCloseNoWarning", true);
                f.Close();
                f.Dispose();
            }
            // Disposes leftovers such as RtfForm windows or dialogs the test opened; ToArray
            // copies the list first because disposing a form removes it from Application.OpenForms
            // during the loop.
            foreach (Form f in Application.OpenForms.Cast<Form>().Where(f => !before.Contains(f)).ToArray()) f.Dispose();
        }

        // ---------------- helpers ----------------

        static FieldInfo Field(Type? t, string name) =>
            t == null ? throw new MissingFieldException(name) : t.GetField(name, All) ?? Field(t.BaseType, name);
        /// <summary>
        /// The null-forgiving cast means a missing value for a value-type T throws at the cast
        /// rather than returning a default.
        /// </summary>
        static T Get<T>(object o, string name) => (T)Field(o.GetType(), name).GetValue(o)!;
        static void Set(object o, string name, object v) => Field(o.GetType(), name).SetValue(o, v);

        static object? Call(object o, string name, params object[] args)
        {
            // A Type argument selects a static method and invokes it with a null target. A name
            // with no match makes the ! dereference throw, and an overloaded name makes GetMethod
            // throw AmbiguousMatchException.
            try { return (o as Type ?? o.GetType()).GetMethod(name, All)!.Invoke(o is Type ? null : o, args); }
            catch (TargetInvocationException e) { ExceptionDispatchInfo.Capture(e.InnerException!).Throw(); throw; }
        }

        /// <summary>Raises a control's event as the user would (OnClick, OnMouseDown, ...).</summary>
        static void Raise(Control c, string on, EventArgs e) => typeof(Control).GetMethod(on, All, null, new[] { e.GetType() }, null)!.Invoke(c, new object[] { e });

        /// <summary>
        /// PerformClick goes through the item's normal click path, so a disabled item does nothing,
        /// just as for a user.
        /// </summary>
        static void Click(Form1 f, string item) => Get<ToolStripMenuItem>(f, item).PerformClick();
        static DataGridView Grid(Form1 f) => Get<DataGridView>(f, "dgv1");
        static DataGridView Report(Form1 f) => Get<DataGridView>(f, "dgvr");
        /// <summary>
        /// Leaves out the placeholder row the grid shows for user additions, so the count is real
        /// data rows only.
        /// </summary>
        static int Count(DataGridView g) => g.Rows.Cast<DataGridViewRow>().Count(r => !r.IsNewRow);
        static double Cell(DataGridView g, int r, int c) => Convert.ToDouble(g.Rows[r].Cells[c].Value);

        /// <summary>Writes the settings (none when lastTable is null) and the profile, then starts Form1 as Program does.</summary>
        Form1 Start(string? lastTable = "", string profile = NoProfile, int language = 0, int tab = 0, bool keepSettings = false, bool show = true)
        {
            // The app data folder may not exist on a clean machine, and File.WriteAllText fails on
            // a missing directory.
            Directory.CreateDirectory(AppDir);
            // keepSettings reuses whatever the previous form wrote on close, which is how the
            // restart tests check that the last table and the welcome choice persist.
            if (!keepSettings)
            {
                // With no settings file at all the form starts as a first run; the welcome tests
                // rely on this.
                if (lastTable == null) File.Delete(Sett);
                else File.WriteAllText(Sett, $"SplitterDistance1=0.5\r\nSplitterDistance2=0.5\r\nlanguage={language}\r\ntabindex={tab}\r\nlastTable={lastTable}");
                File.WriteAllText(AppDir + "userprofile.txt", profile);
            }
            // Each form is recorded before it is shown, so Dispose still cleans it up if the
            // startup assertion below fails.
            var f = new Form1("");
            forms.Add(f);
            // Tests that only call rules directly pass show: false, so the timers never run and no
            // welcome or reopen happens.
            if (show)
            {
                f.Show();
                // Started: timer1 has reopened the last table or shown the welcome.
                Assert.True(Pump.Until(() => f.Visible && Get<int>(f, "tick1") > 0, 10));
            }
            return f;
        }

        /// <summary>
        /// Answers message boxes with msg (Yes by default), GetString with text, the form's file
        /// dialogs with file, and other modal forms with other. Actions run after the tick that
        /// found the form, so message boxes they raise are answered too.
        /// </summary>
        static Dialogs Answer(Form1? f, string? file = null, string? text = null, Func<string, DialogResult>? msg = null, Func<Form, bool>? other = null) =>
            new Dialogs(msg ?? (_ => DialogResult.Yes), d =>
            {
                if (d is GetString g && text != null)
                    return Later(d, () => { g.Controls.OfType<TextBox>().Single().Text = text; g.AcceptButton.PerformClick(); });
                // Both dialogs are checked because Save as and Open use different ones; the match
                // is made on the dialog's internal form field, not on the title.
                foreach (string name in new[] { "openFileDialog1", "saveFileDialog1" })
                {
                    // With no form or no file, both names yield null, so Answer(null, ...) in the
                    // welcome tests never touches file dialog fields.
                    var fd = f == null || file == null ? null : Get<FileDialog>(f, name);
                    if (fd != null && ReferenceEquals(Get<Form>(fd, "form"), d))
                        return Later(d, () => { Get<ComboBox>(fd, "fileNameComboBox").Text = file!; Get<Button>(fd, "openSaveButton").PerformClick(); });
                }
                // False tells the Dialogs scope that this handler did not take the form, as the
                // welcome tests do when they only record what appeared.
                return other?.Invoke(d) ?? false;
            });

        static bool Later(Form d, Action a)
        {
            // BeginInvoke queues the action on the dialog's message loop, so it runs only once the
            // modal loop is pumping, and this method can return at once.
            d.BeginInvoke(new Action(() =>
            {
                a();
                // Setting a DialogResult ends a modal ShowDialog, so a test whose action failed to
                // close the dialog fails on its assertions instead of hanging.
                if (d.Visible && d.DialogResult == DialogResult.None) d.DialogResult = DialogResult.Cancel; // never leave it open
            }));
            return true;
        }

        static void LoadExample(Form1 f)
        {
            using (Answer(f)) Click(f, "loadAnExampleToolStripMenuItem");
            // The example holds seven accounts; every later step that uses fixed row numbers (row
            // 2 Hysa-Online, row 5 Crd-Visa, row 6 Lns-Car) depends on this order.
            Assert.Equal(7, Count(Grid(f)));
        }

        static byte[] Pixels(Image? img)
        {
            Assert.NotNull(img);
            using var ms = new MemoryStream();
            // Encoding as BMP gives an uncompressed byte array, so two images compare equal
            // exactly when their pixels and size match.
            img!.Save(ms, ImageFormat.Bmp);
            return ms.ToArray();
        }

        // ---------------- jobs ----------------

        [Fact]
        public void Start_RestoresSettingsAndProfile_AndAFirstStartShowsTheWelcome()
        {
            // Profile values 42, 1234.5, 800, 2, true, true map in order to age, income, fixed
            // expenses, dependents and the two flags checked below; language 1 is Spanish and tab
            // 1 is the second page.
            var f = Start(profile: "42\r\n1234.5\r\n800\r\n2\r\ntrue\r\ntrue", language: 1, tab: 1);
            Assert.Equal(1, f.language);
            Assert.True(Get<ToolStripMenuItem>(f, "españolToolStripMenuItem").Checked);
            Assert.Equal(1, Get<TabControl>(f, "tabControl1").SelectedIndex);
            // Income and expenses come back formatted as currency with two decimals, while age and
            // dependents stay plain text.
            Assert.Equal(new[] { "42", "$1234.50", "$800.00", "2" },
                new[] { "txt_age", "txt_mon_income", "txt_fix_expens", "txt_num_dependents" }.Select(n => Get<TextBox>(f, n).Text));
            Assert.True(Get<CheckBox>(f, "chk_use_for_rep").Checked);
            Assert.True(f.bProtected);
            Assert.True(Get<ToolStripMenuItem>(f, "protectedToolStripMenuItem").Checked);
            Assert.True(Get<Panel>(f, "panel7").Visible);

            Form? welcome = null;
            // The handler only records the first Introduction form it sees and returns false,
            // leaving the dialog to the scope's default handling.
            using (Answer(null, other: d => { welcome ??= d as Introduction; return false; }))
            {
                // Passing null deletes the settings file, which makes this second form a first
                // start.
                Start(lastTable: null);
                Assert.True(Pump.Until(() => welcome != null, 10), "a first start shows no welcome");
            }
        }

        [Fact]
        public void NewTable_SavedAsCsv_ClosesAndReopensTheSame()
        {
            var f = Start();
            var g = Grid(f);
            // The sign cell is left empty; saving fills it from the prefix, so the CSV shows + for
            // Chk and - for Crd.
            g.Rows.Add("Chk-Main", "", "0");
            g.Rows.Add("Crd-Visa", "", "19.9");
            // The new column's header is built from the current time, so it is read back rather
            // than written as a constant.
            f.insertColumnAtTheEnd();
            string header = g.Columns[3].HeaderText;
            g.Rows[0].Cells[3].Value = 1000.0;
            g.Rows[1].Cells[3].Value = 250.5;

            string path = Path.Combine(dir, "new.csv");
            using (var d = Answer(f, file: path))
            {
                Click(f, "saveAsToolStripMenuItem");
                // The first message is the unprotected-save prompt, answered Yes by the default
                // handler; the second confirms the write.
                Assert.Equal(new[] { "Do you want to save unprotected file?", "File new.csv was successfully saved." }, d.Messages);
            }
            // Balances are written without trailing zeros: 1000.0 becomes 1000 and 250.5 stays
            // 250.5.
            Assert.Equal(new[] { "Accounts,+/-,Rate(%)," + header, "Chk-Main,+,0,1000", "Crd-Visa,-,19.9,250.5" }, File.ReadAllLines(path));

            using (var d = Answer(f, msg: _ => DialogResult.Cancel))
            {
                Click(f, "closeToolStripMenuItem");
                Assert.Empty(d.Messages); // just saved: no save prompt
            }
            // Closing empties the rows but keeps the three fixed columns Accounts, +/- and
            // Rate(%).
            Assert.Equal((0, 3), (Count(g), g.Columns.Count));

            using (Answer(f, file: path)) Click(f, "openToolStripMenuItem");
            // After reopening, the name, sign and rate come back as strings while the balance
            // comes back as a double.
            Assert.Equal(new object[] { "Chk-Main", "+", "0", 1000.0 }, g.Rows[0].Cells.Cast<DataGridViewCell>().Select(c => c.Value));
            Assert.Equal(new object[] { "Crd-Visa", "-", "19.9", 250.5 }, g.Rows[1].Cells.Cast<DataGridViewCell>().Select(c => c.Value));
            Assert.Equal(header, g.Columns[3].HeaderText);
            // Net worth for the only date: 1000 for the Chk asset minus 250.5 for the Crd debt
            // equals 749.5.
            Assert.Equal(749.5, Cell(Report(f), 0, 1), 6);
            // The window title ends with "/ " and the file name of the active table.
            Assert.EndsWith("/ new.csv", f.Text);
            using (var d = Answer(f, msg: _ => DialogResult.Cancel))
            {
                Click(f, "closeToolStripMenuItem");
                Assert.Empty(d.Messages); // just opened: nothing to save
            }
        }

        [Fact]
        public void Example_FillsGridAndReport_WithAdvisorCommentsInEnglishAndSpanish()
        {
            var f = Start();
            LoadExample(f);
            var g = Grid(f);
            // Three fixed columns plus eight date columns, matching the eight report rows below.
            Assert.Equal(11, g.Columns.Count);
            Assert.Equal(new[] { "Chk-Main", "Sav-Emergency", "Hysa-Online", "Inv-Brokerage", "Ret-401k", "Crd-Visa", "Lns-Car" },
                g.Rows.Cast<DataGridViewRow>().Where(r => !r.IsNewRow).Select(r => r.Cells[0].Value));
            Assert.Null(g.Rows[2].Cells[3].Value); // Hysa-Online has no January balance

            // Net worth per date: assets minus debts, a missing balance counts as none.
            var r = Report(f);
            Assert.Equal(8, Count(r));
            // The report's first column holds each snapshot date formatted with "g" in the current
            // culture, so the expectation is formatted the same way.
            Assert.Equal(new DateTime(2025, 1, 31, 18, 0, 0).ToString("g"), r.Rows[0].Cells[0].Value);
            Assert.Equal(new[] { 48799.65, 50049.85 }, new[] { Cell(r, 0, 1), Cell(r, 1, 1) }.Select(v => Math.Round(v, 2)));
            Assert.Equal(64635.05, Cell(r, 7, 1), 6);
            // Column 2 is the change from the previous date: 0 on the first row, then 50049.85
            // minus 48799.65 equals 1250.20.
            Assert.Equal(new[] { 0, 1250.20 }, new[] { Cell(r, 0, 2), Cell(r, 1, 2) }.Select(v => Math.Round(v, 2)));
            // The form's balance array holds the same values as the report's net worth column, row
            // by row.
            Assert.Equal(r.Rows.Cast<DataGridViewRow>().Where(x => !x.IsNewRow).Select(x => Convert.ToDouble(x.Cells[1].Value)), f.balance);

            var advisor = Get<RichTextBox>(f, "rtxtAdvisor");
            Assert.Contains("Net worth", advisor.Text);
            // Switching language rewrites the advisor text in place instead of appending to it,
            // which is why the English phrase must be gone.
            f.setLanguage(1);
            Assert.Contains("Patrimonio neto", advisor.Text);
            Assert.DoesNotContain("Net worth", advisor.Text);

            // Double-clicking the comments opens them in a window of their own.
            Raise(advisor, "OnDoubleClick", EventArgs.Empty);
            // Single fails if the double-click opened no window or more than one.
            var shown = Get<RichTextBox>(Application.OpenForms.OfType<RtfForm>().Single(), "rtxt1");
            Assert.Equal(advisor.Text, shown.Text);
            Assert.Contains("•", shown.Text);
            shown.Select(0, 1);
            Assert.Equal(Color.FromArgb(0, 0, 255), shown.SelectionColor); // the summary's blue
            // Each line is mapped to the index of its first occurrence in the full text, and the
            // check passes if the first character of at least one line is bold.
            Assert.Contains(shown.Lines.Select(l => shown.Text.IndexOf(l)), i => { shown.Select(i, 1); return shown.SelectionFont.Bold; });
        }

        [Fact]
        public void PartialReport_OnTwoRows_AndTheChartCursor()
        {
            var f = Start();
            LoadExample(f);
            var g = Grid(f);
            g.ClearSelection();
            // The partial report covers only the selected rows, here the first and sixth accounts.
            g.Rows[0].Selected = g.Rows[5].Selected = true; // Chk-Main and Crd-Visa
            using (Answer(f)) Click(f, "updateReportToolStripMenuItem");
            // Only two accounts count now, so the first two net worth values are 1399.65 and
            // 859.85 instead of the whole table's totals.
            Assert.Equal(new[] { 1399.65, 859.85 }, new[] { Cell(Report(f), 0, 1), Cell(Report(f), 1, 1) }.Select(v => Math.Round(v, 2)));

            var pb = Get<PictureBox>(f, "pictureBox1");
            byte[] plain = Pixels(pb.Image);
            // A left press at x stores that x as the cursor position and draws the cursor, so the
            // image bytes change.
            Raise(pb, "OnMouseDown", new MouseEventArgs(MouseButtons.Left, 1, pb.Width / 2, 20, 0));
            Assert.Equal(pb.Width / 2, Get<int>(f, "xDateTime"));
            byte[] atHalf = Pixels(pb.Image);
            Assert.NotEqual(plain, atHalf);
            Raise(pb, "OnMouseMove", new MouseEventArgs(MouseButtons.None, 0, pb.Width / 4, 20, 0));
            // A move without a pressed button leaves the cursor where the press put it.
            Assert.Equal(pb.Width / 2, Get<int>(f, "xDateTime")); // no button: the cursor stays
            Raise(pb, "OnMouseMove", new MouseEventArgs(MouseButtons.Left, 0, pb.Width / 4, 20, 0));
            Assert.Equal(pb.Width / 4, Get<int>(f, "xDateTime"));
            Assert.NotEqual(atHalf, Pixels(pb.Image));
            Raise(pb, "OnMouseUp", new MouseEventArgs(MouseButtons.Left, 1, pb.Width / 4, 20, 0));
            // On release the position goes back to -1, and the image matches the one taken before
            // the press byte for byte, so the chart is redrawn with no trace of the cursor.
            Assert.Equal(-1, Get<int>(f, "xDateTime"));
            Assert.Equal(plain, Pixels(pb.Image));
        }

        [Fact]
        public void ProtectedSave_ReopensWithTheRightPasswordOnly()
        {
            var f = Start();
            LoadExample(f);
            // Balances of the last date column (index 10) are kept to compare after the encrypted
            // round trip.
            var expected = Grid(f).Rows.Cast<DataGridViewRow>().Where(r => !r.IsNewRow).Select(r => Cell(Grid(f), r.Index, 10)).ToList();
            // The menu item toggles protection; the form starts unprotected, so one click turns it
            // on and shows the password panel.
            Click(f, "protectedToolStripMenuItem");
            Assert.True(f.bProtected && Get<Panel>(f, "panel7").Visible);
            var pw = Get<TextBox>(f, "txtpw");
            pw.Text = "s3cret";

            string path = Path.Combine(dir, "mine.nwl");
            using (var d = Answer(f, file: path))
            {
                Click(f, "saveAsToolStripMenuItem");
                // A protected save shows a single notice and no unprotected-save prompt.
                Assert.StartsWith("You are about to save the table protected", Assert.Single(d.Messages));
            }
            // The file starts with the helper's header bytes, which contentType later uses to
            // recognise a protected ledger.
            Assert.Equal(AesEncryptionHelper.Header, File.ReadAllBytes(path).Take(AesEncryptionHelper.Header.Length));
            Assert.EndsWith("/ mine.nwl", f.Text); // the saved file is the active table, as after a CSV Save as

            // Closing answers No to any prompt, so nothing is saved again before the file is
            // reopened.
            using (Answer(f, file: path, msg: _ => DialogResult.No)) Click(f, "closeToolStripMenuItem");
            using (var d = Answer(f, file: path, msg: _ => DialogResult.No))
            {
                Click(f, "openToolStripMenuItem");
                Assert.Empty(d.Messages);
            }
            Assert.Equal(7, Count(Grid(f)));
            // Every balance of the last date survives encryption unchanged, and the report's last
            // net worth matches the example's.
            Assert.Equal(expected, Grid(f).Rows.Cast<DataGridViewRow>().Where(r => !r.IsNewRow).Select(r => Cell(Grid(f), r.Index, 10)));
            Assert.Equal(64635.05, Cell(Report(f), 7, 1), 6);

            pw.Text = "wrong";
            using (var d = Answer(f, file: path, msg: _ => DialogResult.No))
            {
                Click(f, "openToolStripMenuItem"); // no save prompt: the open table is unchanged
                // Opening with a different password reports one message and no save prompt,
                // because the table shown was not changed.
                Assert.Equal("Wrong password", Assert.Single(d.Messages));
            }
        }

        [Fact]
        public void AddSnapshot_AddsAColumnAndAReportRow_AndRefusesNonNumbers()
        {
            var f = Start();
            LoadExample(f);
            // One value per account in grid order; the sixth entry goes to Crd-Visa.
            string[] values = { "3600", "9500", "5100", "14000", "46500", "abc", "12000" };
            using (var d = Answer(f, other: ns => ns is NewSnapshot && Later(ns, () => Fill(ns, values))))
            {
                Click(f, "addToolStripMenuItem");
                // A single non-number rejects the whole snapshot, so the grid keeps 11 columns and
                // the report 8 rows.
                Assert.Equal("Non-numeric values found.", Assert.Single(d.Messages));
            }
            Assert.Equal((11, 8), (Grid(f).Columns.Count, Count(Report(f))));

            values[5] = "1500";
            // Answer scopes are rebuilt because each one closes its handlers when disposed.
            using (Answer(f, other: ns => ns is NewSnapshot && Later(ns, () => Fill(ns, values)))) Click(f, "addToolStripMenuItem");
            Assert.Equal((12, 9), (Grid(f).Columns.Count, Count(Report(f))));
            Assert.Equal(11, Grid(f).Columns[11].DisplayIndex); // shown last, where it is saved
            // Rows 5 and 6 are debts, so they are subtracted: 3600+9500+5100+14000+46500 is 78700,
            // minus 1500 and 12000 gives 65200.
            Assert.Equal(3600 + 9500 + 5100 + 14000 + 46500 - 1500 - 12000, Cell(Report(f), 8, 1), 6);
            // The grid stores the debt as entered, as a positive number; the sign is applied only
            // when totals are computed.
            Assert.Equal(1500.0, Cell(Grid(f), 5, 11));

            static void Fill(Form ns, string[] values)
            {
                var sg = Get<DataGridView>(ns, "dgv1");
                // Values are entered as strings; the dialog parses them when OK is pressed.
                for (int i = 0; i < values.Length; i++) sg.Rows[i].Cells[3].Value = values[i];
                Get<Button>(ns, "btnOK").PerformClick();
            }
        }

        [Fact]
        public void InsertAColumn_ChangeItsDate_ThenDeleteAColumnAndARow()
        {
            var f = Start();
            LoadExample(f);
            var g = Grid(f);
            // The new column is inserted at the current cell's column index, here 5.
            g.CurrentCell = g.Rows[0].Cells[5];
            using (Answer(f, text: "2025-03-15 12:00")) Click(f, "insertAColumnToolStripMenuItem");
            // Headers follow the pattern MonDD_yy_HHmm, so 2025-03-15 12:00 becomes Mar15_25_1200.
            Assert.Equal((12, "Mar15_25_1200"), (g.Columns.Count, g.Columns[5].HeaderText));
            for (int r = 0; r < 7; r++) g.Rows[r].Cells[5].Value = 100.0;

            g.CurrentCell = g.Rows[0].Cells[5];
            using (var d = Answer(f, text: "2025-01-31 18:00"))
            {
                // Jan 31 2025 18:00 is already the example's first date column, so the change is
                // refused.
                Click(f, "modifyTheDateOfAColumnToolStripMenuItem");
                Assert.Equal("Columns with the same data and time are not allowed", Assert.Single(d.Messages));
            }
            Assert.Equal("Mar15_25_1200", g.Columns[5].HeaderText); // the refused date is not kept

            using (Answer(f, text: "2025-02-10 09:30")) Click(f, "modifyTheDateOfAColumnToolStripMenuItem");
            Assert.Equal("Feb10_25_0930", g.Columns[5].HeaderText);
            Assert.Equal(9, Count(Report(f)));
            // With 100 in every row of the new column, five assets minus two debts gives 300. The
            // date now sits second, so it is report row 1.
            Assert.Equal(300.0, Cell(Report(f), 1, 1), 6); // the report follows the dates, not the columns

            g.ClearSelection();
            // CurrentCell without a row selection tells the delete command which column to remove.
            g.CurrentCell = g.Rows[0].Cells[5];
            using (var d = Answer(f))
            {
                Click(f, "selectedColumnToolStripMenuItem");
                Assert.Equal("Are you absolutely sure you want to delete selected columns?", Assert.Single(d.Messages));
            }
            Assert.Equal((11, 8), (g.Columns.Count, Count(Report(f))));

            g.ClearSelection();
            g.Rows[6].Selected = true; // Lns-Car
            using (Answer(f)) Click(f, "selectedRowToolStripMenuItem");
            Assert.Equal(6, Count(g));
            // Removing the Lns-Car debt raises the first net worth by that account's January
            // balance of 14200.
            Assert.Equal(48799.65 + 14200, Cell(Report(f), 0, 1), 6);
        }

        [Fact]
        public void ProfilePanel_AsksItsValues_AndRefusesANonNumber()
        {
            var f = Start();
            Click(f, "userProfileToolStripMenuItem");
            var panel = Get<Panel>(f, "panel10");
            Assert.True(panel.Visible);
            // The panel opens at a fixed width of 155.
            Assert.Equal(155, panel.Width);

            TextBox age = Get<TextBox>(f, "txt_age"), income = Get<TextBox>(f, "txt_mon_income");
            // Clicking a profile TextBox opens a GetString prompt; the answer is formatted and
            // stored in the box.
            using (Answer(f, text: "37")) Raise(age, "OnClick", EventArgs.Empty);
            using (Answer(f, text: "1234.5")) Raise(income, "OnClick", EventArgs.Empty);
            Assert.Equal(("37", "$1234.50"), (age.Text, income.Text));
            using (var d = Answer(f, text: "old"))
            {
                Raise(age, "OnClick", EventArgs.Empty);
                Assert.Equal("old is not a number.", Assert.Single(d.Messages));
            }
            // A refused value leaves the previous text in place.
            Assert.Equal("37", age.Text);
        }

        [Fact]
        public void CloseWithUnsavedChanges_AsksToSave_AndTheNextStartReopensTheLastTable()
        {
            var f = Start();
            LoadExample(f);
            Grid(f).Rows[0].Cells[3].Value = 1.0;
            // With a password set, the Yes answer to the save prompt tries a protected save to a
            // .csv name, which the form refuses.
            Get<TextBox>(f, "txtpw").Text = "1234"; // Yes, but a protected save to the example's .csv is refused
            using (var d = Answer(f))
            {
                f.Close();
                // Last is used because the save prompt comes first and the refusal follows it.
                Assert.StartsWith("Protected file must be saved", d.Messages.Last());
            }
            Assert.True(f.Visible); // the change is not lost
            Get<TextBox>(f, "txtpw").Text = "";
            using (var d = Answer(f, msg: _ => DialogResult.No))
            {
                f.Close();
                Assert.Equal("Do you want to save active table?", Assert.Single(d.Messages));
            }
            // A No answer closes without saving, and the settings still record the table as the
            // last one open.
            Assert.False(f.Visible);
            // The trailing CRLF makes sure the stored path ends there and is not only a prefix of
            // a longer value.
            Assert.Contains("lastTable=" + Example + "\r\n", File.ReadAllText(Sett));

            var next = Start(keepSettings: true);
            Assert.Equal(7, Count(Grid(next))); // the last table is open again
            // 3250.40 is the example's original first balance, so the edit to 1.0 was discarded.
            Assert.Equal(3250.40, Cell(Grid(next), 0, 3)); // the change was not saved
            Assert.Equal(8, Count(Report(next)));
        }

        [Fact]
        public void Mistakes_UnknownPrefix_AndAnUnprotectedSaveToANwlName_AreRefused()
        {
            var f = Start();
            var g = Grid(f);
            g.Rows.Add("Foo-Bar", "", "0");
            f.insertColumnAtTheEnd();
            g.Rows[0].Cells[3].Value = 5.0;
            using (var d = Answer(f))
            {
                Click(f, "updateReportToolStripMenuItem");
                // The message gives the bad name and its zero-based row.
                Assert.Contains("Fix the name Foo-Bar, row 0", Assert.Single(d.Messages));
            }

            // The valid name lets the save reach the extension check instead of failing on the
            // name.
            g.Rows[0].Cells[0].Value = "Sav-Bar";
            string path = Path.Combine(dir, "plain.nwl");
            using (var d = Answer(f, file: path))
            {
                Click(f, "saveAsToolStripMenuItem");
                Assert.Equal("Unprotected file must be saved in a .csv file type and you are trying to save it as a .nwl file", d.Messages.Last());
            }
            // The refused save writes nothing to the test folder.
            Assert.Empty(Directory.GetFiles(dir));
        }

        // ---------------- issue #11 ----------------

        static void ClickHeader(DataGridView g, int c)
        {
            // Row index -1 gives the column header cell's rectangle.
            Rectangle r = g.GetCellDisplayRectangle(c, -1, false);
            var e = new MouseEventArgs(MouseButtons.Left, 1, r.X + r.Width / 2, r.Y + r.Height / 2, 0);
            // Down, up and click at the header's centre reproduce a real click, so the grid's own
            // handlers decide that a header was clicked.
            foreach (string on in new[] { "OnMouseDown", "OnMouseUp", "OnMouseClick" }) Raise(g, on, e);
        }

        [Fact]
        public void HeaderClick_SortsTheRowsByTheirBalances()
        {
            var f = Start();
            LoadExample(f);
            var g = Grid(f);
            // Column 10 is the last date; one click sorts the rows ascending by that balance.
            ClickHeader(g, 10);
            var balances = g.Rows.Cast<DataGridViewRow>().Where(r => !r.IsNewRow).Select(r => Cell(g, r.Index, 10)).ToList();
            Assert.Equal(balances.OrderBy(b => b), balances);
            // The report sorts the same way; column 2 holds the change from the previous date.
            ClickHeader(Report(f), 2);
            var trend = Report(f).Rows.Cast<DataGridViewRow>().Where(r => !r.IsNewRow).Select(r => Cell(Report(f), r.Index, 2)).ToList();
            Assert.Equal(trend.OrderBy(b => b), trend);
        }

        [Fact]
        public void InsertAColumn_EndsTheOpenEdit_AndTheColumnTakesAnEditedBalanceAndSaves()
        {
            var f = Start();
            LoadExample(f);
            var g = Grid(f);
            g.CurrentCell = g.Rows[0].Cells[4];
            // An open editor is left in place to show that inserting a column ends it first.
            g.BeginEdit(true);
            using (Answer(f, text: "2025-02-15 10:00")) Click(f, "insertAColumnToolStripMenuItem");
            Assert.False(g.IsCurrentCellInEditMode);

            g.CurrentCell = g.Rows[0].Cells[4];
            g.BeginEdit(true);
            // Column 4 is now the inserted column, since insertion takes the current cell's index.
            g.EditingControl.Text = "222";
            g.EndEdit();
            // An edit opened again and left unchanged must end cleanly and keep 222 as a double.
            g.BeginEdit(false); // opened again and left
            Assert.True(g.EndEdit());
            Assert.Equal(222.0, g.Rows[0].Cells[4].Value);
            using (var d = Answer(f, file: Path.Combine(dir, "ins.csv")))
            {
                Click(f, "saveAsToolStripMenuItem");
                // A successful save shows that the new column's edited value is written.
                Assert.Equal("File ins.csv was successfully saved.", d.Messages.Last());
            }
        }

        [Fact]
        public void AnEmptyCellLeftByItsEditor_SavesAsNoBalance()
        {
            var f = Start();
            LoadExample(f);
            var g = Grid(f);
            g.CurrentCell = g.Rows[2].Cells[3]; // Hysa-Online has no January balance
            // Opening and leaving the editor on an empty cell must not turn the cell into 0 or an
            // empty string that fails to save.
            g.BeginEdit(false);
            g.EndEdit();
            string path = Path.Combine(dir, "empty.csv");
            using (Answer(f, file: path)) Click(f, "saveAsToolStripMenuItem");
            Assert.StartsWith("Hysa-Online,+,4.2,,", File.ReadAllLines(path)[3]);
        }

        // ---------------- issue #10 ----------------

        [Fact]
        public void WelcomeLeftUnchecked_ComesBackAtTheNextStart_Checked_DoesNot()
        {
            int shown = 0;
            bool dontShow = false;
            // The using declaration keeps this scope active across all four starts below.
            using var d = Answer(null, other: w => w is Introduction && Later(w, () =>
            {
                shown++;
                // The check box holds the "don't show again" choice; leaving it unchecked lets the
                // welcome return at the next start.
                Get<CheckBox>(w, "checkBox1").Checked = dontShow;
                Get<RadioButton>(w, "rbDashboard").Checked = true;
                Get<Button>(w, "btnContinue").PerformClick();
            }));
            // The first start without settings shows the welcome (count 1); the next start reuses
            // those settings and shows it again (count 2).
            Start(lastTable: null).Close();
            Start(keepSettings: true).Close();
            Assert.Equal(2, shown);
            dontShow = true;
            Start(keepSettings: true).Close();
            // The third start shows the welcome once more (count 3) and saves the checked choice,
            // so this fourth start shows nothing.
            Start(keepSettings: true);
            Assert.Equal(3, shown);
        }

        [Fact]
        public void WelcomeFromTheMenu_StaysOpen_AfterATableWasUsed()
        {
            var f = Start(lastTable: Example);
            bool stayed = false;
            using (Answer(f, other: w => w is Introduction && Later(w, () =>
            {
                // The wait lets the dialog's own timer run once; the welcome opened from the menu
                // must stay visible afterwards.
                Pump.Until(() => !w.Visible, 1); // the dialog's own timer has run
                stayed = w.Visible;
                Get<Button>(w, "btnContinue").PerformClick();
            })))
                Click(f, "welcomeToolStripMenuItem");
            Assert.True(stayed);
        }

        [Fact]
        public void Start_ClosesTheSplashAndFadesIn_BeforeTheWelcomeOrThePasswordPrompt()
        {
            // A missing last table leads to the welcome; a .nwl last table leads to a password
            // prompt. Whichever modal appears first is recorded.
            foreach (string? last in new[] { null, Path.Combine(AppPaths.GetTablesFolder(), "1234.nwl") })
            {
                var seen = new List<(bool, double)>();
                // show: false lets the splash be created before the form is shown, as at real
                // startup.
                var f = Start(lastTable: last, show: false);
                using (Answer(f, other: w =>
                {
                    // Records whether a splash is still open and the form's opacity at the moment
                    // the first prompt appears.
                    if (w is Introduction || w is GetString) seen.Add((Application.OpenForms.OfType<SplashForm>().Any(), f.Opacity));
                    return false;
                }))
                {
                    new SplashForm(Screen.PrimaryScreen, f, new Point(10, 10), new Size(900, 600)).Show();
                    f.Show();
                    Assert.True(Pump.Until(() => seen.Count > 0, 10));
                }
                // The expectation is that the splash has closed and the form is fully opaque
                // before any prompt.
                Assert.Equal((false, 1.0), seen[0]);
            }
        }

        // ---------------- rules ----------------

        [Fact]
        public void CheckTable_AcceptsTheKnownPrefixesInAnyCase_SetsTheirSigns_AndRefusesOthers()
        {
            var f = Start(show: false);
            var g = Grid(f);
            var signs = new Dictionary<string, string>
            {
                ["chk1"] = "+", ["SAV-x"] = "+", ["Hysa-x"] = "+", ["hysA2"] = "+", ["Inv-x"] = "+", ["ret-x"] = "+", ["CRD-x"] = "-", ["Lns-x"] = "-",
            };
            // Every sign is set to "?" so the check must replace each one.
            foreach (string name in signs.Keys) g.Rows.Add(name, "?", "0");
            using (var d = Answer(f))
            {
                Assert.True((bool)Call(f, "checkTable")!);
                Assert.Empty(d.Messages);
            }
            // Prefixes match in any case and without a dash (chk1, hysA2); Crd and Lns get - while
            // all the others get +.
            Assert.Equal(signs.Values, g.Rows.Cast<DataGridViewRow>().Where(r => !r.IsNewRow).Select(r => (string)r.Cells[1].Value));

            foreach (var (name, message) in new[] { ("Hysx-1", "Fix the name Hysx-1"), ("Abc-1", "Fix the name Abc-1"), ("Chk", "greater than 3 characters"), ("", "cannot be empty") })
            {
                // Row 3 is replaced each time. The using declaration ends the scope at the end of
                // every iteration.
                g.Rows[3].Cells[0].Value = name;
                using var d = Answer(f);
                // Each bad name fails the check with a single message: unknown prefix, a name of
                // three characters or fewer, or an empty name.
                Assert.False((bool)Call(f, "checkTable")!);
                Assert.Contains(message, Assert.Single(d.Messages));
            }
        }

        [Fact]
        public void GridToLedgerAndBack_KeepsSignsRatesBalancesAndEmptyCells()
        {
            var f = Start(show: false);
            var g = Grid(f);
            foreach (string h in new[] { "Jan31_25_1800", "Feb28_25_0930" })
                g.Columns.Add(new DataGridViewTextBoxColumn { HeaderText = h, ValueType = typeof(double) });
            g.Rows.Add("Chk-Main", "+", "0", 100.5, 200.0);
            g.Rows.Add("Hysa-1", "+", "4.25", null, 50.0);
            // The rate is entered with a percent sign; the rebuilt grid shows 19.9 without it.
            g.Rows.Add("Crd-Visa", "-", "19.9%", 30.0, null);

            FC fc = f.BuildFCFromGrid(g);
            Assert.Equal(new[] { new DateTime(2025, 1, 31, 18, 0, 0), new DateTime(2025, 2, 28, 9, 30, 0) }, fc.SnapshotDates);
            Assert.Equal(new[] { (EntityType.Asset, 0m), (EntityType.Asset, 4.25m), (EntityType.Liability, 19.9m) }, fc.Entities.Select(e => (e.Type, e.InterestRate)));
            // Expected total for the first date: Chk-Main 100.5 minus Crd-Visa 30; Hysa-1's empty
            // cell adds nothing, giving 70.5.
            Assert.Equal(70.5m, fc.GetTotal(fc.SnapshotDates[0]));
            Assert.Throws<InvalidOperationException>(() => fc.GetBalance(fc.SnapshotDates[0], "Hysa-1"));
            // The index list limits the build to rows 0 and 1, so only Chk-Main's 100.5 remains.
            Assert.Equal(100.5m, f.BuildFCFromGrid(g, new[] { 0, 1 }).GetTotal(fc.SnapshotDates[0]));

            f.BuildGridFromFC(g, fc);
            Assert.Equal(new[] { "Accounts", "+/-", "Rate(%)", "Jan31_25_1800", "Feb28_25_0930" }, g.Columns.Cast<DataGridViewColumn>().Select(c => c.HeaderText));
            Assert.Equal(new object?[] { "Chk-Main", "+", "0", 100.5, 200.0 }, g.Rows[0].Cells.Cast<DataGridViewCell>().Select(c => c.Value));
            Assert.Equal(new object?[] { "Hysa-1", "+", "4.25", null, 50.0 }, g.Rows[1].Cells.Cast<DataGridViewCell>().Select(c => c.Value));
            // Empty cells come back as null rather than 0, and the rate string loses its percent
            // sign.
            Assert.Equal(new object?[] { "Crd-Visa", "-", "19.9", 30.0, null }, g.Rows[2].Cells.Cast<DataGridViewCell>().Select(c => c.Value));
        }

        [Fact]
        public void ContentType_TellsThisCsvLayout_AProtectedLedger_AndAnythingElse()
        {
            var f = Start(show: false);
            string other = Path.Combine(dir, "other.csv"), nwl = Path.Combine(dir, "x.nwl"), text = Path.Combine(dir, "x.txt");
            File.WriteAllText(other, "Name,Sign,Rate\r\nChk-1,+,0\r\n");
            File.WriteAllText(text, "NWLAES");
            // A protected ledger written with the library's own saver, so the check uses the real
            // file layout.
            LedgerFileSaver.Save(nwl, FCSerializer.SerializeLedger(FCSerializer.ToDto(new FC())), "pw");
            Assert.Equal(new[] { 0, 1, -1, -1, -1 },
                new[] { Example, nwl, other, text, Path.Combine(dir, "missing.csv") }.Select(p => (int)Call(f, "contentType", p)!));
        }

        [Fact]
        public void Csv_ExportThenImport_KeepsCommasQuotesLineBreaksAndEmptyCells()
        {
            var t = new DataTable();
            foreach (string c in new[] { "Accounts", "Note, \"quoted\"", "Jan31_25_1800" }) t.Columns.Add(c);
            t.Rows.Add("Chk, main", "say \"hi\"\r\nsecond line", "12.5");
            t.Rows.Add(DBNull.Value, "", "\"");
            t.Rows.Add("Sav-1", "line\nbreak", DBNull.Value);
            string path = Path.Combine(dir, "q.csv");

            // The true flag makes the export write a header line and the import read one.
            CsvExporter.Export(t, path, true, ',');
            DataTable back = CsvImporter.Import(path, true, ',');

            Assert.Equal(t.Columns.Cast<DataColumn>().Select(c => c.ColumnName), back.Columns.Cast<DataColumn>().Select(c => c.ColumnName));
            Assert.Equal(3, back.Rows.Count);
            // Commas, doubled quotes and CRLF inside quoted fields come back exactly.
            Assert.Equal(new object[] { "Chk, main", "say \"hi\"\r\nsecond line", "12.5" }, back.Rows[0].ItemArray);
            Assert.Equal(new object[] { DBNull.Value, DBNull.Value, "\"" }, back.Rows[1].ItemArray); // "" comes back empty
            // A lone LF inside a field is kept as is, and a DBNull cell comes back as DBNull.
            Assert.Equal(new object[] { "Sav-1", "line\nbreak", DBNull.Value }, back.Rows[2].ItemArray);
        }

        [Fact]
        public void Encryption_RoundTrips_AndAWrongPasswordIsReported()
        {
            byte[] plain = FCSerializer.SerializeLedger(FCSerializer.ToDto(new FC()));
            // Non-ASCII characters test how the password is turned into bytes.
            byte[] data = AesEncryptionHelper.Encrypt(plain, "pässwörd");
            Assert.NotEqual(data, AesEncryptionHelper.Encrypt(plain, "pässwörd")); // fresh salt and IV
            Assert.Equal(plain, AesEncryptionHelper.Decrypt(data, "pässwörd", out string error));
            Assert.Equal("", error);
            // Data without the header is rejected before any decryption and returns an empty
            // array.
            Assert.Empty(AesEncryptionHelper.Decrypt(plain, "pässwörd", out error));
            Assert.Equal("The file is not a protected Net Worth Ledger file.", error);

            // One changed letter case is enough to fail, so the password is case sensitive.
            Assert.Empty(AesEncryptionHelper.Decrypt(data, "Pässwörd", out error));
            Assert.Equal("Wrong password or damaged file.", error);
        }

        [Fact]
        public void HeaderDates_ReadBackAsWritten()
        {
            var f = Start(show: false);
            // DateFromHeader is static, so the Type is passed and Call invokes it with no target.
            DateTime Read(string h) => (DateTime)Call(typeof(Form1), "DateFromHeader", h)!;
            string Write(DateTime d) => (string)Call(f, "HeaderFromDate", d)!;
            // Headers keep only minutes, so times are truncated before comparing.
            DateTime Minute(DateTime d) => new(d.Year, d.Month, d.Day, d.Hour, d.Minute, 0);

            DateTime before = Minute(DateTime.Now);
            DateTime now = Read((string)Call(f, "getStringNow")!);
            // The current-time header must fall between the minute before and the minute after the
            // call.
            Assert.InRange(now, before, Minute(DateTime.Now));

            // Day, hour and minute are zero padded to two digits.
            Assert.Equal("Jan05_25_0703", Write(new DateTime(2025, 1, 5, 7, 3, 0)));
            for (int m = 1; m <= 12; m++)
                Assert.Equal(new DateTime(2026, m, 28, 23, 59, 0), Read(Write(new DateTime(2026, m, 28, 23, 59, 0))));
            Assert.Equal(new DateTime(2031, 3, 1, 8, 0, 0), Read(Write(new DateTime(2031, 3, 1, 8, 0, 0)))); // yy is 20yy
            // A header that is not a date throws, and Call rethrows the original FormatException.
            Assert.Throws<FormatException>(() => Read("Total"));
        }
    }
}
