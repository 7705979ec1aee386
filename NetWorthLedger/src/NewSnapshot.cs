/*
 * Collects one balance per account for a chosen date and time and appends it as a new column to a
 * grid passed in from the owner form. The constructor stores the owner form and its grid, scrolls
 * that grid to its newest column, then styles the local grid and titles its money column with the
 * picked date and time. The two pickers' change events keep that title current. EnterAccounts
 * loads account rows and their sign, and setData and setDate can prefill values. OK refuses a date
 * older than the newest existing column, then CopyLastColumn validates and copies the balances and
 * the owner form's report is refreshed.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace NetWorthLedger
{
    public class NewSnapshot : Form
    {
        /// <summary>
        /// Owner form, used to turn a month number into the header's month text and to refresh its
        /// report after a successful copy.
        /// </summary>
        Form1 f1;
        /// <summary>
        /// Grid that receives each new snapshot column; OK reads its last header to compare dates.
        /// </summary>
        DataGridView dgvf1;

        public int yea = 0;
        public int mon = 0;
        public int day = 0;
        public int hou = 0;
        public int min = 0;

        private System.ComponentModel.IContainer components = null;
        private Panel panel1;
        private Panel panel2;
        private Panel panel3;
        private Panel panel4;
        private DateTimePicker dateTimePicker1;
        private Button btnCancel;
        private Button btnOK;
        private DataGridView dgv1;
        private DateTimePicker dtpTime;
        private ToolTip toolTip1;
        private Label lblHelp;
        private DataGridViewTextBoxColumn Accounts;
        private DataGridViewTextBoxColumn masmen;
        private DataGridViewTextBoxColumn intrate;
        private DataGridViewTextBoxColumn money;

        public NewSnapshot(Form1 f1, DataGridView dgvf1)
        {
            this.InitializeComponent();

            // f1 must be set before Init runs, because Init builds the money column header through
            // f1.
            this.f1 = f1;
            this.dgvf1 = dgvf1;

            this.ScrollToLastColumn(dgvf1);

            this.Init();
        }

        private void Init()
        {
            ConfigurarRelojMilitar();

            this.Formatdgv1();

            this.ActualizarFechaCompleta();
        }

        private void ConfigurarRelojMilitar()
        {
            // Replaces the designer's Time format with a 24-hour HH:mm up-down field, which
            // matches the HHmm part of the header, so a time read back from a header has minutes
            // but no seconds.
            dtpTime.Format = DateTimePickerFormat.Custom;
            dtpTime.CustomFormat = "HH:mm";
            dtpTime.ShowUpDown = true;
        }

        public void Formatdgv1()
        {
            // Columns 0 to 3 are Accounts, +/-, interest rate and money, in the order
            // InitializeComponent adds them; the finally block resumes layout even if a column
            // index throws.
            this.dgv1.SuspendLayout();

            try
            {
                this.dgv1.Columns[1].DefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleCenter;
                this.dgv1.Columns[2].DefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleRight;

                this.dgv1.EnableHeadersVisualStyles = false;
                this.dgv1.ColumnHeadersDefaultCellStyle.BackColor = Color.FromArgb(170, 227, 178); // Verde claro que llama la atencion;
                this.dgv1.Columns[3].DefaultCellStyle.Format = "C2";
                this.dgv1.Columns[3].DefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleRight;
                // At display time dgv1_CellFormatting rewrites every value in this column that
                // parses as a decimal with C2, taking over from this Format.
                this.dgv1.Columns[3].DefaultCellStyle.Format = "$ #,##0.00";

                this.dgv1.ColumnHeadersDefaultCellStyle.ForeColor = Color.Black;
                this.dgv1.ColumnHeadersDefaultCellStyle.Font = new Font("Consolas", 9f, FontStyle.Regular);
            }
            finally
            {
                this.dgv1.ResumeLayout();
                this.dgv1.Refresh();
            }
        }

        //**Botones**
        private void btnCancel_Click(object sender, EventArgs e)
        {
            this.DialogResult = DialogResult.Cancel;
            this.Close();
        }

        private void btnOK_Click(object sender, EventArgs e)
        {
            this.OK();
        }

        private void dgv1_CellFormatting(object sender, DataGridViewCellFormattingEventArgs e)
        {
            // Text is parsed with the current culture, so under a culture that uses '.' as its
            // decimal separator, typed 1234.5 shows as 1,234.50 with that culture's currency
            // symbol; text that does not parse is shown unchanged, and CopyLastColumn later flags
            // it.
            if (e.ColumnIndex == 3 && e.Value != null)
            {
                // Si el valor es parseable como decimal, darle formato moneda
                if (decimal.TryParse(e.Value.ToString(), out decimal valor))
                {
                    e.Value = valor.ToString("C2");
                    e.FormattingApplied = true;
                }
            }
        }

        /// <summary>
        /// Rebuilds dgv1 from dgv's rows, taking the name from column 0 and the rate from column 2
        /// and deriving the sign with checkAccountName. The last row of dgv is skipped, which drops
        /// the empty new-row line that a grid shows when users may add rows. On the first bad name
        /// it shows the error and returns false, leaving the rows added before that name in dgv1.
        /// </summary>
        public bool EnterAccounts(DataGridView dgv)
        {
            this.dgv1.Rows.Clear();

            int nfilas = dgv.Rows.Count;
            for (int i = 0; i < nfilas - 1; i++)
            {
                // A null name becomes empty and so fails the length check.
                string csname = dgv.Rows[i].Cells[0].Value?.ToString() ?? string.Empty;

                if (!this.checkAccountName(csname, out string csMasMenos, out string csError) )
                {
                    MessageBox.Show(csError);
                    return false;
                }

                string csinterestrate = dgv.Rows[i].Cells[2].Value?.ToString() ?? string.Empty;

                this.dgv1.Rows.Add(new object[]
                {
                    csname,
                    csMasMenos,
                    csinterestrate

                });
            }

            return true;
        }

        /// <summary>
        /// The sign comes from the first three letters, case-insensitive: "Crd" and "Lns" are owed
        /// (-), "Chk", "Sav", "Ret" and "Inv" are owned (+). "HYSA" keeps the default "+". For
        /// example "hysa01" passes, but "hyss01" fails, because after "HYS" the fourth character
        /// must be an A, in either case, as checkTable accepts it.
        /// </summary>
        private bool checkAccountName(string csname, out string csMasMenos, out string csError )
        {
            csMasMenos = "+";
            csError = "";

            // Only a 4-character minimum is checked, so "Chk" alone fails while "Chk1" passes.
            if (csname.Length < 4)
            {
                csError =
                    "The account name must be at least 4 characters long.";

                return false;
            }

            // Upper-casing before cutting the prefix makes "sav", "Sav" and "SAV" compare alike.
            string csfirst3 = csname.ToUpper();
            csfirst3 = csfirst3.Substring(0, 3);

            if (csfirst3 == "CRD" || csfirst3 == "LNS")
            {
                csMasMenos = "-";
                return true;
            }
            else if (csfirst3 == "CHK" || csfirst3 == "SAV" || 
                csfirst3 == "RET" || csfirst3 == "INV" )
            {
                csMasMenos = "+";
                return true;
            }
            else if (csfirst3 == "HYS" )
            {
                if (csname.Length > 3)
                {
                    if (csname[3] == 'A' || csname[3] == 'a')
                    {
                        return true;// word HYSA
                    }
                }
            }
            // Reached by unknown prefixes and by HYS without a following A; csMasMenos is still
            // "+", but callers stop on false.
            csError =
                $"Account name {csname} is not accepted.\r\n" +
                $"A bank account name must begin with \"Chk\" or \"Sav\" or \"Inv\" or \"HYSA\" or \"Ret\" or \"Crd\" or \"Lns\".";
            return false;
        }

        private void NewSnapshot_Resize(object sender, EventArgs e)
        {
        }

        // Mostrar en tiempo real la fecha completa (fecha + hora) en columnHeaderText1
        //**Eventos de cambio (actualización dinámica)**
        private void ActualizarFechaCompleta()
        {
            // Obtener fecha y hora del DateTimePicker originales
            DateTime fecha = dateTimePicker1.Value.Date; // solo la fecha
            // Only the time of day is taken from dtpTime and only the date from dateTimePicker1,
            // since each picker's Value carries both parts.
            TimeSpan hora = dtpTime.Value.TimeOfDay;     // solo la hora

            // Combinar en un solo DateTime
            DateTime dt = fecha.Add(hora);

            // Actualizar el header de Column3
            ActualizarHeaderColumna3(dt);
        }

        /// <summary>
        /// The header becomes the month text from f1 followed by day, two-digit year and 24-hour
        /// time, as in Mmm05_yy_1430. GetDateFromLastHeader parses this same layout back once
        /// CopyLastColumn has copied the header to the owner grid. The Count check skips the update
        /// if the money column is missing.
        /// </summary>
        private void ActualizarHeaderColumna3(DateTime dt)
        {
            if (dgv1.Columns.Count > 3)
            {
                string mes = this.f1.monthCharFromMonthNum(dt.Month);
                dgv1.Columns[3].HeaderText =
                    $"{mes}{dt:dd_yy_HHmm}";
            }
        }

        /// <summary>
        /// Both pickers rebuild the header on each change, so it follows the current selection.
        /// </summary>
        private void dateTimePicker1_ValueChanged(object sender, EventArgs e)
        {
            ActualizarFechaCompleta();
        }

        private void dtpTime_ValueChanged(object sender, EventArgs e)
        {
            ActualizarFechaCompleta();
        }

        /// <summary>
        /// Reads the date from dgv's last column header by fixed positions: 0-2 month text, 3-4
        /// day, 6-7 year within 2000-2099, 9-10 hour, 11-12 minute; positions 5 and 8 are not
        /// checked. Any failure, such as a short header, non-digits, an unknown month or an
        /// impossible date, is rethrown as one Exception carrying the inner message.
        /// </summary>
        public DateTime GetDateFromLastHeader(DataGridView dgv)
        {
            if (dgv.Columns.Count == 0)
                throw new Exception("El DataGridView no tiene columnas.");

            string encabezado = dgv.Columns[dgv.Columns.Count - 1].HeaderText;

            try
            {
                // Formato esperado: Mmmdd_yy_HHmm (13 caracteres)
                string mesAbbr = encabezado.Substring(0, 3);                // Mmm
                int dia = int.Parse(encabezado.Substring(3, 2));            // dd
                int anio = int.Parse(encabezado.Substring(6, 2)) + 2000;        // aa → yyyy
                int hora = int.Parse(encabezado.Substring(9, 2));           // hh
                int minuto = int.Parse(encabezado.Substring(11, 2));         // mm

                int numeroMes = GetMonthNumFromChar(mesAbbr);

                return new DateTime(anio, numeroMes, dia, hora, minuto, 0);
            }
            catch (Exception ex)
            {
                throw new Exception("El formato del encabezado no es válido: " + ex.Message);
            }
        }
        /// <summary>
        /// Matching is exact and case-sensitive, so "Mar" gives 3 while "MAR" throws.
        /// </summary>
        private int GetMonthNumFromChar(string monthAbbr)
        {
            string[] meses = { "Jan", "Feb", "Mar", "Apr", "May", "Jun", "Jul", "Aug", "Sep", "Oct", "Nov", "Dec" };
            int index = Array.IndexOf(meses, monthAbbr);

            if (index == -1)
                throw new Exception("Mes no reconocido: " + monthAbbr);

            return index + 1; // 1-based
        }

        /// <summary>
        /// Copies source's last column into a new column at the end of target in two passes. First
        /// every non-blank cell must parse as a decimal: bad cells are painted red on pink, good
        /// ones reset to black on white, and if any fail nothing is copied and false is returned.
        /// Then the column is cloned with its header, target gets rows up to source's row count,
        /// and values are written row by row, matched by index only.
        /// </summary>
        public bool CopyLastColumn(DataGridView source, DataGridView target)
        {
            if (source.Columns.Count == 0) return false;

            int colIdx = source.Columns.Count - 1;
            bool hayErrores = false;

            // Verificar valores en columna origen
            for (int i = 0; i < source.Rows.Count; i++)
            {
                var cell = source.Rows[i].Cells[colIdx];
                var val = cell.Value;

                // Blank cells pass validation; the copy pass stores them as 0.
                if (val == null || string.IsNullOrWhiteSpace(val.ToString()))
                    continue;

                if (!decimal.TryParse(val.ToString(), out _))
                {
                    cell.Style.BackColor = Color.MistyRose;
                    cell.Style.ForeColor = Color.Red;
                    hayErrores = true;
                }
                else
                {
                    cell.Style.BackColor = Color.White;
                    cell.Style.ForeColor = Color.Black;
                }
            }

            if (hayErrores)
            {
                MessageBox.Show("Non-numeric values found.", "Invalid data", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return false;
            }

            // Agregar columna
            DataGridViewColumn template = source.Columns[colIdx];
            // The template column in source also gets C2, so the decimals written back into source
            // show as currency too.
            template.DefaultCellStyle.Format = "C2";
            template.DefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleRight;

            var newCol = (DataGridViewColumn)template.Clone();
            // Ticks give the clone a name that differs from columns added at other moments.
            newCol.Name = "col_" + DateTime.Now.Ticks.ToString();
            // Copying the header carries the date text that GetDateFromLastHeader later reads from
            // target.
            newCol.HeaderText = template.HeaderText;
            newCol.DefaultCellStyle.Format = "C2";
            newCol.DefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleRight;

            target.Columns.Add(newCol);
            newCol.DisplayIndex = target.Columns.Count - 1; // Mono's clone keeps the template's place

            // Crear filas si hace falta
            if (target.Rows.Count < source.Rows.Count)
            {
                // Only missing rows are added; target rows beyond source's count get no value in
                // the new column.
                for (int i = target.Rows.Count; i < source.Rows.Count; i++)
                    target.Rows.Add();
            }

            // Copiar los valores
            int idxNueva = target.Columns.Count - 1;

            for (int i = 0; i < source.Rows.Count; i++)
            {
                DataGridViewCell cell = source.Rows[i].Cells[colIdx];
                // Null turns into "0" and empty text fails to parse, so both give 0; the decimal
                // is stored in both grids, so source cells now hold numbers instead of typed text.
                decimal.TryParse(cell.Value?.ToString() ?? "0", out decimal valor);

                target.Rows[i].Cells[idxNueva].Value = valor;
                cell.Value = valor;
            }

            // Scroll al final
            target.FirstDisplayedScrollingColumnIndex = idxNueva;

            // Refrescar
            source.Invalidate();//For update decimals
            target.Invalidate();//update new column 

            return true;
        }


        public void ScrollToLastColumn(DataGridView dgv)
        {
            if (dgv.Columns.Count > 0)
            {
                int lastIndex = dgv.Columns.Count - 1;
                if (lastIndex < 3) return;//this happens when you have no snapshots, only Accounts and rates columns
                dgv.FirstDisplayedScrollingColumnIndex = lastIndex;
            }
        }

        /// <summary>
        /// Only a strictly older date is refused. Header times have no seconds, so when the last
        /// header reads 14:30, a new 14:30 with 45 seconds passes. Any exception, including one
        /// from a malformed last header, is shown and the dialog stays open; it closes with OK only
        /// after the copy succeeds and f1's report is refreshed.
        /// </summary>
        private void OK()
        {
            try
            {

                // More than three columns means the owner grid already holds a snapshot column
                // after its first three columns.
                if (dgvf1.Columns.Count > 3)
                {
                    DateTime LastDateRecorded = this.GetDateFromLastHeader(dgvf1);

                    DateTime datenew = new DateTime(dateTimePicker1.Value.Year,
                        dateTimePicker1.Value.Month,
                        dateTimePicker1.Value.Day, 
                        dtpTime.Value.Hour, 
                        dtpTime.Value.Minute, 
                        dtpTime.Value.Second);
                    if (LastDateRecorded > datenew)
                    {
                        MessageBox.Show(
                            $"Last date recorded={LastDateRecorded}\r\n" +
                            $"New snapshot date={datenew}\r\n" +
                            $"You are trying to add a snapshot that is older than the last one recorded" );

                        return; //Means that you do not want to add this column of money
                    }
                }

                bool bProsiguio = CopyLastColumn(dgv1, this.dgvf1);
                if (!bProsiguio)
                {
                    return;
                }

                f1.UpdateReport();

                this.DialogResult = DialogResult.OK;
                this.Close();


            }
            catch (Exception ex)
            {

                MessageBox.Show(ex.Message);
            }

        }

        private void lblHelp_Click(object sender, EventArgs e)
        {
            MessageBox.Show
                ("In the last column, enter the current balance you have in each account at the specified time.\r\n\r\n" +
                "If you need to add or remove accounts, you can do so yourself in the table that appears in the 'Details' interface.\r\n\r\n" +
                "Remember that the balance of accounts with a plus sign represents what you own, and those with a minus sign represent what you owe in that account.\r\n\r\n",
                "Net Worth Ledger", MessageBoxButtons.OK, MessageBoxIcon.Information);
        }

        /// <summary>
        /// Prefills the money cell of the first three rows; with no grid or fewer than three rows
        /// nothing is set.
        /// </summary>
        public void setData(string money1, string money2, string money3)
        {
            if (this.dgv1 == null) return;
            if (this.dgv1.Rows.Count < 3) return;

            this.dgv1.Rows[0].Cells[3].Value = money1;
            this.dgv1.Rows[1].Cells[3].Value = money2;
            this.dgv1.Rows[2].Cells[3].Value = money3;
        }

        public void setDate(int year, int month, int day)
        {
            // Setting Value raises ValueChanged when the date differs, which rebuilds the money
            // header; an impossible day, such as 31 in a 30-day month, throws from the DateTime
            // constructor.
            this.dateTimePicker1.Value = new DateTime(year, month, day);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// The column order added here fixes the indices 0 to 3 used throughout the class; the Time
        /// format given to dtpTime here is replaced by ConfigurarRelojMilitar in Init.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(NewSnapshot));
            panel1 = new Panel();
            panel2 = new Panel();
            panel3 = new Panel();
            btnCancel = new Button();
            btnOK = new Button();
            panel4 = new Panel();
            lblHelp = new Label();
            dtpTime = new DateTimePicker();
            dateTimePicker1 = new DateTimePicker();
            dgv1 = new DataGridView();
            Accounts = new DataGridViewTextBoxColumn();
            masmen = new DataGridViewTextBoxColumn();
            intrate = new DataGridViewTextBoxColumn();
            money = new DataGridViewTextBoxColumn();
            toolTip1 = new ToolTip(components);
            panel3.SuspendLayout();
            panel4.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)dgv1).BeginInit();
            SuspendLayout();
            // 
            // panel1
            // 
            panel1.Dock = DockStyle.Left;
            panel1.Location = new Point(0, 0);
            panel1.Name = "panel1";
            panel1.Size = new Size(9, 542);
            panel1.TabIndex = 0;
            // 
            // panel2
            // 
            panel2.Dock = DockStyle.Right;
            panel2.Location = new Point(514, 0);
            panel2.Name = "panel2";
            panel2.Size = new Size(9, 542);
            panel2.TabIndex = 1;
            // 
            // panel3
            // 
            panel3.Controls.Add(btnCancel);
            panel3.Controls.Add(btnOK);
            panel3.Dock = DockStyle.Bottom;
            panel3.Location = new Point(9, 482);
            panel3.Name = "panel3";
            panel3.Size = new Size(505, 60);
            panel3.TabIndex = 2;
            // 
            // btnCancel
            // 
            btnCancel.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            btnCancel.BackColor = Color.FromArgb(220, 230, 240);
            btnCancel.FlatStyle = FlatStyle.Flat;
            btnCancel.Location = new Point(425, 16);
            btnCancel.Name = "btnCancel";
            btnCancel.Size = new Size(75, 26);
            btnCancel.TabIndex = 0;
            btnCancel.Text = "Cancel";
            btnCancel.UseVisualStyleBackColor = false;
            btnCancel.Click += btnCancel_Click;
            // 
            // btnOK
            // 
            btnOK.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            btnOK.BackColor = Color.FromArgb(220, 230, 240);
            btnOK.FlatStyle = FlatStyle.Flat;
            btnOK.Location = new Point(344, 16);
            btnOK.Name = "btnOK";
            btnOK.Size = new Size(75, 26);
            btnOK.TabIndex = 0;
            btnOK.Text = "OK";
            btnOK.UseVisualStyleBackColor = false;
            btnOK.Click += btnOK_Click;
            // 
            // panel4
            // 
            panel4.Controls.Add(lblHelp);
            panel4.Controls.Add(dtpTime);
            panel4.Controls.Add(dateTimePicker1);
            panel4.Dock = DockStyle.Top;
            panel4.Location = new Point(9, 0);
            panel4.Name = "panel4";
            panel4.Size = new Size(505, 65);
            panel4.TabIndex = 3;
            // 
            // lblHelp
            // 
            lblHelp.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            lblHelp.AutoSize = true;
            lblHelp.Cursor = Cursors.Hand;
            lblHelp.ForeColor = Color.RoyalBlue;
            lblHelp.Location = new Point(393, 13);
            lblHelp.Name = "lblHelp";
            lblHelp.Size = new Size(58, 13);
            lblHelp.TabIndex = 9;
            lblHelp.Text = "Quick help";
            lblHelp.Click += lblHelp_Click;
            // 
            // dtpTime
            // 
            dtpTime.Format = DateTimePickerFormat.Time;
            dtpTime.Location = new Point(208, 7);
            dtpTime.Name = "dtpTime";
            dtpTime.ShowUpDown = true;
            dtpTime.Size = new Size(82, 20);
            dtpTime.TabIndex = 8;
            dtpTime.ValueChanged += dtpTime_ValueChanged;
            // 
            // dateTimePicker1
            // 
            dateTimePicker1.Location = new Point(1, 7);
            dateTimePicker1.Name = "dateTimePicker1";
            dateTimePicker1.Size = new Size(200, 20);
            dateTimePicker1.TabIndex = 6;
            dateTimePicker1.ValueChanged += dateTimePicker1_ValueChanged;
            // 
            // dgv1
            // 
            dgv1.AllowUserToAddRows = false;
            dgv1.AllowUserToDeleteRows = false;
            dgv1.AllowUserToResizeRows = false;
            dgv1.BackgroundColor = Color.FromArgb(245, 255, 245);//light green
            dgv1.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            dgv1.Columns.AddRange(new DataGridViewColumn[] { Accounts, masmen, intrate, money });
            dgv1.Dock = DockStyle.Fill;
            dgv1.Location = new Point(9, 65);
            dgv1.Name = "dgv1";
            dgv1.RowHeadersWidth = 62;
            dgv1.Size = new Size(505, 417);
            dgv1.TabIndex = 4;
            toolTip1.SetToolTip(dgv1, "\t");
            dgv1.CellFormatting += dgv1_CellFormatting;
            // 
            // Accounts
            // 
            Accounts.HeaderText = "Accounts";
            Accounts.MinimumWidth = 8;
            Accounts.Name = "Accounts";
            Accounts.ReadOnly = true;
            Accounts.Width = 150;
            // 
            // masmen
            // 
            masmen.HeaderText = "+/-";
            masmen.MinimumWidth = 8;
            masmen.Name = "masmen";
            masmen.ReadOnly = true;
            masmen.Width = 30;
            // 
            // intrate
            // 
            intrate.HeaderText = "Int.rate(%)";
            intrate.MinimumWidth = 8;
            intrate.Name = "intrate";
            intrate.ReadOnly = true;
            intrate.Width = 80;
            // 
            // money
            // 
            money.HeaderText = "$";
            money.MinimumWidth = 8;
            money.Name = "money";
            money.ToolTipText = "Enter here the amount of money you currently have in each account";
            // 
            // NewSnapshot
            // 
            AutoScaleDimensions = new SizeF(6F, 13F);
            AutoScaleMode = AutoScaleMode.Font;
            BackColor = Color.FromArgb(210, 220, 230);
            ClientSize = new Size(523, 542);
            Controls.Add(dgv1);
            Controls.Add(panel4);
            Controls.Add(panel3);
            Controls.Add(panel2);
            Controls.Add(panel1);
            Font = new Font("Microsoft Sans Serif", 8.25F, FontStyle.Regular, GraphicsUnit.Point, 0);
            Icon = (Icon)resources.GetObject("$this.Icon");
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "NewSnapshot";
            StartPosition = FormStartPosition.CenterParent;
            Text = "New snapshot";
            panel3.ResumeLayout(false);
            panel4.ResumeLayout(false);
            panel4.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)dgv1).EndInit();
            ResumeLayout(false);
        }
    }
}
