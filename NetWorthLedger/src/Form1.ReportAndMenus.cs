/*
 * Turns the ledger grid dgv1 into the FC model and back, builds the report, charts and advisor
 * text from it, and handles the data, profile, AI and help commands of the main window.
 * BuildFCFromGrid reads one entity per row and one snapshot per balance column, dated by its
 * header, so HeaderFromDate and DateFromHeader must keep the same format. UpdateReport rebuilds fc
 * and fills the parallel lists dates, dateTexts, dateMinutes, balance and incre, which dgvr and
 * PaintCharts both read by index. UpdateReport, the startup timer and the online advice handler
 * catch errors and show them with messerror.
 */
using Finance.Advisor;
using Finance.Core;
using HelpControl;
using Ollama.Core;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.Json;
using System.Threading;
using System.Windows.Forms;

namespace NetWorthLedger
{
    public partial class Form1 : Form
    {
        /// <summary>
        /// Toggled by Ctrl+left click. A plain press on the label or the box shows the password
        /// only while the button is held, and releasing returns to this state.
        /// </summary>
        private bool bShowPw = false;       // Ctrl + left click on the password box toggles it

        #region Ledger and grid

        /// <summary>
        /// One entity per data row (column 0 name, column 1 sign, column 2 rate in percent) and one
        /// snapshot per balance column, dated from its header. An empty cell is no balance. With
        /// rows given, only those rows are taken (partial reports).
        /// </summary>
        public FC BuildFCFromGrid(DataGridView dgv, ICollection<int>? rows = null)
        {
            var ci = CultureInfo.CurrentCulture;
            var ledger = new FC();
            var names = new List<string>();

            foreach (DataGridViewRow row in dgv.Rows)
            {
                if (row.IsNewRow || (rows != null && !rows.Contains(row.Index))) continue;
                // A missing name becomes an empty string, which still becomes an entity.
                string name = row.Cells[0].Value?.ToString() ?? "";
                // Spaces and a trailing percent sign are removed, so "4.5%" is read as 4.5. An
                // empty rate is 0.
                string rate = row.Cells[2].Value?.ToString()?.Trim().TrimEnd('%') ?? "";
                // Only a "-" sign makes a liability; "+", an empty cell or any other text is an
                // asset.
                EntityType type = row.Cells[1].Value?.ToString() == "-" ? EntityType.Liability : EntityType.Asset;
                ledger.AddEntity(name, type, rate == "" ? 0m : decimal.Parse(rate, NumberStyles.Any, ci));
                names.Add(name);
            }

            // Columns from nNumFreezeCols on hold balances; the ones before them are name, sign
            // and rate.
            for (int c = nNumFreezeCols; c < dgv.Columns.Count; c++)
            {
                var balances = new Dictionary<string, decimal>();
                // n advances only for rows the first pass took, which keeps names[n] on the same
                // row even when rows skips some.
                int n = 0;
                foreach (DataGridViewRow row in dgv.Rows)
                {
                    if (row.IsNewRow || (rows != null && !rows.Contains(row.Index))) continue;
                    object val = row.Cells[c].Value;
                    string s = val?.ToString()?.Trim() ?? "";
                    if (s != "")
                        balances[names[n]] = val is string ? decimal.Parse(s, NumberStyles.Any, ci) : Convert.ToDecimal(val, ci);
                    n++;
                }
                // Every balance column becomes a snapshot, even one with no cells filled, which
                // gives an empty dictionary.
                ledger.AddSnapshot(DateFromHeader(dgv.Columns[c].HeaderText), balances);
            }
            return ledger;
        }

        /// <summary>
        /// A row per entity and a balance column per snapshot, headed as getStringNow writes.
        /// </summary>
        public void BuildGridFromFC(DataGridView dgv, FC ledger)
        {
            // Everything from nNumFreezeCols on is removed. The leading name, sign and rate
            // columns are kept and refilled for each entity.
            dgv.Rows.Clear();
            while (dgv.Columns.Count > nNumFreezeCols)
                dgv.Columns.RemoveAt(nNumFreezeCols);

            foreach (DateTime date in ledger.SnapshotDates)
                dgv.Columns.Add(new DataGridViewTextBoxColumn { HeaderText = HeaderFromDate(date), ValueType = typeof(double), Width = nColumnWidth });

            foreach (FinancialEntity entity in ledger.Entities)
            {
                int r = dgv.Rows.Add();
                dgv.Rows[r].Cells[0].Value = entity.Name;
                dgv.Rows[r].Cells[1].Value = entity.Type == EntityType.Asset ? "+" : "-";
                // Written in the current culture, so BuildFCFromGrid, which parses with the same
                // culture, reads it back unchanged.
                dgv.Rows[r].Cells[2].Value = entity.InterestRate.ToString(CultureInfo.CurrentCulture);
                for (int i = 0; i < ledger.SnapshotDates.Count; i++)
                {
                    try
                    {
                        // Balances are shown as double, the column's ValueType, while the ledger
                        // keeps them as decimal.
                        dgv.Rows[r].Cells[nNumFreezeCols + i].Value = (double)ledger.GetBalance(ledger.SnapshotDates[i], entity.Name);
                    }
                    catch (InvalidOperationException)
                    {
                        // No balance for this entity in that snapshot: the cell stays empty.
                    }
                }
            }
        }

        /// <summary>
        /// Headers carry the year as year - 2000 (getStringNow), so yy is read as 20yy.
        /// </summary>
        private static readonly CultureInfo HeaderCulture = HeaderCultureOf2000s();

