/*
 * Holds a ledger of account balances in the grid dgv1, with the key columns (account, sign, rate)
 * on the left and one currency column per snapshot whose header is a MonDD_YY_HHmm time stamp. The
 * constructor loads settings, falls back to defaults when none load, and then runs Init, which
 * starts both timers and seeds the tables folder with example files. Snapshot columns are added by
 * insertColumnAtTheEnd and normalized by FormatDgv1a. save writes the grid either as plain CSV
 * through GetDataTableFromGrid or, when a password is set, as an encrypted .nwl file.
 * getFinancialSituation turns the same grid into a CSV-based text description for advice requests.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using DataExportImport.Core;
using Encry;
using Finance.Advisor;
using Finance.Core;
using System.Text.Json;
using static DataExportImport.Core.CsvExporter;

namespace NetWorthLedger
{
    #region class Form1

    public partial class Form1 : Form
    {
        #region Fields

        private bool _loading = false;          // evita guardar layout durante inicialización

        /// <summary>
        /// Width in pixels given to every balance column, both by insertColumnAtTheEnd and by
        /// FormatDgv1a.
        /// </summary>
        private int nColumnWidth = 110;
        /// <summary>
        /// Full path of the table that is open; an empty string means none, and in that case save
        /// goes through saveAs.
        /// </summary>
        private string pathActiveTable = "";

        private int nBCcol = 1;                 // 1ra columna Balance Check de resumen.
                                                // es mínimo 1 porque la columna 0 
                                                // es la que define porqué se hace
                                                // el cálculo; pero comienza a ser
                                                // relevante si seleccioará la columna 2.
                                                // en la que limita el periodo de cálculo.
        bool bNeedToSave = false;
        /// <summary>
        /// Tick counters; Init resets each one to 0 just before starting its timer.
        /// </summary>
        private int tick1 = 0;
        private int tick2 = 0;

        public int language;
        string cs = "";

        public List<Double> dateMinutes = new List<Double>();     // SUST
        public List<string> dateTexts = new List<string>();
        public List<DateTime> dates = new List<DateTime>();
        public List<double> balance = new List<double>();
        private List<double> incre = new List<double>();
        private List<double> fourWeeklyIncre = new List<double>();

        private bool bAllowRepaint = true;
        /// <summary>
        /// These graph and paint objects are only created here; nothing in this file reads them.
        /// </summary>
        private PaintGraph gr = new PaintGraph();
        private PaintData pdatActive = new PaintData();
        private int xDateTime = -1;

        private PaintGraph2 gr2 = new PaintGraph2();
        private PaintData pdatActive2 = new PaintData();
        private int xDateTime2 = -1;

        FC fc = new FC();

        /// <summary>
        /// Starts as "Overview", but the constructor switches it to "Details" when no settings
        /// load.
        /// </summary>
        public string csDefaultView = "Overview";
        public string lastTable = "";
        bool blaunchGuide = false;

        bool bCanCloseContextMenuStrip1 = true;
        bool bCloseNoWarning = false;

        /// <summary>
        /// Used as the window title prefix and as the caption of every message box shown by
        /// messerror, messwarning, messYesNo and messYesNoCancel.
        /// </summary>
        string nwlName = "Net Worth Ledger (Free Version)";

        DialogResult dlgres = new DialogResult();
        /// <summary>
        /// Starts true. The constructor sets it to false when no settings load, and
        /// UpdateProtectedFromExtension sets it from the active file's extension.
        /// </summary>
        public bool bProtected = true;

        /// <summary>
        /// Both folder paths are filled in by the constructor after AppPaths.EnsureFolders, so
        /// CopiaTablesDirToLocal can copy into csTablesDir.
        /// </summary>
        private string csAppDataDir = "";
        private string csTablesDir = "";
        private string lastMsg = string.Empty;

        private CancellationTokenSource _ctsInstall;

        #endregion

        #region Controls

        private IContainer components;
        private Panel panel1;
        private Panel panel2;
        private Panel panel3;
        private Panel panel4;
        private MenuStrip menuStrip1;
        private ToolStripMenuItem tableToolStripMenuItem;
        private ToolStripMenuItem openToolStripMenuItem;
        private ToolStripMenuItem saveToolStripMenuItem;
        private ToolStripMenuItem saveAsToolStripMenuItem;
        private SplitContainer splitContainer1;
        private SplitContainer splitContainer2;
        private Panel panel5;
        private DataGridView dgv1;
        private DataGridView dgvr;
        private TabControl tabControl1;
        private TabPage tabBalance;
        private TextBox txtpw;
        private Label label2;
        private PictureBox pictureBox1;
        private ToolTip toolTip1;
        private OpenFileDialog openFileDialog1;
        private SaveFileDialog saveFileDialog1;
        private ToolStripMenuItem closeToolStripMenuItem;
        private ToolStripSeparator toolStripSeparator1;
        private ToolStripMenuItem deleteToolStripMenuItem;
        private ToolStripMenuItem selectedColumnToolStripMenuItem;
        private ToolStripMenuItem selectedRowToolStripMenuItem;
        private ToolStripMenuItem loadAnExampleToolStripMenuItem;
        private ToolStripMenuItem updateReportToolStripMenuItem;
        private ContextMenuStrip contextMenuStrip1;
        private ToolStripMenuItem updateReportToolStripMenuItem1;
        private System.Windows.Forms.Timer timer1;
        private ToolStripMenuItem columnToolStripMenuItem;
        private ToolStripMenuItem insertToTheLeftOfTheSelectedCellToolStripMenuItem;
        private ToolStripMenuItem modifyTheDateToolStripMenuItem;
        private ToolStripMenuItem deleteToolStripMenuItem1;
        private ToolStripMenuItem selectedColumnsToolStripMenuItem;
        private ToolStripMenuItem selectedRowsToolStripMenuItem;
        private ToolStripSeparator toolStripSeparator3;
        private ToolStripSeparator toolStripSeparator4;
        private ToolStripMenuItem insertAColumnToolStripMenuItem;
        private ToolStripMenuItem modifyTheDateOfAColumnToolStripMenuItem;
        private ToolStripMenuItem helpToolStripMenuItem;
        private ToolStripMenuItem aboutFinancialTrackerToolStripMenuItem;
        private ToolStripMenuItem userProfileToolStripMenuItem;
        private TabPage advisor;
        private RichTextBox rtxtAdvisor;
        private Panel panel8;
        private Label label4;
        private TextBox txt_mon_income;
        private TextBox txt_age;
        private Label label3;
        private Label label5;
        private TextBox txt_fix_expens;
        private Panel panel6;
        private Panel panel7;
        private Panel panel10;
        private Label label6;
        private Panel panel9;
        private CheckBox chk_use_for_rep;
        private TextBox txt_num_dependents;
        private Label label7;
        private System.Windows.Forms.Timer timer2;
        private ToolStripMenuItem closeAllToolStripMenuItem;
        private ToolStripMenuItem addToolStripMenuItem;
        private Panel panel12;
        private ToolStripMenuItem languageToolStripMenuItem;
        private ToolStripMenuItem englishToolStripMenuItem;
        private ToolStripMenuItem españolToolStripMenuItem;
        private ToolStripSeparator toolStripSeparator6;
        private Panel pr;
        private Panel pl;
        private Panel pd;
        private Panel pu;
        private ToolStripMenuItem addSnapshotToolStripMenuItem;
        private ToolStripMenuItem quickStartToolStripMenuItem;
        private ToolStripMenuItem guidedHelpToolStripMenuItem;
        private ToolStripSeparator toolStripSeparator7;
        private TextBox txtrep;
        private ToolStripMenuItem protectedToolStripMenuItem;
        private Panel panel11;
        private DataGridViewTextBoxColumn datetime;
        private DataGridViewTextBoxColumn trend;
        private DataGridViewTextBoxColumn increment;
        private ToolStripMenuItem welcomeToolStripMenuItem;
        private DataGridViewTextBoxColumn accounts;
        private DataGridViewTextBoxColumn addsub;
        private DataGridViewTextBoxColumn intrate;
        private TextBox txtnetw;
        private Panel panel13;
        private ToolStripMenuItem aIToolStripMenuItem;
        private ToolStripMenuItem onlineToolStripMenuItem;
        private ToolStripMenuItem localprivateToolStripMenuItem;
        private ToolStripMenuItem installModelsToolStripMenuItem;
        private ToolStripMenuItem receiveAdviceToolStripMenuItem;
        private ToolStripMenuItem installToolStripMenuItem;
        private ToolStripMenuItem uninstallToolStripMenuItem;
        private ToolStripMenuItem availabilityToolStripMenuItem;
        private ToolStripMenuItem recommendedToolStripMenuItem;
        private ToolStripSeparator toolStripSeparator2;

        #endregion

        #region Constructors

        public Form1(string csRcvTxt)
        {
            InitializeComponent();

            // The form is created fully transparent; nothing in this constructor sets the opacity
            // back.
            this.Opacity = 0;

            // The grids are formatted before any settings or table are loaded, so each formatting
            // step tests the column count first.
            FormatTables();

            AppPaths.EnsureFolders();
            csAppDataDir = AppPaths.GetAppDataFolder();
            csTablesDir = AppPaths.GetTablesFolder();

            // When loadSett reports failure, fixed defaults apply: language 0, both splitters at
            // their midpoints, the "Details" view, no last table, and no password protection.
            if (!loadSett())
            {
                setLanguage(0);

                splitContainer1.SplitterDistance = (int)(0.5 * splitContainer1.Height);
                splitContainer2.SplitterDistance = (int)(0.5 * splitContainer2.Width);

                csDefaultView = "Details";
                lastTable = "";
                panel7.Visible = false;
                protectedToolStripMenuItem.Checked = false;
                txtpw.Text = "";
                bProtected = false;
            }

            // A non-blank received text is put into the password box after loadSett, so it wins
            // over anything the settings path set there.
            if (!string.IsNullOrWhiteSpace(csRcvTxt))
            {
                txtpw.Text = csRcvTxt;
            }

            // Init must run last because it uses language and the folder paths that the steps
            // above fill in.
            Init();
        }
        #endregion

        #region Methods

        public void setSplitterDistances()
        {
        }

        public static void SetCenteredSize(
            Form form,
            double porHorz,
            double porVert)
        {
            // Both fractions are clamped to the range 0.1 to 1.0, so 1.5 becomes 1.0 and 0.05
            // becomes 0.1.
            porHorz = Math.Max(0.1, Math.Min(1.0, porHorz));
            porVert = Math.Max(0.1, Math.Min(1.0, porVert));

            // The working area of the monitor under the mouse pointer is used, which leaves out
            // the taskbar.
            Rectangle wa = Screen.FromPoint(Cursor.Position).WorkingArea;

            int w = (int)(wa.Width * porHorz);
            int h = (int)(wa.Height * porVert);

            // For a working area of 1920x1040 at 0,0 with fractions 0.8 and 0.5, the size is
            // 1536x520 and the location is 192,260.
            int x = wa.Left + (wa.Width - w) / 2;
            int y = wa.Top + (wa.Height - h) / 2;

            // Manual start position is needed, or Windows Forms would ignore the Location set
            // below when the form is shown.
            form.StartPosition = FormStartPosition.Manual;
            form.Size = new Size(w, h);
            form.Location = new Point(x, y);
        }

        private void Init()
        {
            // idioma y layout
            setLanguage(language, false);

            // Aquí cargamos usuario y perfil
            loadUP();

            // panel10 starts hidden and given zero width, so it takes up no room in the layout.
            panel10.Visible = false;
            panel10.Width = 0;

            // While pathActiveTable is empty or points to a missing file, this call returns early
            // and leaves the protection state unchanged.
            UpdateProtectedFromExtension();

            tick1 = 0;
            timer1.Enabled = true;
            timer1.Start();

            tick2 = 0;
            timer2.Enabled = true;
            timer2.Start();

            this.Text = nwlName;
            // Runs after the timers have started, so a failing File.Copy raises its exception
            // here, after that setup is already done.
            CopiaTablesDirToLocal();
        }

        private void CopiaTablesDirToLocal()
        {
            // The bundled examples are read from the Tables subfolder of the application's base
            // directory.
            string csTablesExampleDir = AppDomain.CurrentDomain.BaseDirectory;
            string nwlDesktopFilename;
            string nwlTablesDirFilename;

            nwlDesktopFilename = Path.Combine(csTablesExampleDir, @"Tables\Example0.csv");
            if (File.Exists(nwlDesktopFilename))
            {
                nwlTablesDirFilename = Path.Combine(csTablesDir, "Example0.csv");
                // A copy happens only when the source exists and the target does not, so a user's
                // edited copy is never overwritten. The check also keeps File.Copy, which does not
                // overwrite here, from throwing.
                if (!File.Exists(nwlTablesDirFilename))
                {
                    File.Copy(nwlDesktopFilename, nwlTablesDirFilename);
                }
            }

            nwlDesktopFilename = Path.Combine(csTablesExampleDir, @"Tables\1234.nwl");
            if (File.Exists(nwlDesktopFilename))
            {
                nwlTablesDirFilename = Path.Combine(csTablesDir, "1234.nwl");
                if (!File.Exists(nwlTablesDirFilename))
                {
                    File.Copy(nwlDesktopFilename, nwlTablesDirFilename);
                }
            }
        }

        /// <summary>
        /// Returns false with an error message when there is no grid or no data row. Otherwise it
        /// returns true and builds finsit from three parts: the optional personal profile, the grid
        /// as CSV, and a legend that explains the column and account-type conventions.
        /// </summary>
        public bool getFinancialSituation(out string finsit, out string csError)
        {
            csError = finsit = "";

            // ✅  Control nulo
            if (dgv1 == null)
            {
                csError = "There is not enough data available.";
                return false;
            }

            // ✅  No hay filas (the last row is the grid's new-row placeholder)
            if (dgv1.Rows.Count <= 1)
            {
                csError = "There is not enough data available.";
                return false;
            }

            string query = "";

            // The age, income, expenses and dependents lines are added only when the checkbox is
            // ticked. Their text goes in exactly as typed, without any checking.
            if (chk_use_for_rep.Checked)
            {
                query += "I am " + txt_age.Text + " years old.\r\n";
                query += "My monthly income is " + txt_mon_income.Text + ".\r\n";
                query += "My fixed expenses are " + txt_fix_expens.Text + ".\r\n";
                query += "I have " + txt_num_dependents.Text + " dependents.\r\n";
            }

            query += "\r\n";
            query += "Below, I am providing my financial situation in a table in CSV format.\r\n";
            query += "\r\n";
            query += getCsvTable(dgv1);

            query += "\r\n";
            query += "The first column represents the bank account.\r\n";
            query += "The first three characters define the account type according to the following convention:\r\n";
            query += "\r\n";
            query += "• Chk = checking(operating)\r\n";
            query += "• Sav = savings\r\n";
            query += "• Hysa = high - yield savings\r\n";
            query += "• Inv = investments(volatility expected)\r\n";
            query += "• Ret = retirement(long - term)\r\n";
            query += "• Crd = credit cards(revolving debt)\r\n";
            query += "• Lns = loans(installment debt)\r\n";
            query += "\r\n";
            query += "In the second column, there is a plus sign to indicate that ";
            query += "I have money in that account, and a minus sign if it is money that I owe.\r\n";
            query += "\r\n";
            query += "The third column represents the account rate.\r\n";
            query += "\r\n";
            query += "The remaining columns represent the balances for each account at the date and time displayed in the header of the respective column.\r\n";
            finsit = query;

            return true;
        }

        /// <summary>
        /// Builds the CSV in two passes. The header line puts every header in double quotes,
        /// reformatting the snapshot headers. Then each data row becomes one line, with embedded
        /// double quotes doubled.
        /// </summary>
        private string getCsvTable(DataGridView dgv)
        {
            StringBuilder csv = new StringBuilder();

            // Encabezados
            var headers = dgv.Columns.Cast<DataGridViewColumn>()
                    .Select((col, index) =>
                    {
                        // Columns before nNumFreezeCols keep their header text as is. Later
                        // columns are treated as snapshot time stamps and converted by
                        // FormatSnapshotHeader.
                        string? header = index >= nNumFreezeCols
                            ? FormatSnapshotHeader(col.HeaderText)
                            : col.HeaderText;

                        return "\"" + header + "\"";
                    });

            csv.AppendLine(string.Join(",", headers));

            // Filas
            foreach (DataGridViewRow row in dgv.Rows)
            {
                if (!row.IsNewRow)
                {
                    // A null cell turns into an empty quoted field, "", because concatenating a
                    // null string adds nothing. Values are written with ToString, so their form
                    // follows the current culture.
                    var cells = row.Cells
                                   .Cast<DataGridViewCell>()
                                   .Select(cell => "\"" + cell.Value?.ToString()?.Replace("\"", "\"\"") + "\"");

                    csv.AppendLine(string.Join(",", cells));
                }
            }

            return csv.ToString();
        }

        private string? FormatSnapshotHeader(string? header)
        {
            try
            {
                // Antes: Oct12_26_0521 -> ahora: 10/12/2026 0521

                DateTime dtHeader;

                // TryParseExact needs the whole header to match the pattern, read with
                // HeaderCulture. A null or non-matching header is returned unchanged, so a column
                // that is not a time stamp keeps its text.
                if (DateTime.TryParseExact(
                        header,
                        "MMMdd_yy_HHmm",
                        HeaderCulture,
                        DateTimeStyles.None,
                        out dtHeader))
                {
                    return dtHeader.ToString("MM/dd/yyyy HHmm", HeaderCulture);
                }

                return header;
            }
            catch
            {
                return header;
            }
        }

        /// <summary>
        /// Derives protection from the active file's extension. A .nwl file shows panel7 and turns
        /// protection on. Any other extension turns it off and clears the password, so a later save
        /// writes CSV.
        /// </summary>
        private void UpdateProtectedFromExtension()
        {
            if (pathActiveTable == null) return;
            if (pathActiveTable == "") return;

            if (!System.IO.File.Exists(pathActiveTable))
                return;

            // ToLower makes the test case-insensitive, so ".NWL" counts as protected too.
            if (Path.GetExtension(pathActiveTable).ToLower() == ".nwl")
            {
                panel7.Visible = true;
                protectedToolStripMenuItem.Checked = true;
                bProtected = true;
            }
            else
            {
                panel7.Visible = false;
                protectedToolStripMenuItem.Checked = false;
                txtpw.Text = "";
                bProtected = false;
            }
        }

        public string getPassword()
        {
            return txtpw.Text;
        }

        public void setPassword(string csp)
        {
            txtpw.Text = csp;
        }

        //##################################################
        public void setSplitterDistance1(int dist)
        {
            splitContainer1.SplitterDistance = dist;
        }

        //##################################################
        public void setSplitterDistance2(int dist)
        {
            splitContainer2.SplitterDistance = dist;
        }

        /// <summary>
        /// Treats the grid as holding a table if it has a data row beyond the new-row placeholder,
        /// or any column past the key columns.
        /// </summary>
        private bool isATableloaded()
        {
            if (dgv1 == null) return false;
            if (dgv1.Rows.Count > 1)
                return true;
            else
            {
                if (dgv1.Columns.Count > nNumFreezeCols)
                    return true;
                else
                    return false;
            }
        }

        private void messerror(string csin)
        {
            MessageBox.Show(csin, nwlName, MessageBoxButtons.OK, MessageBoxIcon.Error);
        }

        private void messwarning(string csin)
        {
            MessageBox.Show(csin, nwlName, MessageBoxButtons.OK, MessageBoxIcon.Warning);
        }

        private DialogResult messYesNo(string csin)
        {
            return MessageBox.Show(csin, nwlName,
                                   MessageBoxButtons.YesNo, MessageBoxIcon.Question);
        }

        private DialogResult messYesNoCancel(string csin)
        {
            return MessageBox.Show(csin, nwlName,
                                   MessageBoxButtons.YesNoCancel, MessageBoxIcon.Question);
        }

        /// <summary>
        /// Each grid is formatted first and then passed to sortByValues.
        /// </summary>
        private void FormatTables()
        {
            Formatdgv1();
            Formatdgvr();
            sortByValues(dgv1);
            sortByValues(dgvr);
        }

        public void Formatdgv1()
        {
            // ---------- DataGridView 1 ----------
            this.dgv1.EnableHeadersVisualStyles = false;
            this.dgv1.ColumnHeadersDefaultCellStyle.BackColor = Color.FromArgb(170, 227, 178);
            this.dgv1.ColumnHeadersDefaultCellStyle.ForeColor = Color.Black;
            this.dgv1.ColumnHeadersDefaultCellStyle.Font = new Font("Consolas", 9);

            // Columns 0 and 1 are frozen only when the count test passes. FormatDgv1a then freezes
            // column 2 as well and styles all the key columns.
            if (dgv1.Columns.Count >= nNumFreezeCols)
            {
                dgv1.Columns[0].Frozen = true;
                dgv1.Columns[1].Frozen = true;
            }

            FormatDgv1a();
        }

        private void Formatdgvr()
        {
            // ---------- DataGridView 2 ----------
            this.dgvr.EnableHeadersVisualStyles = false;
            this.dgvr.ColumnHeadersDefaultCellStyle.BackColor = Color.FromArgb(170, 227, 178);

            // Columns 1 and 2 of the report grid are shown as right-aligned currency, but only
            // once it has at least three columns.
            if (dgvr.Columns.Count >= 3)
            {
                dgvr.Columns[1].DefaultCellStyle.Format = "C2";
                dgvr.Columns[1].DefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleRight;

                dgvr.Columns[2].DefaultCellStyle.Format = "C2";
                dgvr.Columns[2].DefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleRight;
            }
        }

        private void addAColumnToTheEndOfTheTableToolStripMenuItem_Click(object sender, EventArgs e)
        {
            insertColumnAtTheEnd();
        }

        public void insertColumnAtTheEnd()
        {
            // The header comes from getStringNow. For example, month 3, day 5, hour 14, minute 30
            // in a year ending in 24 gives "Mar05_24_1430".
            string csHeader = getStringNow();

            addNumberTypeColumn(csHeader, nColumnWidth);
            scrollToLastColumn(dgv1);
        }

        private string getStringNow()
        {
            DateTime dt = DateTime.Now;

            // The year is written as its last two digits, and day, hour and minute are padded to
            // two digits. An out-of-range month gives an empty prefix.
            return monthCharFromMonthNum(dt.Month) +
                   $"{dt.Day:00}_{dt.Year - 2000:00}_{dt.Hour:00}{dt.Minute:00}";
        }

        public string monthCharFromMonthNum(int m)
        {
            switch (m)
            {
                case 1: return "Jan";
                case 2: return "Feb";
                case 3: return "Mar";
                case 4: return "Apr";
                case 5: return "May";
                case 6: return "Jun";
                case 7: return "Jul";
                case 8: return "Aug";
                case 9: return "Sep";
                case 10: return "Oct";
                case 11: return "Nov";
                case 12: return "Dec";
            }
            return "";
        }

        private void scrollToLastColumn(DataGridView dg)
        {
            if (dg == null)
            {
                return;
            }
            // Grids with fewer than six columns are not scrolled.
            if (dg.Columns.Count < 6)
            {
                return;
            }
            int last = dg.Columns.Count - 1;
            dg.FirstDisplayedScrollingColumnIndex = last;
        }

        private void addNumberTypeColumn(string headerText, int width)
        {
            DataGridViewTextBoxColumn col = new DataGridViewTextBoxColumn();

            col.Width = width;
            col.HeaderText = headerText;
            // A double value type with the C2 format makes new cells show as currency in the
            // current culture.
            col.ValueType = typeof(double);
            col.DefaultCellStyle.Format = "C2";

            dgv1.Columns.Add(col);

            col.DefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleRight;
            // Adding a column marks the table as unsaved, so the close and save logic can see a
            // pending change.
            bNeedToSave = true;
        }

        // aplica diseño: congela las primeras 3 columnas;
        // ancho de columna = 110 para las columnas de saldos
        private void FormatDgv1a()
        {
            if (dgv1 == null)
            {
                throw new ArgumentNullException(nameof(dgv1));
            }

            // A grid that lacks its key columns is left untouched, which also protects the fixed
            // indexes 0 to 2 used below.
            if (dgv1.Columns.Count < nNumFreezeCols)
                return;

            // Layout is suspended while every column and cell is changed. The finally block makes
            // sure it resumes even if a conversion throws.
            dgv1.SuspendLayout();
            try
            {
                // Congelar y alinear
                dgv1.Columns[0].DisplayIndex = 0;
                dgv1.Columns[1].DisplayIndex = 1;
                dgv1.Columns[2].DisplayIndex = 2;   // ← la movés al 3ro

                dgv1.Columns[0].Frozen = true;

                dgv1.Columns[1].Frozen = true;
                dgv1.Columns[1].DefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleCenter;

                dgv1.Columns[2].Frozen = true;
                dgv1.Columns[2].DefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleRight;
                dgv1.Columns[2].Width = 85;

                // Cultura actual para formateo/lectura
                var ci = System.Globalization.CultureInfo.CurrentCulture;

                // Aplicar formato a las columnas de saldos
                for (int c = nNumFreezeCols; c < dgv1.Columns.Count; c++)
                {
                    var col = dgv1.Columns[c];
                    col.DefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleRight;
                    col.DefaultCellStyle.Format = "C2";
                    col.DefaultCellStyle.FormatProvider = ci;
                    col.AutoSizeMode = DataGridViewAutoSizeColumnMode.None; // importante si fijás el ancho
                    col.Width = nColumnWidth;
                    col.ValueType = typeof(double);

                    // Normalizar celdas a double cuando sea posible
                    foreach (DataGridViewRow row in dgv1.Rows)
                    {
                        if (row.IsNewRow) continue;

                        var cell = row.Cells[c];
                        var val = cell.Value;
                        if (val == null || val is DBNull) continue;

                        // Si YA son double, no hacés nada
                        if (val is double) continue;

                        // Si vienen como decimal / int, convertí a double
                        if (val is decimal dec)
                        {
                            cell.Value = (double)dec;
                            continue;
                        }
                        if (val is int n)
                        {
                            cell.Value = (double)n;
                            continue;
                        }
                        // Text left in a cell is trimmed before parsing. A cell with only
                        // whitespace becomes null and not zero.
                        var s = val.ToString().Trim();
                        if (s.Length == 0)
                        {
                            // Vacío => dejá null para no forzar 0
                            cell.Value = null;
                            continue;
                        }

                        // Intentar parsear respetando la cultura actual (€1,234.56, 1.234,56, etc.)
                        if (double.TryParse(s,
                                            System.Globalization.NumberStyles.Any,
                                            ci,
                                            out var parsed))
                        {
                            cell.Value = parsed;
                        }
                    }

                }

                // The key columns get a pale green background, which sets them apart from the
                // balance columns.
                int nCols = Math.Min(nNumFreezeCols, dgv1.Columns.Count); // hasta 3 columnas “clave”
                for (int c = 0; c < nCols; c++)
                {
                    dgv1.Columns[c].DefaultCellStyle.BackColor = Color.FromArgb(230, 255, 230);
                }
            }
            finally
            {
                dgv1.ResumeLayout();
            }
        }

        private void saveAsToolStripMenuItem_Click(object sender, EventArgs e)
        {
            saveAs();
        }

        /// <summary>
        /// Copies only the visible columns, using each header as the DataTable column name and each
        /// column's ValueType, or string when it has none. A repeated header makes
        /// DataTable.Columns.Add throw.
        /// </summary>
        public static DataTable GetDataTableFromGrid(DataGridView dgv)
        {
            if (dgv == null)
                throw new ArgumentNullException(nameof(dgv));

            var table = new DataTable();

            // Columnas
            foreach (DataGridViewColumn col in dgv.Columns)
            {
                if (!col.Visible)
                    continue;

                Type colType = col.ValueType ?? typeof(string);
                table.Columns.Add(col.HeaderText, colType);
            }

            // Filas
            foreach (DataGridViewRow row in dgv.Rows)
            {
                if (row.IsNewRow)
                    continue;

                DataRow dataRow = table.NewRow();
                int idx = 0;
                // idx advances only for visible columns, so it stays in step with the DataTable's
                // columns while hidden grid columns are skipped.
                foreach (DataGridViewColumn col in dgv.Columns)
                {
                    if (!col.Visible)
                        continue;

                    object value = row.Cells[col.Index].Value;
                    // DataTable cells cannot hold null, so empty grid cells (null, or "" left by an
                    // editor) are stored as DBNull.Value.
                    dataRow[idx] = value is null or "" ? DBNull.Value : value;
                    idx++;
                }

                table.Rows.Add(dataRow);
            }

            return table;
        }

        /// <summary>
        /// Loads the rows of a DataTable into the grid by position. With clearColumns set to false,
        /// the grid's current columns are kept, so the table must not have more columns than the
        /// grid.
        /// </summary>
        public static void FillGridFromDataTable(
             DataGridView dgv,
             DataTable table,
             bool clearColumns = true)
        {
            if (dgv == null)
                throw new ArgumentNullException(nameof(dgv));

            if (table == null)
                throw new ArgumentNullException(nameof(table));

            dgv.SuspendLayout();
            // Mono's grid sizes an AllCells column before the new-row placeholder gets its cell,
            // so the placeholder is left out while columns and rows are added.
            bool addRows = dgv.AllowUserToAddRows;
            dgv.AllowUserToAddRows = false;

            try
            {
                // Rows are cleared before the columns. Clearing columns on a grid that still has
                // rows would need the rows removed anyway.
                dgv.Rows.Clear();

                // 🔹 Crear columnas solo si hace falta
                if (clearColumns)
                {
                    dgv.Columns.Clear();
                    foreach (DataColumn dc in table.Columns)
                    {
                        dgv.Columns.Add(
                           new DataGridViewTextBoxColumn
                           {
                               Name = dc.ColumnName,
                               HeaderText = dc.ColumnName,
                               ValueType = dc.DataType,
                               AutoSizeMode =
                                   DataGridViewAutoSizeColumnMode.AllCells
                           });
                    }
                }

                // 🔹 Cargar filas
                foreach (DataRow dr in table.Rows)
                {
                    int idx = dgv.Rows.Add();

                    for (int i = 0; i < table.Columns.Count; i++)
                    {
                        // DBNull becomes null, which reverses what GetDataTableFromGrid stores for
                        // empty cells.
                        dgv.Rows[idx].Cells[i].Value =
                            dr[i] == DBNull.Value ? null : dr[i];
                    }
                }
            }
            finally
            {
                dgv.AllowUserToAddRows = addRows;
                dgv.ResumeLayout();
            }
        }

        public void setPW(string cspw)
        {
            txtpw.Text = cspw;
        }

        public void save()
        {
            try
            {
                // EndEdit commits any cell that is still being edited, so the value being typed is
                // part of the save.
                dgv1.EndEdit();

                // --- Guardar como ---
                if (pathActiveTable == "")
                {
                    saveAs();
                    return;
                }

                // Column 1 is made visible before exporting because GetDataTableFromGrid skips
                // hidden columns, and the sign column would otherwise be left out of the file.
                dgv1.Columns[1].Visible = true;

                // --- Chequeo de formato / coherencia ---
                if (!checkTable()) return;
                if (dgv1.Columns.Count >= nNumFreezeCols) fc = BuildFCFromGrid(dgv1);

                // --- Guardar según password ---
                if (txtpw.Text == "")
                {
                    string ext = Path.GetExtension(pathActiveTable);
                    // Comparison ignores case, as loading does.
                    if (!ext.Equals(".csv", StringComparison.OrdinalIgnoreCase))
                    {
                        MessageBox.Show($"Unprotected file must be saved in a .csv file type and you are trying to save it as a {ext} file, use Save as option.",
                                        nwlName, MessageBoxButtons.OK, MessageBoxIcon.Error);
                        return;
                    }

                    // Writes a comma-separated file with a header row, built from the visible grid
                    // columns.
                    CsvExporter.Export(
                        GetDataTableFromGrid(dgv1),
                        pathActiveTable,
                        writeHeader: true,
                        delimiter: ',');

                    messwarning("File " + Path.GetFileName(pathActiveTable) + " was successfully saved.");

                    this.Text = nwlName + " / " + Path.GetFileName(pathActiveTable);
                    bNeedToSave = false;
                }
                else
                {
                    string ext = Path.GetExtension(pathActiveTable);
                    // Comparison ignores case, as loading does.
                    if (!ext.Equals(".nwl", StringComparison.OrdinalIgnoreCase))
                    {
                        MessageBox.Show($"Protected file must be saved in a .nwl file type and the file loaded is a {ext} file, use Save as option.",
                                        nwlName, MessageBoxButtons.OK, MessageBoxIcon.Error);
                        return;
                    }

                    // Reconstruye FC desde la grilla por seguridad
                    fc = BuildFCFromGrid(dgv1);

                    var dto = FCSerializer.ToDto(fc);

                    // Serializar a JSON (bytes) de forma estable
                    byte[] ledgerBytes = FCSerializer.SerializeLedger(dto);

                    // Cifrar y guardar atómicamente
                    LedgerFileSaver.Save(pathActiveTable, ledgerBytes, txtpw.Text);

                    // In this branch no success message is shown and the window title is left
                    // unchanged, unlike the CSV branch.
                    bNeedToSave = false;
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, nwlName,
                                MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        #endregion
    }

    #endregion
}
