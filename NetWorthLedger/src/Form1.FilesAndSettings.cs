/*
 * Saves the ledger grid either as a plain CSV file or as a password-protected .nwl file, opens
 * either kind, closes the table, and stores window position, layout settings and the user profile
 * in the app data folder. Before saving, checkTable validates the account names and writes each
 * row's sign into column 1; then the grid is exported directly or turned into fc and serialized.
 * Grid change events set bNeedToSave unless _loading is true. saveIfYouWant reads that flag, and
 * OpenTable, CloseTableAskingToSave and the form-closing handler call it first, stopping when it
 * returns -1. On closing, the save prompt runs before the window, layout and profile files are
 * written.
 */
using DataExportImport.Core;
using Finance.Core;
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;

namespace NetWorthLedger
{
    public partial class Form1 : Form
    {
        #region Writing


        /// <summary>
        /// Saves the grid to a new file the user picks, and the password box decides the format: an
        /// empty box gives a comma-separated .csv with a header row, a filled box gives an .nwl
        /// file saved with that password. Column 1, which checkTable fills with each row's sign, is
        /// forced visible before anything is exported. Any exception is shown in a message box and
        /// leaves bNeedToSave unchanged, which is how saveIfYouWant tells that the save did not
        /// complete.
        /// </summary>
        public void saveAs()
        {
            try
            {
                // force the showing of hidden column
                dgv1.Columns[1].Visible = true;

                // finish edits made in grid, if any.
                // otherwise grid edits are written with the next>> fc = BuildFCFromGrid(dgv1);
                dgv1.EndEdit();

                // check the table first
                if (!checkTable()) return;

                // load the fc variable so to save the active table stored there!
                if (dgv1.Columns.Count >= nNumFreezeCols)
                    fc = BuildFCFromGrid(dgv1);

               
                string csFileExtension;
                string filepath;

                // An empty password box selects the unprotected CSV path, and the user must
                // confirm before the file dialog opens.
                if (txtpw.Text == "")
                {
                    DialogResult dlgrsp = messYesNo("Do you want to save unprotected file?");
                    if (dlgrsp == DialogResult.No) return;

                    saveFileDialog1.Title = "Save csv file";
                    saveFileDialog1.Filter = "Csv file|*.csv";
                    if (saveFileDialog1.ShowDialog() == DialogResult.Cancel)
                        return;

                    filepath = saveFileDialog1.FileName;
                    csFileExtension = Path.GetExtension(filepath);
                    // The extension check ignores case, as loading does.
                    if (!csFileExtension.Equals(".csv", StringComparison.OrdinalIgnoreCase))
                    {
                        string cmess = "Unprotected file must be saved in a .csv file type " +
                                        "and you are trying to save it as a " + csFileExtension + " file";
                        MessageBox.Show(cmess, nwlName, MessageBoxButtons.OK, MessageBoxIcon.Error);
                        return;
                    }

                    // The table is written as a DataTable built from the grid, with a header row
                    // and comma separators. OpenTable and OpenFile read it back through
                    // CsvImporter with the same two settings.
                    CsvExporter.Export(GetDataTableFromGrid(dgv1), filepath, true, ',');
                    messwarning("File " + Path.GetFileName(filepath) + " was successfully saved.");
                    // Both paths update lastTable, pathActiveTable, the title and bNeedToSave.
                    lastTable = pathActiveTable = filepath;
                    this.Text = nwlName + " / " + Path.GetFileName(filepath);
                    bNeedToSave = false;
                }
                else
                {

                    // With a password entered, the table can be saved only as .nwl, and only after
                    // a confirmation.
                    cs = "You are about to save the table protected with the password you entered.\r\n";
                    cs += "Do you want to proceed?";
                    DialogResult dresp = messYesNo(cs);
                    if (dresp == DialogResult.No)
                        return;
                    saveFileDialog1.Title = "Save nwl file";
                    saveFileDialog1.Filter = "NWL file|*.nwl";
                    if (saveFileDialog1.ShowDialog() == DialogResult.Cancel)
                        return;

                    lastTable = filepath = saveFileDialog1.FileName;
                    csFileExtension = Path.GetExtension(filepath);
                    if (!csFileExtension.Equals(".nwl", StringComparison.OrdinalIgnoreCase))
                    {
                        string cmess = "Protected file must be saved in a .nwl file type " +
                                      "and you are trying to save it as a " + csFileExtension + " file";
                        MessageBox.Show(cmess, nwlName, MessageBoxButtons.OK, MessageBoxIcon.Error);
                        return;
                    }

                    // fc is rebuilt from the current grid, converted to a DTO and serialized to
                    // bytes, which LedgerFileSaver writes to the .nwl path with the password.
                    // OpenTable reverses these steps with LedgerFileLoader and FCDeserializer.
                    fc = BuildFCFromGrid(dgv1);
                    byte[] rawData = FCSerializer.SerializeLedger(FCSerializer.ToDto(fc));
                    
                    LedgerFileSaver.Save(filepath, rawData,txtpw.Text);
                    pathActiveTable = filepath;
                    this.Text = nwlName + " / " + Path.GetFileName(filepath);
                    bNeedToSave = false;

                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, nwlName, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// Validates the grid before saving and returns false, usually after an error message, in
        /// these cases: the table is empty, two snapshot columns share a header, or an account name
        /// is missing, shorter than four characters or lacks an allowed prefix. As a side effect,
        /// each row that passes gets "+" or "-" written into column 1.
        /// </summary>
        bool checkTable()
        {
            dgv1.EndEdit();

            string s;
            string msg;
            int i;
            string code;
            bool bok;

            // Rows.Count includes the new-row template at the end, so a count of 1 means there are
            // no data rows; that case returns false without any message.
            int nrows = dgv1.Rows.Count;

            // empty table
            if (nrows == 1)
            {
                return false;
            }

            if (HasDuplicateSnapshotHeaders())
            {
                messerror("Columns with the same data and time are not allowed");
                return false;
            }


            // The loop stops one short of the count to skip the new-row template, which holds no
            // account.
            for (i = 0; i < nrows - 1; i++)
            {
                if (dgv1.Rows[i].Cells[0].Value != null)
                {
                    s = dgv1.Rows[i].Cells[0].Value?.ToString() ?? "";
                    if (s == "")    // empty account name
                    {
                        s = $"Account cells cannot be empty, check {i} row";
                        messerror(s);
                        return (false);
                    }

                    // A name needs at least four characters, because the prefix check reads the
                    // first three and the HYSA case reads s[3].
                    if (s.Length < 4)
                    {
                        s = $"Account names length must be greater than 3 characters, check {i} row";
                        messerror(s);
                        return (false);
                    }

                    // The prefix comparison ignores case: "chk Main" and "Chk Main" both give the
                    // code "CHK".
                    code = s.Substring(0, 3);
                    code = code.ToUpper();
                    bok = false;
                    if (code == "CHK") bok = true;  // checking(operating)
                    if (code == "SAV") bok = true;  // savings
                    if (code == "INV") bok = true;  // investments(volatility expected)
                    if (code == "CRD") bok = true;  // credit cards(revolving debt)
                    if (code == "LNS") bok = true;  // loans(installment debt)
                    if (code == "RET") bok = true;  // retirement(long - term)
                    // Only HYSA counts. A name such as "HYSX Fund" has the code "HYS", but bok
                    // stays false, so it gets the prefix error.
                    if (code == "HYS")              // high - yield savings
                    {
                        // the A in "HYSA" may be uppercase or lowercase
                        if (s[3] == 'A' || s[3] == 'a')
                            bok = true;
                    }
                    if (bok == false)
                    {
                        msg = "Account names must have one of the following prefixes:\r\n";
                        msg += "\r\n";
                        msg += "Chk = checking(operating)\r\n";
                        msg += "Sav = savings\r\n";
                        msg += "Hysa = high - yield savings\r\n";
                        msg += "Inv = investments(volatility expected)\r\n";
                        msg += "Ret = retirement(long - term)\r\n";
                        msg += "Crd = credit cards(revolving debt)\r\n";
                        msg += "Lns = loans(installment debt)\r\n";
                        msg += "\r\n";
                        msg += $"Fix the name {s}, row {i}\r\n";
                        messerror(msg);
                        return (false);
                    }
                    // The sign in column 1 follows the account type: debts (CRD, LNS) get "-" and
                    // every other allowed prefix gets "+". For example, "Lns Car" is marked "-".
                    switch (code)
                    {
                        case "CHK":
                            dgv1.Rows[i].Cells[1].Value = "+";
                            break;

                        case "SAV":
                            dgv1.Rows[i].Cells[1].Value = "+";
                            break;

                        case "INV":
                            dgv1.Rows[i].Cells[1].Value = "+";
                            break;

                        case "CRD":
                            dgv1.Rows[i].Cells[1].Value = "-";
                            break;

                        case "LNS":
                            dgv1.Rows[i].Cells[1].Value = "-";
                            break;

                        case "RET":
                            dgv1.Rows[i].Cells[1].Value = "+";
                            break;

                        case "HYS":
                            dgv1.Rows[i].Cells[1].Value = "+";
                            break;

                    }
                }
                else    // account name cell null
                {
                    s = $"Account cells cannot be empty, check {i} row";
                    messerror(s);
                    return (false);
                }
            }

            return true;
        }





        #endregion Writing

        #region Reading

        private void openToolStripMenuItem_Click(object sender, EventArgs e)
        {
            OpenTable();
        }

        /// <summary>
        /// Lets the user pick a table from csTablesDir, creating that folder if needed, and loads
        /// it into dgv1. The Protected menu check, not the password box, decides whether a .csv or
        /// an .nwl file is expected. CloseTable runs only after the file passes its extension and
        /// content checks, so a rejected file does not reach it.
        /// </summary>
        public void OpenTable()
        {
            string s;
            string csdir = csTablesDir;
            if (!Directory.Exists(csdir))
            {
                Directory.CreateDirectory(csdir);
            }
            //if there is an open table, ask to save it
            if (dgv1.Rows.Count > 1)
            {
                // A table with unsaved changes must be saved or discarded first. A result of -1
                // means the user cancelled or the save did not complete, so opening stops.
                int res = saveIfYouWant();
                if (res == -1) return;
            }

            try
            {
                string filepath;
                if (protectedToolStripMenuItem.Checked == false)
                {
                    openFileDialog1.Title = "Open Csv file";
                    openFileDialog1.Filter = "Csv file|*.csv";
                    //
                    // always start at tables dir, even if there was an active table already (converting, e.g.)
                    //
                    openFileDialog1.InitialDirectory = csdir;

                    if (openFileDialog1.ShowDialog() == DialogResult.Cancel)
                        return;
                    filepath = openFileDialog1.FileName;
                    // The file's content is checked, not just its name: contentType must return 0
                    // on this path.
                    if (contentType(filepath) != 0)
                    {
                        s = "Since your table password box is empty, you need to open a .csv file " +
                            "and the content of \r\n" + filepath + " \r\nfile is not what is expected.";
                        MessageBox.Show(s, nwlName, MessageBoxButtons.OK, MessageBoxIcon.Error);
                        return;
                    }
                    CloseTable();
                    DataTable dt = CsvImporter.Import(filepath, true, ',');

                    // _loading keeps MarkNeedToSave quiet while FillGridFromDataTable adds rows
                    // and columns, so loading a file does not count as an edit.
                    _loading = true;
                    FillGridFromDataTable(dgv1, dt, clearColumns: true);
                    FormatDgv1a();
                    _loading = false;

                    lastTable = pathActiveTable = filepath;
                    this.Text = nwlName + " / " + Path.GetFileName(filepath);
                    UpdateReport();
                    // bNeedToSave is cleared after loading because CloseTable's column removals
                    // run outside _loading and can raise the change events.
                    bNeedToSave = false;
                    // Opening a CSV leaves protected mode: the password panel is hidden, the menu
                    // check is cleared and the password box is emptied. With the box empty, the
                    // next saveAs also chooses CSV.
                    panel7.Visible = false;
                    protectedToolStripMenuItem.Checked = false;
                    txtpw.Text = "";
                    bProtected = false;

                }
                else
                {
                    //
                    // open nwl file
                    //
                    if (txtpw.Text == "")
                    {
                        // If no password has been typed yet, the user is asked for one before
                        // choosing the file; cancelling ends the open with nothing changed.
                        GetString getstring = new GetString("Enter password", "Password", true);
                        if (getstring.ShowDialog() == DialogResult.Cancel)
                            return;
                        txtpw.Text = getstring.texto;
                    }
                    openFileDialog1.Title = "Open NWL file";
                    openFileDialog1.Filter = "NWL file|*.nwl";
                    //
                    // always start at tables dir, even if there was an active table already (converting, e.g.)
                    //
                    openFileDialog1.InitialDirectory = csdir;

                    if (openFileDialog1.ShowDialog() == DialogResult.Cancel)
                        return;

                    filepath = openFileDialog1.FileName;
                    s = Path.GetExtension(filepath);
                    // This comparison is exact, so a file whose extension is written ".NWL" is
                    // rejected here.
                    if (s != ".nwl")
                    {
                        s = "Since your table password box contains a password, you need to open a .nwl file " +
                                            "and you are trying to open a " + s + " file.";
                        MessageBox.Show(s, nwlName, MessageBoxButtons.OK, MessageBoxIcon.Error);
                        return;
                    }
                    // contentType must return 1 for a protected file.
                    if (contentType(filepath) != 1)
                    {
                        s = "Since your table password box contains a password, you need to open a .nwl file " +
                            "and the content of \r\n" + filepath + " \r\n" +
                            "file is not what is expected.";
                        MessageBox.Show(s, nwlName, MessageBoxButtons.OK, MessageBoxIcon.Error);
                        return;
                    }
                    CloseTable();

                    // LedgerFileLoader decrypts with the password box text. Any exception lands in
                    // the catch below, and by then CloseTable has already emptied the grid.
                    LedgerDto dto = LedgerFileLoader.LoadAndDecrypt(filepath, txtpw.Text);
                    fc = FCDeserializer.FromDto(dto);

                    BuildGridFromFC(dgv1, fc);
                    FormatDgv1a();

                    _loading = false;

                    lastTable = pathActiveTable = filepath;
                    this.Text = nwlName + " / " + Path.GetFileName(filepath);
                    UpdateReport();
                    bNeedToSave = false;
                    // Opening an .nwl file switches the form into protected mode and keeps the
                    // password in txtpw, so a later saveAs writes .nwl with the same password.
                    panel7.Visible = true;
                    protectedToolStripMenuItem.Checked = true;
                    bProtected = true;
                }
            }
            catch (Exception ex)
            {
                // Only a failed decryption (InvalidOperationException) means a wrong password.
                messerror(ex is InvalidOperationException ? "Wrong password" : ex.Message);
                // Focus goes back to the password box so the password can be retyped before trying
                // again.
                txtpw.Focus();
            }
        }

        private void saveToolStripMenuItem_Click(object sender, EventArgs e)
        {
            save();
        }

        private void closeToolStripMenuItem_Click(object sender, EventArgs e)
        {
            CloseTableAskingToSave();
        }

        /// <summary>
        /// Closes the table after the save prompt; if the user cancels or the save does not
        /// complete, the table stays open.
        /// </summary>
        public void CloseTableAskingToSave()
        {
            if (dgv1.Rows.Count > 1)
            {
                int res = saveIfYouWant();
                if (res == -1) return;
            }
            CloseTable();
        }

        /// <summary>
        /// Empties the ledger grid down to its fixed columns and clears the report grid, chart
        /// image, advisor text and balance collection, then resets the title and pathActiveTable.
        /// It neither asks about saving nor resets bNeedToSave or the password state.
        /// </summary>
        public void CloseTable()
        {
            if (dgv1 == null) throw new ArgumentNullException(nameof(dgv1));

            // Prevent repaints while we manipulate
            dgv1.SuspendLayout();
            try
            {
                // Rows are cleared first. Then the column at index nNumFreezeCols is removed again
                // and again until only the fixed columns remain.
                dgv1.Rows.Clear();

                // Remove all dynamic columns, keep fixed columns
                while (dgv1.Columns.Count > nNumFreezeCols)
                    dgv1.Columns.RemoveAt(nNumFreezeCols);

                // Clear selection & current cell to avoid stale pointers
                dgv1.ClearSelection();

                dgvr.Rows.Clear();
                pictureBox1.Image = null;
                rtxtAdvisor.Text = "";
                balance.Clear();
            }
            finally
            {
                dgv1.ResumeLayout();
                dgvr.ResumeLayout();
                this.Text = nwlName;
            }
            // An empty pathActiveTable is what sends saveIfYouWant's Yes answer to saveAs instead
            // of save.
            pathActiveTable = "";
        }


        #endregion Reading

        #region Events that set bNeedToSave to true

        /// <summary>
        /// Sets bNeedToSave for every grid change except those made while _loading is true; the
        /// file-loading code sets _loading around filling the grid.
        /// </summary>
        private void MarkNeedToSave()
        {
            if (_loading) return;
            if (bNeedToSave == false)
                bNeedToSave = true;
        }

        /// <summary>
        /// Subscribes the change handlers. It must run only once per grid, because each call adds
        /// another set of lambdas. Layout changes such as column order and width also count as
        /// unsaved changes.
        /// </summary>
        private void HookDgvChangeEvents(DataGridView dgv)
        {
            // 1) Cell edited by user (typing, paste, etc.)
            dgv.CellValueChanged += (s, e) => MarkNeedToSave();

            // 2) Cell is dirty, so commit the edit
            dgv.CurrentCellDirtyStateChanged += (s, e) =>
            {
                // Committing as soon as the cell turns dirty makes CellValueChanged fire right
                // away instead of when the user leaves the cell, so bNeedToSave follows edits as
                // they are made.
                if (dgv.IsCurrentCellDirty)
                    dgv.CommitEdit(DataGridViewDataErrorContexts.Commit);
            };


            // 3) Rows / Columns collection changes
            dgv.RowsAdded += (s, e) => MarkNeedToSave();
            dgv.RowsRemoved += (s, e) => MarkNeedToSave();
            dgv.Columns.CollectionChanged += (s, e) => MarkNeedToSave();

            // 4) User reordered or resized columns (design/layout)
            dgv.ColumnDisplayIndexChanged += (s, e) => MarkNeedToSave();
            dgv.ColumnWidthChanged += (s, e) => MarkNeedToSave();
        }

        /// <summary>
        /// The flag starts clear, and the handlers are attached once, when the form loads.
        /// </summary>
        private void Form1_Load(object sender, EventArgs e)
        {
            bNeedToSave = false;
            HookDgvChangeEvents(dgv1);
        }

        #endregion

        #region Edit changes

        /// <summary>
        /// Reports whether two snapshot columns, those from nNumFreezeCols onward, have the same
        /// header after trimming, compared without case under the current culture. For example, "
        /// q1 " and "Q1" collide, and so do two blank headers, which both become "". The fixed
        /// columns are not checked.
        /// </summary>
        bool HasDuplicateSnapshotHeaders()
        {
            if (dgv1 == null) throw new ArgumentNullException(nameof(dgv1));

            var seen = new HashSet<string>(StringComparer.CurrentCultureIgnoreCase);

            for (int c = nNumFreezeCols; c < dgv1.Columns.Count; c++)
            {
                var name = dgv1.Columns[c].HeaderText?.Trim() ?? "";
                if (!seen.Add(name))
                    return true;
            }
            return false;
        }

        #endregion

        #region Delete operations

        // ---- DeleteColumns ---------------------------------------------------------
        // Deletes selected columns (indices >= nNumFreezeCols) safely and efficiently.
        private void DeleteColumnsFromSelectedCellsSafe()
        {
            if (dgv1 == null) throw new ArgumentNullException(nameof(dgv1));
            if (dgv1.SelectedCells.Count == 0) return;

            // 1) Collect distinct, desc indices (ignore frozen columns)
            var targets = dgv1.SelectedCells
                              .Cast<DataGridViewCell>()
                              .Select(c => c.ColumnIndex)
                              .Where(i => i >= nNumFreezeCols)     // never remove fixed columns
                              .Distinct()
                              .OrderByDescending(i => i)           // remove from the end
                              .ToList();

            // Distinct lists a column once even when several of its cells are selected. A
            // selection made only of fixed-column cells leaves nothing to delete, so the method
            // returns before touching the grid or the report.
            if (targets.Count == 0) return;

            dgv1.SuspendLayout(); // reduce repaint/layout churn during bulk changes
            try
            {
                dgv1.EndEdit(); // commit any in-place edit

                // Example: with columns 4 and 6 selected, 6 is removed first and 4 still points to
                // the same column; removing 4 first would shift the old column 6 to index 5.
                foreach (int idx in targets)
                {
                    if (idx >= 0 && idx < dgv1.Columns.Count)
                        dgv1.Columns.RemoveAt(idx);       // desc order ensures indices are valid
                }
            }
            finally
            {
                dgv1.ResumeLayout();                   // single repaint
            }
            // Each column removal also reaches MarkNeedToSave through Columns.CollectionChanged,
            // so the deletion counts as an unsaved change before the report is rebuilt.
            UpdateReport();
        }

        // ---- DeleteRows ------------------------------------------------------------
        // Deletes selected rows safely, skipping the new-row template.
        private void DeleteSelectedRows()
        {
            // The confirmation comes before any check, and a No answer returns at once. Only rows
            // in SelectedRows, which a full-row selection fills, are removed.
            cs = "Are you absolutely sure you want to delete selected rows?";
            dlgres = MessageBox.Show(cs, nwlName, MessageBoxButtons.YesNo, MessageBoxIcon.Question);
            if (dlgres == DialogResult.No)
                return;
            if (dgv1 == null) throw new ArgumentNullException(nameof(dgv1));
            if (dgv1.SelectedRows.Count == 0) return;

            dgv1.SuspendLayout();
            try
            {
                // Rows are removed from the highest index down so the indices of rows still
                // waiting stay valid; with rows 2 and 5 selected, 5 goes first.
                foreach (DataGridViewRow row in dgv1.SelectedRows.Cast<DataGridViewRow>().OrderByDescending(r => r.Index))
                {
                    // ignore the “new row” template row
                    if (!row.IsNewRow)
                        dgv1.Rows.RemoveAt(row.Index);
                }
            }
            finally
            {
                dgv1.ResumeLayout();
            }
            UpdateReport();
        }        

        #endregion

        #region Delete menu options

        private void selectedColumnToolStripMenuItem_Click(object sender, EventArgs e)
        {
            DeleteSelectedColumns();
        }

        private void selectedColumnsToolStripMenuItem_Click(object sender, EventArgs e)
        {
            DeleteSelectedColumns();
        }

        /// <summary>
        /// Both column-delete menu items share this confirmation, and only a Yes answer reaches the
        /// deletion.
        /// </summary>
        private void DeleteSelectedColumns()
        {
            cs = "Are you absolutely sure you want to delete selected columns?";
            dlgres = MessageBox.Show(cs, nwlName, MessageBoxButtons.YesNo, MessageBoxIcon.Question);
            if (dlgres == DialogResult.Yes)
                DeleteColumnsFromSelectedCellsSafe();
        }

        private void selectedRowToolStripMenuItem_Click(object sender, EventArgs e)
        {
            DeleteSelectedRows();
        }

        private void selectedRowsToolStripMenuItem_Click(object sender, EventArgs e)
        {
            DeleteSelectedRows();
        }

        #endregion


        /// <summary>
        /// Writes the window's left, top, width and height as four key=value lines to FT.losi. The
        /// path is joined by plain concatenation, so csAppDataDir must already end with a directory
        /// separator. A write failure throws to the caller.
        /// </summary>
        private void saveLosi()
        {
            string csFile = csAppDataDir + "FT.losi";
            string[] data = new string[4];

            data[0] = $"X={this.Left}";
            data[1] = $"Y={this.Top}";
            data[2] = $"Width={this.Width}";
            data[3] = $"Height={this.Height}";

            File.WriteAllLines(csFile, data);

        }

        /// <summary>
        /// Writes six lines to FT.sett in the fixed order that loadSett reads by position: the two
        /// splitter positions, language, selected tab, lastTable and the welcome flag.
        /// </summary>
        private void saveSett()
        {
            string cs = "";

            double d1 = (double)splitContainer1.SplitterDistance / (double)splitContainer1.Height;
            double d2 = (double)splitContainer2.SplitterDistance / (double)splitContainer2.Width;

            cs += $"SplitterDistance1={d1}" + "\r\n";
            cs += $"SplitterDistance2={d2}" + "\r\n";
            cs += $"language={language}" + "\r\n";
            cs += $"tabindex={tabControl1.SelectedIndex}" + "\r\n";
            // No line break follows lastTable here because the next append starts with one.
            cs += $"lastTable={lastTable}";
            cs += $"\r\nshowWelcome={blaunchGuide}";

            File.WriteAllText(csAppDataDir + "FT.sett", cs);


        }

        /// <summary>
        /// Restores the settings written by saveSett, matching lines by position and taking each
        /// value after its first '='. A missing file returns false and turns on the welcome guide.
        /// A shorter file gets defaults for the missing lines: splitters at half, language 0, the
        /// first tab and an empty lastTable. A parse error returns false and keeps the settings
        /// already applied.
        /// </summary>
        bool loadSett()
        {
            double fraction;

            string cs = "";
            string csFile = csAppDataDir + "FT.sett";

            if (!File.Exists(csFile))
            {
                blaunchGuide = true;
                return false;
            }
            try
            {
                string[] ls = File.ReadAllLines(csFile);
                int nl = ls.Length;
                if (nl > 0)
                {
                    cs = getLineVal(ls[0]);
                    fraction = Convert.ToDouble(cs);
                    // Example: a stored 0.4 with a container height of 500 gives a splitter
                    // distance of 200.
                    splitContainer1.SplitterDistance = (int)(fraction * splitContainer1.Height);
                }
                else splitContainer1.SplitterDistance = (int)(0.5 * splitContainer1.Height);

                if (nl > 1)
                {
                    cs = getLineVal(ls[1]);
                    fraction = Convert.ToDouble(cs);
                    splitContainer2.SplitterDistance = (int)(fraction * splitContainer2.Width);
                }
                else splitContainer2.SplitterDistance = (int)(0.5 * splitContainer2.Width);

                if (nl > 2)
                {
                    cs = getLineVal(ls[2]);
                    language = Convert.ToInt32(cs); // only "0" or "1" saved in file
                }
                else language = 0;

                if (nl > 3)
                {
                    cs = getLineVal(ls[3]);
                    int ndx = Convert.ToInt32(cs);
                    tabControl1.SelectedIndex = ndx;
                }
                else tabControl1.SelectedIndex = 0;

                if (nl > 4)
                {
                    // lastTable keeps everything after the first '=', so a path that itself
                    // contains '=' comes back whole.
                    lastTable = getLineVal(ls[4]);
                }
                else lastTable = "";

                // With no sixth line, blaunchGuide keeps whatever value it already had.
                if (nl > 5)
                    blaunchGuide = Convert.ToBoolean(getLineVal(ls[5]));

                // csDefaultView is set only when every line parsed, since an exception skips this
                // step.
                csDefaultView = "Details";
            }
            catch (Exception)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Returns the text after the first '=', or an empty string when there is no '=' or nothing
        /// follows it: "Y=40" gives "40", while "Y=" and "Y" both give "".
        /// </summary>
        string getLineVal(string csin)
        {
            int nv = csin.IndexOf('=');
            if (nv == -1) return "";
            if (nv >= csin.Length - 1) return "";
            return csin.Substring(nv + 1);
        }

        /// <summary>
        /// Fills the profile fields from getUserProfile and applies its protected-mode flag; if
        /// that call fails, it returns false and changes nothing.
        /// </summary>
        bool loadUP()
        {
            int age, dependents;
            decimal income, fixedExpenses;
            bool useForReport, protectedMode;
            if (!getUserProfile(out age, out income, out fixedExpenses, out dependents, out useForReport, out protectedMode))
                return false;
            txt_age.Text = $"{age}";
            // Money values are shown with a leading $ and two decimals; saveUP trims the $ off
            // again before parsing.
            txt_mon_income.Text = $"${income:F2}";
            txt_fix_expens.Text = $"${fixedExpenses:F2}";
            txt_num_dependents.Text = $"{dependents}";
            if (useForReport)
                chk_use_for_rep.Checked = true;
            else
                chk_use_for_rep.Checked = false;

            // protectedMode
            bProtected = protectedMode;
            // Protected mode shows the password panel and checks the menu item; unprotected mode
            // hides the panel and clears any password.
            if (protectedMode == true)
            {
                panel7.Visible = true;
                protectedToolStripMenuItem.Checked = true;
            }
            else
            {
                panel7.Visible = false;
                protectedToolStripMenuItem.Checked = false;
                txtpw.Text = "";
            }

            return true;
        }

        /// <summary>
        /// Checks the four profile text boxes, then writes them and the two flags to
        /// userprofile.txt as six lines: age, income, fixed expenses, dependents, use-for-report
        /// and protected mode. Empty boxes skip the check. On a format error the user is asked
        /// whether to continue: No returns false, which cancels the form closing; Yes returns true
        /// without writing, so the previous profile file stays as it was.
        /// </summary>
        bool saveUP()
        {
            string cs;
            // check if it is ok to save
            if (txt_age.Text != "")
            {
                try
                {
                    Convert.ToInt32(txt_age.Text);
                }
                catch (Exception)
                {
                    cs = "Profile cannot be saved, a format error in age was found.\r\n" +
                             "Do you wanto to continue?";
                    if (MessageBox.Show(cs, nwlName,
                                 MessageBoxButtons.YesNo,
                                 MessageBoxIcon.Question) == DialogResult.No)
                        return false;

                    return true;
                }
            }
            if (txt_mon_income.Text != "")
            {
                try
                {
                    // The $ added by loadUP is trimmed before parsing, so "$1200.50" is checked as
                    // 1200.50.
                    Convert.ToDouble(txt_mon_income.Text.Trim('$'));
                }
                catch (Exception)
                {
                    cs = "Profile cannot be saved, a format error in Monthly Income was found.\r\n" +
                             "Do you wanto to continue?";
                    if (MessageBox.Show(cs, nwlName,
                                 MessageBoxButtons.YesNo,
                                 MessageBoxIcon.Question) == DialogResult.No)
                        return false;

                    return true;
                }
            }
            if (txt_fix_expens.Text != "")
            {
                try
                {
                    Convert.ToDouble(txt_fix_expens.Text.Trim('$'));
                }
                catch (Exception)
                {
                    cs = "Profile cannot be saved, a format error in Fixed Expenses was found.\r\n" +
                             "Do you wanto to continue?";
                    if (MessageBox.Show(cs, nwlName,
                                 MessageBoxButtons.YesNo,
                                 MessageBoxIcon.Question) == DialogResult.No)
                        return false;

                    return true;
                }
            }
            if (txt_num_dependents.Text != "")
            {
                try
                {
                    Convert.ToInt32(txt_num_dependents.Text);
                }
                catch (Exception)
                {
                    cs = "Profile cannot be saved, a format error in Number of dependents was found.\r\n" +
                             "Do you wanto to continue?";
                    if (MessageBox.Show(cs, nwlName,
                                 MessageBoxButtons.YesNo,
                                 MessageBoxIcon.Question) == DialogResult.No)
                        return false;

                    return true;
                }
            }

            string csFile = csAppDataDir + "userprofile.txt";
            try
            {
                // The values are normalized before writing: age is clamped to 0..120, and empty or
                // unparsable numbers become "0", so a blank age box is saved as "0".
                string age = checkAge(txt_age.Text.Trim('$'));
                string income = checkIfDouble(txt_mon_income.Text.Trim('$'));
                string fixedExpenses = checkIfDouble(txt_fix_expens.Text.Trim('$'));
                string dependents = checkIfInt(txt_num_dependents.Text);

                cs = $"{age}\r\n{income}\r\n{fixedExpenses}\r\n{dependents}";
                if (chk_use_for_rep.Checked)
                    cs += "\r\ntrue";
                else
                    cs += "\r\nfalse";

                // The protected flag comes from the menu check, and loadUP reads it back into
                // bProtected.
                if (protectedToolStripMenuItem.Checked)
                    cs += "\r\ntrue";
                else
                    cs += "\r\nfalse";

                File.WriteAllText(csFile, cs);
                return true;
            }
            catch (Exception)
            {
                // A write failure returns false, which also keeps the form open.
                return false;
            }
        }

        /// <summary>
        /// Returns the input text unchanged when Convert.ToInt32 accepts it, otherwise "0"; an
        /// empty string also gives "0".
        /// </summary>
        string checkIfInt(string csin)
        {
            try
            {
                Convert.ToInt32(csin);
                return csin;
            }
            catch (Exception)
            {
                return "0";
            }
        }

        string checkIfDouble(string csin)
        {
            try
            {
                Convert.ToDouble(csin);
                return csin;
            }
            catch (Exception)
            {
                return "0";
            }
        }

        /// <summary>
        /// Clamps a whole-number age to 0..120: "150" gives "120", "-3" gives "0", "abc" gives "0",
        /// and "45" is kept.
        /// </summary>
        string checkAge(string csin)
        {
            try
            {
                int n = Convert.ToInt32(csin);
                if (n > 120) return "120";
                if (n < 0) return "0";
                return csin;
            }
            catch (Exception)
            {
                return "0";
            }
        }

        /// <summary>
        /// Opens a table from a known path with no file dialog or save prompt, choosing the format
        /// by extension in any case. A missing file or an unknown extension returns with the
        /// current table untouched. A .csv file is read without the contentType check that
        /// OpenTable makes. An .nwl file always asks for its password, which replaces the password
        /// box text. Exceptions from import or decryption are not caught here and reach the caller.
        /// </summary>
        private void OpenFile(string filep)
        {
            if (!File.Exists(filep))
                return;

            string csext = Path.GetExtension(filep).ToUpper();
            if (csext == ".CSV")
            {
                CloseTable();
                DataTable dt = CsvImporter.Import(filep, true, ',');

                _loading = true;
                FillGridFromDataTable(dgv1, dt, clearColumns: true);
            }
            else if (csext == ".NWL")
            {
                GetString getstring = new GetString("Password to open the last table you worked with", "Password", true);
                if (getstring.ShowDialog() == DialogResult.Cancel)
                    return;

                txtpw.Text = getstring.texto;

                LedgerDto dto = LedgerFileLoader.LoadAndDecrypt(filep, txtpw.Text);
                fc = FCDeserializer.FromDto(dto);

                BuildGridFromFC(dgv1, fc);
            }
            else return;

            // After adding rows complete, set your flag to false
            
            FormatDgv1a();
            // In the CSV case _loading stays set through FormatDgv1a, so any changes it makes do
            // not mark the table as changed.
            _loading = false;

            pathActiveTable = filep;
            this.Text = nwlName + " / " + Path.GetFileName(filep);
            UpdateReport();
            // bNeedToSave is cleared last, after the rows, columns and report have settled.
            bNeedToSave = false;

            // The protected state follows the file type, as it does in OpenTable.
            if (csext == ".CSV")
            {
                panel7.Visible = false;
                protectedToolStripMenuItem.Checked = false;
                txtpw.Text = "";
                bProtected = false;
            }
            else if (csext == ".NWL")
            {
                panel7.Visible = true;
                protectedToolStripMenuItem.Checked = true;
                bProtected = true;
            }
        }



        /// <summary>
        /// Keeps a restored window on screen. If its rectangle touches no screen's working area, it
        /// gets a 300×625 size centred on the primary screen. Otherwise it is shrunk to fit the
        /// working area of the first screen it touches and moved inside it.
        /// </summary>
        private void EnsureWindowIsVisible(Point lo, Size si)
        {
            // Combine location and size to get the full window rectangle
            var windowBounds = new Rectangle(lo, si);

            // Find a screen that the window intersects with
            var screen = Screen.AllScreens.FirstOrDefault(screen => screen.WorkingArea.IntersectsWith(windowBounds));

            // If no screen is found, use the primary screen and set the default position
            if (screen == null)
            {
                var primaryScreen = Screen.PrimaryScreen ?? Screen.AllScreens.First();
                this.Size = new Size(300, 625);
                this.Location = new Point(
                    primaryScreen.WorkingArea.Left + (primaryScreen.WorkingArea.Width - this.Width) / 2,
                    primaryScreen.WorkingArea.Top + (primaryScreen.WorkingArea.Height - this.Height) / 2);
                return;
            }

            // Get the working area of the screen the window intersects with
            var workingArea = screen.WorkingArea;

            // Fit the size within the working area
            var fittedSize = new Size(
                Math.Min(si.Width, workingArea.Width),
                Math.Min(si.Height, workingArea.Height));

            // Adjust the location to keep the window within the working area
            var fittedLocation = new Point(
                Math.Max(workingArea.Left, Math.Min(lo.X, workingArea.Right - fittedSize.Width)),
                Math.Max(workingArea.Top, Math.Min(lo.Y, workingArea.Bottom - fittedSize.Height)));

            // Set the final size and position
            this.Size = fittedSize;
            // Example: with a working area 1920 wide starting at 0, a 400-wide window at X 1800
            // keeps its width of 400 and moves to X = max(0, min(1800, 1920 − 400)) = 1520.
            this.Location = fittedLocation;
        }

        /// <summary>
        /// When bCloseNoWarning is false, closing stops if the save prompt is cancelled or the save
        /// does not complete, or if saveUP returns false. When bCloseNoWarning is set, nothing is
        /// prompted or written.
        /// </summary>
        private void Form1_FormClosing(object sender, FormClosingEventArgs e)
        {
            if (! bCloseNoWarning)
            {
                int res = saveIfYouWant();
                if (res == -1)
                {
                    e.Cancel = true;
                    return;
                }
                // saveLosi and saveSett run before saveUP, so even a close that saveUP cancels has
                // already stored the window position and settings.
                saveLosi();
                saveSett();
                if (!saveUP())
                {
                    e.Cancel = true;
                }
            }
        }

        /// <summary>
        /// Asks whether to save when bNeedToSave is set and the grid holds a data row besides the
        /// new-row template. Returns 0 when the caller may go on (nothing to save, saved, or
        /// discarded). Returns -1 when it must stop: Cancel, closing the box, or a save that left
        /// bNeedToSave set.
        /// </summary>
        int saveIfYouWant()
        {
            if ((bNeedToSave) && (dgv1.Rows.Count > 1))
            {   // need to save
                switch (MessageBox.Show("Do you want to save active table?",
                                nwlName,
                                MessageBoxButtons.YesNoCancel,
                                MessageBoxIcon.Question))
                {
                    case DialogResult.Yes: //save the file chosen
                        // With no path for the active table yet, the user must choose one through
                        // saveAs.
                        if (pathActiveTable == "")
                            saveAs();
                        else
                            save();
                        // A save abandoned or failed inside saveAs or save leaves the changes
                        // unsaved, and the caller stops as on Cancel.
                        return bNeedToSave ? -1 : 0;

                    case DialogResult.No:  //donot save and exit
                        // Discarding clears the grid and report controls as CloseTable does, but
                        // leaves the title, pathActiveTable and bNeedToSave as they were.
                        dgv1.Rows.Clear();
                        // Remove all dynamic columns, keep fixed columns
                        while (dgv1.Columns.Count > nNumFreezeCols)
                            dgv1.Columns.RemoveAt(nNumFreezeCols);

                        // Clear selection & current cell to avoid stale pointers
                        dgv1.ClearSelection();
                        dgvr.Rows.Clear();
                        pictureBox1.Image = null;
                        rtxtAdvisor.Text = "";
                        balance.Clear();
                        return 0;

                    default:
                        return -1;
                }
            }
            return 0;
        }
    }
}