        /// <summary>
        /// InvariantCulture is read-only, so a clone is changed. With TwoDigitYearMax at 2099, a yy
        /// of 25 or 75 means 2025 or 2075 rather than a year in the 1900s.
        /// </summary>
        private static CultureInfo HeaderCultureOf2000s()
        {
            var ci = (CultureInfo)CultureInfo.InvariantCulture.Clone();
            ci.DateTimeFormat.Calendar.TwoDigitYearMax = 2099;
            return ci;
        }

        /// <summary>
        /// Reads a header written as Mmmdd_yy_HHmm, e.g. Jan31_25_1800.
        /// </summary>
        private static DateTime DateFromHeader(string header)
        {
            // Month abbreviations are read with the invariant culture's names, so a header parses
            // only when monthCharFromMonthNum writes names in that form.
            if (DateTime.TryParseExact(header, "MMMdd_yy_HHmm", HeaderCulture, DateTimeStyles.None, out DateTime dt))
                return dt;
            throw new FormatException($"The column header {header} is not a date and time such as Jan31_25_1800.");
        }

        private string HeaderFromDate(DateTime dt)
        {
            // Seconds are dropped: 31 January 2025 18:00:45 becomes the month text followed by
            // 31_25_1800. Two dates in the same minute therefore get the same header.
            return monthCharFromMonthNum(dt.Month) + $"{dt:dd_yy_HHmm}";
        }

        /// <summary>
        /// 0 for a CSV table of this program's layout, 1 for a protected ledger, -1 otherwise.
        /// </summary>
        private int contentType(string path)
        {
            // Any exception, such as a missing or locked file or text that fails to import, yields
            // -1.
            try
            {
                // A protected file starts with the plain Header, as Encrypt writes it, so it is
                // recognised before any CSV parsing.
                byte[] head = File.ReadAllBytes(path).Take(Encry.AesEncryptionHelper.Header.Length).ToArray();
                if (head.SequenceEqual(Encry.AesEncryptionHelper.Header))
                    return 1;

                var columns = DataExportImport.Core.CsvImporter.Import(path, true, ',').Columns;
                // A CSV qualifies when its header names its first three columns exactly like the
                // grid's account, sign and rate headers.
                if (columns.Count >= nNumFreezeCols &&
                    columns[0].ColumnName == accounts.HeaderText &&
                    columns[1].ColumnName == addsub.HeaderText &&
                    columns[2].ColumnName == intrate.HeaderText)
                    return 0;
            }
            catch (Exception)
            {
            }
            return -1;
        }

        /// <summary>
        /// Reads the six lines saveUP writes; false when the file is missing or unreadable.
        /// </summary>
        bool getUserProfile(out int age, out decimal income, out decimal fixedExpenses, out int dependents, out bool useForReport, out bool protectedMode)
        {
            // The outputs are set first because every path must assign them. A failure on a later
            // line still leaves the earlier values filled when false is returned.
            age = dependents = 0;
            income = fixedExpenses = 0;
            useForReport = protectedMode = false;
            try
            {
                // csAppDataDir is prefixed directly, so it must end with a path separator.
                string[] ls = File.ReadAllLines(csAppDataDir + "userprofile.txt");
                // Fewer than six lines counts as no profile.
                if (ls.Length < 6) return false;
                // Each line is converted in the current culture; the two flags accept True or
                // False in any letter case.
                age = Convert.ToInt32(ls[0]);
                income = Convert.ToDecimal(ls[1]);
                fixedExpenses = Convert.ToDecimal(ls[2]);
                dependents = Convert.ToInt32(ls[3]);
                useForReport = Convert.ToBoolean(ls[4]);
                protectedMode = Convert.ToBoolean(ls[5]);
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        #endregion

        #region Report

        /// <summary>
        /// 0 is English and 1 is Spanish. The menu check marks follow the choice, and the report is
        /// rebuilt only when asked and a table is loaded.
        /// </summary>
        public void setLanguage(int lang, bool bUpdateReport = true)
        {
            language = lang;
            englishToolStripMenuItem.Checked = lang == 0;
            españolToolStripMenuItem.Checked = lang == 1;
            if (bUpdateReport && isATableloaded())
                UpdateReport();
        }

        /// <summary>
        /// Builds the ledger from the grid (only the selected rows when some but not all are
        /// selected), fills the report grid, draws the charts and writes the advisor comments.
        /// </summary>
        public void UpdateReport()
        {
            try
            {
                if (!checkTable()) return;

                // Row indexes of the selected data rows; the new row at the bottom is left out.
                var selected = dgv1.SelectedRows.Cast<DataGridViewRow>().Where(r => !r.IsNewRow).Select(r => r.Index).ToList();
                // Rows.Count includes the new row. With five data rows, selecting two gives a
                // partial ledger, while selecting all five gives the full one.
                bool partial = selected.Count > 0 && selected.Count < dgv1.Rows.Count - 1;
                // If this throws, the lists below are not cleared yet, and the previous report and
                // charts stay on screen.
                fc = BuildFCFromGrid(dgv1, partial ? selected : null);

                // The five lists are cleared together and filled with one entry per snapshot, so
                // the same index refers to the same date in each.
                dates.Clear(); dateTexts.Clear(); dateMinutes.Clear(); balance.Clear(); incre.Clear();
                dgvr.Rows.Clear();
                foreach (DateTime date in fc.SnapshotDates)
                {
                    // The total for each date is the net worth that is listed and plotted.
                    double total = (double)fc.GetTotal(date);
                    // The change from the previous total, and 0 for the first: totals of 1000,
                    // 1200 and 1150 give 0, 200 and -50.
                    incre.Add(balance.Count == 0 ? 0 : total - balance[balance.Count - 1]);
                    dates.Add(date);
                    dateTexts.Add(date.ToString("g"));
                    // The chart's x axis is minutes since 1 January 1900, so the spacing follows
                    // the real time between snapshots.
                    dateMinutes.Add((date - new DateTime(1900, 1, 1)).TotalMinutes);
                    balance.Add(total);
                    // One report row per snapshot: the date text, the total and the change.
                    dgvr.Rows.Add(dateTexts[dateTexts.Count - 1], total, incre[incre.Count - 1]);
                }
                PaintCharts();

                // A field that does not parse counts as 0. The dollar sign that askProfileValue
                // adds is trimmed first.
                var profile = new UserProfile
                {
                    Age = int.TryParse(txt_age.Text, out int age) ? age : 0,
                    MonthlyIncome = decimal.TryParse(txt_mon_income.Text.Trim('$'), out decimal inc) ? inc : 0,
                    FixedExpenses = decimal.TryParse(txt_fix_expens.Text.Trim('$'), out decimal fix) ? fix : 0,
                    Dependents = int.TryParse(txt_num_dependents.Text, out int dep) ? dep : 0,
                    bAllowUse = chk_use_for_rep.Checked
                };
                // language 1 selects Spanish advice; any other value selects English.
                var report = new FinancialAdvisor().Analyze(fc, profile, language == 1 ? AdvisorLanguage.Spanish : AdvisorLanguage.English);
                // The RTF is also kept in advisorRtf for getAdvisorComments.
                rtxtAdvisor.Rtf = advisorRtf = Finance.Advisor.AdvisorRtfBuilder.BuildAdvisorRtf(report);
            }
            catch (Exception ex)
            {
                messerror(ex.Message);
            }
        }

        /// <summary>
        /// The net worth line (x in minutes since 1900) above the changes drawn as bars.
        /// </summary>
        private void PaintCharts()
        {
            int w = pictureBox1.Width, h = pictureBox1.Height;
            // With no snapshots, or a box too small to draw in, the picture is cleared.
            if (balance.Count == 0 || w < 20 || h < 40)
            {
                pictureBox1.Image = null;
                return;
            }
            // The net worth chart gets three fifths of the height, for example 180 of 300 pixels,
            // and the change chart gets the rest.
            int h1 = h * 3 / 5;

            // Both charts share the same x values and date range. xDateTime and xDateTime2 carry
            // the mouse position set by the mouse handlers.
            pdatActive = new PaintData { picSize = new Size(w, h1), x = dateMinutes, y = balance, datetimemin = dateTexts.First(), datetimemax = dateTexts.Last(), xDateTime = xDateTime };
            pdatActive2 = new PaintData { picSize = new Size(w, h - h1), x = dateMinutes, y = incre, datetimemin = dateTexts.First(), datetimemax = dateTexts.Last(), xDateTime = xDateTime2 };

            var bm = new Bitmap(w, h);
            using (Graphics g = Graphics.FromImage(bm))
            {
                g.Clear(Color.White);
                // A chart that returns null leaves its band white.
                Bitmap? b1 = gr.Paint(pdatActive);
                Bitmap? b2 = gr2.Paint(pdatActive2);
                if (b1 != null) g.DrawImage(b1, 0, 0);
                if (b2 != null) g.DrawImage(b2, 0, h1);
            }
            pictureBox1.Image = bm;
        }

        string advisorRtf = "";

        /// <summary>The RTF the report built while the box still shows it; Mono's re-export loses colours and symbols.</summary>
        public string getAdvisorComments()
        {
            // When the box is empty its own Rtf is returned, so a cleared report is not handed
            // out.
            return rtxtAdvisor.TextLength > 0 ? advisorRtf : rtxtAdvisor.Rtf;
        }

        private void updateReportToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // The main menu item and the grid's context menu item both rebuild the report.
            UpdateReport();
        }

        private void updateReportToolStripMenuItem1_Click(object sender, EventArgs e)
        {
            UpdateReport();
        }

        private void englishToolStripMenuItem_Click(object sender, EventArgs e)
        {
            setLanguage(0);
        }

        private void españolToolStripMenuItem_Click(object sender, EventArgs e)
        {
            setLanguage(1);
        }

        private void pictureBox1_SizeChanged(object sender, EventArgs e)
        {
            // Redrawn at the new size, since the bitmap is made for the box's current width and
            // height.
            PaintCharts();
        }

        private void pictureBox1_MouseDown(object sender, MouseEventArgs e)
        {
            // A press is handled as a move, so the value readout appears without moving the mouse.
            pictureBox1_MouseMove(sender, e);
        }

        private void pictureBox1_MouseMove(object sender, MouseEventArgs e)
        {
            // Only a drag with the left button sets the cursor position. Both charts get the same
            // x, so their readouts line up.
            if (e.Button != MouseButtons.Left) return;
            xDateTime = xDateTime2 = e.X;
            PaintCharts();
        }

        private void pictureBox1_MouseUp(object sender, MouseEventArgs e)
        {
            // Releasing the button ends the readout, just as leaving the box does.
            pictureBox1_MouseLeave(sender, e);
        }

        private void pictureBox1_MouseLeave(object sender, EventArgs e)
        {
            xDateTime = xDateTime2 = -1;
            PaintCharts();
        }

        private void rtxtAdvisor_DoubleClick(object sender, EventArgs e)
        {
            new RtfForm(this).Show();
        }

        #endregion

        #region Data menu and grid events

        private void closeAllToolStripMenuItem_Click(object sender, EventArgs e)
        {
            CloseTableAskingToSave();
        }

        private void loadAnExampleToolStripMenuItem_Click(object sender, EventArgs e)
        {
            loadExample();
        }

        private void loadExample()
        {
            // A result of -1 from saveIfYouWant stops the load.
            if (saveIfYouWant() == -1) return;
            string path = Path.Combine(csTablesDir, "Example0.csv");
            if (!File.Exists(path))
            {
                // A missing example file is reported, and nothing is opened.
                messerror("File " + path + " was not found.");
                return;
            }
            OpenFile(path);
            // Stored as the last table, which timer1_Tick reopens at start-up when the file still
            // exists.
            lastTable = path;
        }

        private void userProfileToolStripMenuItem_Click(object sender, EventArgs e)
        {
            panel10.Visible = !panel10.Visible;
            // The width is 0 when hidden, so the panel takes no room in the layout.
            panel10.Width = panel10.Visible ? 155 : 0;
            userProfileToolStripMenuItem.Checked = panel10.Visible;
        }

        private void protectedToolStripMenuItem_Click(object sender, EventArgs e)
        {
            bProtected = !bProtected;
            protectedToolStripMenuItem.Checked = bProtected;
            panel7.Visible = bProtected;
            // Leaving protected mode also clears the typed password.
            if (!bProtected) txtpw.Text = "";
        }

        private void addToolStripMenuItem_Click(object sender, EventArgs e)
        {
            addSnapshot();
        }

        private void addSnapshotToolStripMenuItem_Click(object sender, EventArgs e)
        {
            addSnapshot();
        }

        private void addSnapshot()
        {
            NewSnapshot ns = new NewSnapshot(this, dgv1);
            if (!ns.EnterAccounts(dgv1)) return;
            ns.ShowDialog();
        }

        private void insertToTheLeftOfTheSelectedCellToolStripMenuItem_Click(object sender, EventArgs e)
        {
            insertColumnAtSelectedCell();
        }

        private void insertAColumnToolStripMenuItem_Click(object sender, EventArgs e)
        {
            insertColumnAtSelectedCell();
        }

        private void modifyTheDateToolStripMenuItem_Click(object sender, EventArgs e)
        {
            modifyDateOfSelectedColumn();
        }

        private void modifyTheDateOfAColumnToolStripMenuItem_Click(object sender, EventArgs e)
        {
            modifyDateOfSelectedColumn();
        }

        /// <summary>
        /// Asks a date and time and returns it as a column header; null when cancelled or not a date.
        /// </summary>
        private string? askHeader(string title)
        {
            // The example in the prompt is the current date and time in the current culture's
            // short format.
            GetString getstring = new GetString(title, "Date and time (e.g. " + DateTime.Now.ToString("g") + ")", false);
            if (getstring.ShowDialog() == DialogResult.Cancel) return null;
            // Parsed in the current culture, so the typed text can follow that example.
            if (!DateTime.TryParse(getstring.texto, out DateTime dt))
            {
                messerror(getstring.texto + " is not a date and time.");
                return null;
            }
            // Returned as a header, so the seconds are dropped.
            return HeaderFromDate(dt);
        }

        private void insertColumnAtSelectedCell()
        {
            dgv1.EndEdit(); // commit any in-place edit
            // With no current cell, the column goes at the end.
            int c = dgv1.CurrentCell?.ColumnIndex ?? dgv1.Columns.Count;
            // A cell in one of the frozen columns inserts before the first balance column instead.
            c = Math.Max(c, nNumFreezeCols);
            string? header = askHeader("Insert a column");
            if (header == null) return;

            dgv1.Columns.Insert(c, new DataGridViewTextBoxColumn { HeaderText = header });
            FormatDgv1a();
            // The new column is empty, so it only marks the table as changed, without rebuilding
            // the report.
            bNeedToSave = true;
        }

        private void modifyDateOfSelectedColumn()
        {
            int c = dgv1.CurrentCell?.ColumnIndex ?? -1;
            // Without a current cell, c is -1, so the same message covers no selection and a
            // frozen column.
            if (c < nNumFreezeCols)
            {
                messerror("Select a cell of the balance column whose date you want to modify.");
                return;
            }
            string? header = askHeader("Modify the date");
            if (header == null) return;
            // The old header is kept so that a clash reported by HasDuplicateSnapshotHeaders can
            // be undone, leaving the column unchanged.
            string oldHeader = dgv1.Columns[c].HeaderText;
            dgv1.Columns[c].HeaderText = header;
            if (HasDuplicateSnapshotHeaders())
            {
                dgv1.Columns[c].HeaderText = oldHeader;
                messerror("Columns with the same data and time are not allowed");
                return;
            }
            bNeedToSave = true;
            // The report is rebuilt because the snapshot dates, and with them the charts' x
            // values, have changed.
            UpdateReport();
        }

        /// <summary>
        /// Mono's automatic sort parses the currency text ("¤3,250.40") and throws, so a header
        /// click sorts the rows here by the cells' values: numbers as numbers, the rest as text.
        /// </summary>
        private void sortByValues(DataGridView g)
        {
            // Programmatic mode stops the grid's own sort. Columns added later also get it,
            // through ColumnAdded.
            foreach (DataGridViewColumn c in g.Columns) c.SortMode = DataGridViewColumnSortMode.Programmatic;
            g.ColumnAdded += (s, e) => e.Column.SortMode = DataGridViewColumnSortMode.Programmatic;
            // The handlers are added, not replaced, so this should run once per grid.
            g.ColumnHeaderMouseClick += (s, e) =>
            {
                if (e.ColumnIndex < 0) return;
                DataGridViewColumn col = g.Columns[e.ColumnIndex];
                // The first click sorts ascending, and each further click on the same column flips
                // the order.
                SortOrder order = col.HeaderCell.SortGlyphDirection == SortOrder.Ascending ? SortOrder.Descending : SortOrder.Ascending;
                int sign = order == SortOrder.Ascending ? 1 : -1;
                // The new row compares as greater outside the sign factor, so it stays last in
                // both orders.
                g.Sort(Comparer<DataGridViewRow>.Create((a, b) => a.IsNewRow || b.IsNewRow ? a.IsNewRow.CompareTo(b.IsNewRow)
                    : sign * compareValues(a.Cells[col.Index].Value, b.Cells[col.Index].Value)));
                // Only the clicked column keeps a glyph, which the next click reads.
                foreach (DataGridViewColumn c in g.Columns) c.HeaderCell.SortGlyphDirection = SortOrder.None;
                col.HeaderCell.SortGlyphDirection = order;
            };
        }

        static int compareValues(object? x, object? y)
        {
            // When both cells parse as numbers they compare by value, so $1,000.00 sorts after
            // $950.00, although as text it would come first. Otherwise, as with an empty cell,
            // both compare as text.
            string sx = Convert.ToString(x, CultureInfo.CurrentCulture) ?? "", sy = Convert.ToString(y, CultureInfo.CurrentCulture) ?? "";
            if (double.TryParse(sx, NumberStyles.Any, CultureInfo.CurrentCulture, out double dx) &&
                double.TryParse(sy, NumberStyles.Any, CultureInfo.CurrentCulture, out double dy))
                return dx.CompareTo(dy);
            return string.Compare(sx, sy, StringComparison.CurrentCulture);
        }

        private void dgv1_CellFormatting(object sender, DataGridViewCellFormattingEventArgs e)
        {
            // Balance cells that still hold text (typed or loaded) show as currency too.
            if (e.ColumnIndex >= nNumFreezeCols && e.Value is string s &&
                double.TryParse(s, NumberStyles.Any, CultureInfo.CurrentCulture, out double d))
            {
                // For example, "1250.5" shows as $1,250.50 in en-US. FormattingApplied stops any
                // further formatting by the grid.
                e.Value = d.ToString("C2", CultureInfo.CurrentCulture);
                e.FormattingApplied = true;
            }
        }

        private void dgv1_CellEndEdit(object sender, DataGridViewCellEventArgs e)
        {
            // Mono keeps a typed balance as text; it is stored as a number, as FormatDgv1a does.
            DataGridViewCell cell = dgv1.Rows[e.RowIndex].Cells[e.ColumnIndex];
            // Text that is not a number stays text, and BuildFCFromGrid later fails on it.
            if (e.ColumnIndex >= nNumFreezeCols && cell.Value is string s &&
                double.TryParse(s, NumberStyles.Any, CultureInfo.CurrentCulture, out double d))
                cell.Value = d;
        }

        private void dgv1_EditingControlShowing(object sender, DataGridViewEditingControlShowingEventArgs e)
        {
            // Mono commits even an untouched cell and cannot parse its currency text back, so the
            // editor of a balance shows the plain number.
            if (dgv1.CurrentCell.ColumnIndex >= nNumFreezeCols && dgv1.CurrentCell.Value is double or decimal)
                e.Control.Text = Convert.ToString(dgv1.CurrentCell.Value, CultureInfo.CurrentCulture);
        }

        private void dgv1_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode != Keys.Delete) return;
            // Only the balance cells of data rows are cleared; names, signs and rates are left as
            // they are.
            foreach (DataGridViewCell cell in dgv1.SelectedCells)
            {
                if (cell.ColumnIndex >= nNumFreezeCols && !cell.OwningRow.IsNewRow)
                    cell.Value = null;
            }
            // Handled keeps the grid from acting on the key itself.
            e.Handled = true;
        }

        private void dgv1_MouseDown(object sender, MouseEventArgs e)
        {
            if (e.Button != MouseButtons.Right) return;
            var hit = dgv1.HitTest(e.X, e.Y);
            // Clicks on headers have index -1 and are ignored.
            if (hit.RowIndex < 0 || hit.ColumnIndex < 0) return;
            DataGridViewCell cell = dgv1.Rows[hit.RowIndex].Cells[hit.ColumnIndex];
            // A right click on an unselected cell selects just that cell, so the click applies to
            // it. A right click inside a selection keeps the whole selection.
            if (!cell.Selected)
            {
                dgv1.ClearSelection();
                dgv1.CurrentCell = cell;
                cell.Selected = true;
            }
        }

        private void dgv1_MouseEnter(object sender, EventArgs e)
        {
            // Focusing on hover lets the grid take the mouse wheel and keys without a click.
            dgv1.Focus();
        }

        private void dgvr_MouseEnter(object sender, EventArgs e)
        {
            dgvr.Focus();
        }

        private void contextMenuStrip1_Closing(object sender, ToolStripDropDownClosingEventArgs e)
        {
            // guidedTour clears bCanCloseContextMenuStrip1 so that this menu stays open while the
            // tour points at its items.
            if (!bCanCloseContextMenuStrip1) e.Cancel = true;
        }

        private void timer1_Tick(object sender, EventArgs e)
        {
            // Waits until the splash has closed and the window has faded in.
            if (timer2.Enabled) return;
            tick1++;
            // Stopped first, so the timer does not tick again while a file opens or the welcome
            // dialog is shown.
            timer1.Stop();
            timer1.Enabled = false;
            try
            {
                // The table from the last session is reopened only if its file still exists.
                if (lastTable != "" && File.Exists(lastTable))
                {
                    OpenFile(lastTable);
                }
                // showWelcome updates blaunchGuide from the dialog's choice.
                if (blaunchGuide)
                    showWelcome();
            }
            catch (Exception ex)
            {
                messerror(ex.Message);
            }
        }

        private void timer2_Tick(object sender, EventArgs e)
        {
            // The fade-in starts once the splash has placed the window and closed.
            if (Application.OpenForms.OfType<SplashForm>().Any()) return;
            tick2++;
            // Opacity grows by 0.1 per tick and reaches full at the tenth tick, when the timer
            // stops.
            Opacity = Math.Min(1.0, tick2 * 0.1);
            if (Opacity >= 1.0) timer2.Stop();
        }

        #endregion

        #region Password and profile

        private void label2_MouseDown(object sender, MouseEventArgs e)
        {
            // Pressing shows the text while the button is held.
            txtpw.UseSystemPasswordChar = false;
        }

        private void label2_MouseUp(object sender, MouseEventArgs e)
        {
            // Release and leave return to the Ctrl+click state rather than always hiding the text.
            txtpw.UseSystemPasswordChar = !bShowPw;
        }

        private void label2_MouseLeave(object sender, EventArgs e)
        {
            txtpw.UseSystemPasswordChar = !bShowPw;
        }

        private void txtpw_MouseClick(object sender, MouseEventArgs e)
        {
            // Only Ctrl with the left button toggles; plain clicks go through the press-and-hold
            // handlers.
            if (e.Button != MouseButtons.Left || ModifierKeys != Keys.Control) return;
            bShowPw = !bShowPw;
            txtpw.UseSystemPasswordChar = !bShowPw;
        }

        private void txtpw_MouseDown(object sender, MouseEventArgs e)
        {
            // With Ctrl held, the press does not reveal the text, and the toggle in
            // txtpw_MouseClick decides instead.
            if (ModifierKeys != Keys.Control) label2_MouseDown(sender, e);
        }

        private void txtpw_MouseUp(object sender, MouseEventArgs e)
        {
            label2_MouseUp(sender, e);
        }

        private void txtpw_MouseLeave(object sender, EventArgs e)
        {
            label2_MouseLeave(sender, e);
        }

        private void txt_age_Click(object sender, EventArgs e)
        {
            askProfileValue(txt_age, label6.Text, false);
        }

        private void txt_mon_income_Click(object sender, EventArgs e)
        {
            askProfileValue(txt_mon_income, label4.Text, true);
        }

        private void txt_fix_expens_Click(object sender, EventArgs e)
        {
            askProfileValue(txt_fix_expens, label5.Text, true);
        }

        private void txt_num_dependents_Click(object sender, EventArgs e)
        {
            askProfileValue(txt_num_dependents, label7.Text, false);
        }

        /// <summary>
        /// Asks a new profile value; money is shown as loadUP writes it.
        /// </summary>
        private void askProfileValue(TextBox box, string label, bool money)
        {
            GetString getstring = new GetString("User profile", label, false);
            if (getstring.ShowDialog() == DialogResult.Cancel) return;
            // Spaces and dollar signs are stripped, so "$1500" is accepted as money.
            string s = getstring.texto.Trim().Trim('$');
            // Money is shown with two decimals, so "1500" becomes $1500.00, which UpdateReport
            // trims back. Counts must be whole numbers.
            if (money && decimal.TryParse(s, out decimal value))
                box.Text = $"${value:F2}";
            else if (!money && int.TryParse(s, out int n))
                box.Text = $"{n}";
            else
            {
                messerror(getstring.texto + " is not a number.");
                return;
            }
            // The report follows the change only when the profile is used for it and a table is
            // loaded.
            if (chk_use_for_rep.Checked && isATableloaded())
                UpdateReport();
        }

        private void chk_use_for_rep_Click(object sender, EventArgs e)
        {
            // The check state is flipped here, and the report is rebuilt to reflect it.
            chk_use_for_rep.Checked = !chk_use_for_rep.Checked;
            if (isATableloaded())
                UpdateReport();
        }

        #endregion

        #region AI menu

        /// <summary>
        /// Ollama must be running for the local models: start it when it is not.
        /// </summary>
        private bool ollamaRunning()
        {
            // A start is tried only when Ollama is not already active; csErr from that attempt is
            // shown on failure.
            if (!OllamaManager.IsOllamaActive() && !OllamaManager.ActiveOllama(out string csErr))
            {
                messerror(csErr);
                return false;
            }
            return true;
        }

        private async void onlineToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (!getFinancialSituation(out string finsit, out string csError))
            {
                messerror(csError);
                return;
            }
            // Reset in finally, including after an error reply returns early.
            Cursor = Cursors.WaitCursor;
            try
            {
                string body = await OllamaManager.AskAI(finsit);
                using JsonDocument doc = JsonDocument.Parse(body);
                // An error reply carries either an object with a message or a plain value.
                if (doc.RootElement.TryGetProperty("error", out JsonElement err))
                {
                    messerror(err.ValueKind == JsonValueKind.Object ? err.GetProperty("message").GetString() ?? "" : err.ToString());
                    return;
                }
                // The answer is the first choice's message content, as in a chat-completions
                // reply. A missing part throws and is shown by the catch.
                string content = doc.RootElement.GetProperty("choices")[0].GetProperty("message").GetProperty("content").GetString() ?? "";
                // The Markdown answer is converted to RTF for display.
                new RtfForm("Advice (online)", Ollama.Core.MarkdownToRtf.Convert(content)).Show();
            }
            catch (Exception ex)
            {
                messerror(ex.Message);
            }
            finally
            {
                Cursor = Cursors.Default;
            }
        }

        private async void availabilityToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (!ollamaRunning()) return;
            // installed and active are arrays of names; only installed decides whether anything is
            // listed.
            var (installed, active) = await OllamaManager.GetAvailableModels();
            if (installed.Length == 0)
            {
                messwarning("No local model is installed.\r\nUse Models > Install to install one.");
                return;
            }
            MessageBox.Show("Installed models:\r\n" + string.Join("\r\n", installed) +
                            "\r\n\r\nActive models:\r\n" + (active.Length == 0 ? "none" : string.Join("\r\n", active)),
                            nwlName, MessageBoxButtons.OK, MessageBoxIcon.Information);
        }

        private void recommendedToolStripMenuItem_Click(object sender, EventArgs e)
        {
            MessageBox.Show("Local models this program is set up for:\r\n\r\n" +
                            "phi3:mini\r\nllama3.2:3b\r\n\r\n" +
                            "Install them with Receive advice (AI) > Using local models (private) > Models > Install.",
                            nwlName, MessageBoxButtons.OK, MessageBoxIcon.Information);
        }

        private async void installToolStripMenuItem_Click(object sender, EventArgs e)
        {
            GetString getstring = new GetString("Install a model", "Model name (e.g. llama3.2:3b)", false);
            // Cancel or a blank name does nothing. Ollama is checked only after a name is given.
            if (getstring.ShowDialog() == DialogResult.Cancel || getstring.texto.Trim() == "") return;
            string model = getstring.texto.Trim();
            if (!ollamaRunning()) return;

            // Held in a field so the Cancel button's callback can reach it. The ?. there covers
            // the time after the field is cleared below.
            _ctsInstall = new CancellationTokenSource();
            var progressForm = new jControls.MarqueeWithCancelForm("Installing " + model + "...", () => _ctsInstall?.Cancel());
            // A Progress created here posts each line back to the UI thread, so the form can be
            // updated directly.
            var progress = new Progress<string>(line =>
            {
                lastMsg = line;
                progressForm.SetMessage(line);
            });
            // Shown modeless over this window, so it stays responsive to Cancel during the await.
            progressForm.Show(this);

            var (ok, error) = await OllamaManager.InstallModelAsync(model, progress, _ctsInstall.Token);
            // Once InstallModelAsync returns, the window is closed and the token disposed, whether
            // the install succeeded, failed or was cancelled.
            progressForm.Close();
            _ctsInstall.Dispose();
            _ctsInstall = null;

            if (ok)
                messwarning("Model " + model + " was installed.");
            else
                messerror("Model " + model + " couldn't be installed.\r\n" + error);
        }

        private async void uninstallToolStripMenuItem_Click(object sender, EventArgs e)
        {
            GetString getstring = new GetString("Uninstall a model", "Model name", false);
            if (getstring.ShowDialog() == DialogResult.Cancel || getstring.texto.Trim() == "") return;
            string model = getstring.texto.Trim();
            if (!ollamaRunning()) return;

            // Unlike install, this runs without a progress window or a way to cancel.
            var (ok, error) = await OllamaManager.UninstallModelAsync(model);
            if (ok)
                messwarning("Model " + model + " was uninstalled.");
            else
                messerror("Model " + model + " couldn't be uninstalled.\r\n" + error);
        }

        private void receiveAdviceToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (!getFinancialSituation(out string finsit, out string csError))
            {
                messerror(csError);
                return;
            }
            // The advisor window is modeless and receives the situation text built above.
            new Advisor.WinForms.AdvisorForm(this, finsit).Show();
        }

        #endregion

        #region Help menu

        private void welcomeToolStripMenuItem_Click(object sender, EventArgs e)
        {
            showWelcome(true);
        }

        private void showWelcome(bool bFromMenu = false)
        {
            Introduction intro = new Introduction(this, bFromMenu);
            intro.ShowDialog();
            // Continue keeps the "don't show again" choice for the next start.
            if (intro.nWhatToDo >= 0) blaunchGuide = intro.bOpenAgain;
            // Reapplied after the dialog, which refreshes the check marks and, with a table
            // loaded, the report.
            setLanguage(language);
            // 0 starts the example walkthrough, 1 starts the guided tour, and any other value does
            // nothing more.
            if (intro.nWhatToDo == 0)
                exampleWalkthrough();
            else if (intro.nWhatToDo == 1)
                guidedTour();
        }

        private void quickStartToolStripMenuItem_Click(object sender, EventArgs e)
        {
            exampleWalkthrough();
        }

        /// <summary>
        /// Loads the example, shows where things are, then opens a new snapshot for today with
        /// the first three accounts' latest balances filled in.
        /// </summary>
        private void exampleWalkthrough()
        {
            loadExample();
            // The example must load with at least three data rows plus the new row, since rows 0
            // to 2 are read below.
            if (dgv1.Rows.Count < 4) return;
            new GlobeController(this).Play();

            NewSnapshot ns = new NewSnapshot(this, dgv1);
            if (!ns.EnterAccounts(dgv1)) return;
            DateTime today = DateTime.Today;
            ns.setDate(today.Year, today.Month, today.Day);
            string[] latest = new string[3];
            for (int r = 0; r < 3; r++)
            {
                object? v = null;
                // Each of the first three rows takes its rightmost non-null balance, scanning
                // leftward down to the first balance column. With none, it becomes an empty
                // string.
                for (int c = dgv1.Columns.Count - 1; c >= nNumFreezeCols && v == null; c--)
                    v = dgv1.Rows[r].Cells[c].Value;
                latest[r] = Convert.ToString(v, CultureInfo.CurrentCulture) ?? "";
            }
            // The three latest balances are passed as text to the new snapshot, which then opens
            // modally.
            ns.setData(latest[0], latest[1], latest[2]);
            ns.ShowDialog();
        }

        private void guidedHelpToolStripMenuItem_Click(object sender, EventArgs e)
        {
            guidedTour();
        }

        /// <summary>
        /// Steps over the parts of the window with HelpControl, in the current language. The
        /// profile and password panels are shown for the tour and put back afterwards.
        /// </summary>
        private void guidedTour()
        {
            bool es = language == 1;
            Color col = Color.Red;
            int lw = 3;
            HCtrl h = new HCtrl(this, menuStrip1, pu, pd, pl, pr);

            // Each row holds a menu item's name as a string, then the English and Spanish text. A
            // renamed menu item must therefore be changed here too.
            string[,] menuSteps =
            {
                { "closeAllToolStripMenuItem", "New: starts an empty table (Ctrl+N).", "Nuevo: empieza una tabla vacía (Ctrl+N)." },
                { "openToolStripMenuItem", "Open: opens a table from your tables folder (Ctrl+O).", "Abrir: abre una tabla de tu carpeta de tablas (Ctrl+O)." },
                { "loadAnExampleToolStripMenuItem", "Load an example: opens a sample table to play with.", "Cargar un ejemplo: abre una tabla de muestra para practicar." },
                { "saveToolStripMenuItem", "Save: saves the table (Ctrl+S).", "Guardar: guarda la tabla (Ctrl+S)." },
                { "saveAsToolStripMenuItem", "Save as: saves the table under a new name, as .csv or, with a password, as a protected .nwl file.", "Guardar como: guarda la tabla con otro nombre, como .csv o, con contraseña, como archivo protegido .nwl." },
                { "closeToolStripMenuItem", "Close: closes the table.", "Cerrar: cierra la tabla." },
                { "userProfileToolStripMenuItem", "User profile: shows or hides your profile.", "Perfil de usuario: muestra u oculta tu perfil." },
                { "protectedToolStripMenuItem", "Protected: tables are opened and saved with a password.", "Protegido: las tablas se abren y guardan con contraseña." },
                { "deleteToolStripMenuItem", "Delete: removes the selected columns or rows.", "Eliminar: borra las columnas o filas seleccionadas." },
                { "columnToolStripMenuItem", "Column (Snapshot): adds, inserts or re-dates a column of balances.", "Columna (Snapshot): agrega, inserta o cambia la fecha de una columna de saldos." },
                { "updateReportToolStripMenuItem", "Update Report: recalculates the report (Ctrl+U).", "Actualizar reporte: recalcula el reporte (Ctrl+U)." },
            };
            // Column 2 is used for Spanish and column 1 for English.
            for (int i = 0; i < menuSteps.GetLength(0); i++)
                h.addHelpStep(menuStrip1, menuSteps[i, 0], menuSteps[i, es ? 2 : 1], lw, col);

            h.addHelpStep(dgv1, es ? "Tus cuentas: una fila por cuenta y una columna de saldos por fecha. El prefijo del nombre (Chk, Sav, Hysa, Inv, Ret, Crd, Lns) define su tipo."
                                   : "Your accounts: a row per account and a column of balances per date. The name's prefix (Chk, Sav, Hysa, Inv, Ret, Crd, Lns) sets its type.", lw, col);

            string[,] contextSteps =
            {
                { "addSnapshotToolStripMenuItem", "Right-click the table: add a snapshot of today's balances.", "Clic derecho en la tabla: agrega un snapshot con los saldos de hoy." },
                { "updateReportToolStripMenuItem1", "Update the report.", "Actualiza el reporte." },
                { "insertAColumnToolStripMenuItem", "Insert a column of balances at the selected cell.", "Inserta una columna de saldos en la celda seleccionada." },
                { "modifyTheDateOfAColumnToolStripMenuItem", "Change the date of the selected column.", "Cambia la fecha de la columna seleccionada." },
                { "deleteToolStripMenuItem1", "Delete the selected columns or rows.", "Elimina las columnas o filas seleccionadas." },
            };
            for (int i = 0; i < contextSteps.GetLength(0); i++)
                h.addHelpStep(contextMenuStrip1, dgv1, contextSteps[i, 0], contextSteps[i, es ? 2 : 1], lw, col);

            h.addHelpStep(txtpw, es ? "La contraseña de las tablas protegidas." : "The password of protected tables.", lw, col);
            h.addHelpStep(panel10, es ? "Tu perfil: se usa en el reporte si marcas la casilla." : "Your profile: used in the report when the box is checked.", lw, col);
            h.addHelpStep(dgvr, es ? "El reporte: patrimonio neto y su cambio en cada fecha." : "The report: net worth and its change at each date.", lw, col);
            h.addHelpStep(pictureBox1, es ? "El gráfico: presiona el botón izquierdo y mueve el mouse para ver los valores." : "The chart: press the left button and move the mouse to read values.", lw, col);
            h.addHelpStep(tabControl1, es ? "Los comentarios del asesor están en la segunda pestaña." : "The advisor comments are on the second tab.", lw, col);
            h.addHelpStep(menuStrip1, "aIToolStripMenuItem", es ? "Pide consejo a una IA en línea o a un modelo local privado." : "Ask an online AI or a private local model for advice.", lw, col);
            h.addHelpStep(menuStrip1, "languageToolStripMenuItem", es ? "Idioma de las ayudas y del reporte." : "Language of the help and the report.", lw, col);

            // The panels' visibility is saved so that the finally block can put them back as they
            // were.
            bool profileShown = panel10.Visible, passwordShown = panel7.Visible;
            // The menu handler is used so that the panel's width and the check mark change with
            // it.
            if (!profileShown) userProfileToolStripMenuItem_Click(this, EventArgs.Empty);
            panel7.Visible = true;
            bCanCloseContextMenuStrip1 = false;
            try
            {
                // startHelp runs the steps; the restore below waits for it to return.
                h.startHelp();
            }
            finally
            {
                // Runs even if the tour throws. The context menu may close again and is closed,
                // and both panels return to their earlier state.
                bCanCloseContextMenuStrip1 = true;
                contextMenuStrip1.Close();
                panel7.Visible = passwordShown;
                if (!profileShown) userProfileToolStripMenuItem_Click(this, EventArgs.Empty);
            }
        }

        private void aboutFinancialTrackerToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // The version shown is the assembly's product version.
            MessageBox.Show(nwlName + "\r\nVersion " + Application.ProductVersion + "\r\n\r\n" +
                            "Keeps your accounts with dated balance snapshots and reports your net worth, its trend and advice on it.",
                            "About " + nwlName, MessageBoxButtons.OK, MessageBoxIcon.Information);
        }

        #endregion
    }
}
