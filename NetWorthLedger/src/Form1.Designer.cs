using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace NetWorthLedger
{
    public partial class Form1 : Form
    {
        /// <summary>
        /// Designer-generated layout; dgv1 keeps account, +/- and rate columns frozen at left.
        /// </summary>
        private void InitializeComponent()
        {
            components = new Container();
            ComponentResourceManager resources = new ComponentResourceManager(typeof(Form1));
            panel1 = new Panel();
            panel2 = new Panel();
            panel3 = new Panel();
            panel4 = new Panel();
            menuStrip1 = new MenuStrip();
            tableToolStripMenuItem = new ToolStripMenuItem();
            openToolStripMenuItem = new ToolStripMenuItem();
            loadAnExampleToolStripMenuItem = new ToolStripMenuItem();
            saveToolStripMenuItem = new ToolStripMenuItem();
            saveAsToolStripMenuItem = new ToolStripMenuItem();
            closeToolStripMenuItem = new ToolStripMenuItem();
            closeAllToolStripMenuItem = new ToolStripMenuItem();
            userProfileToolStripMenuItem = new ToolStripMenuItem();
            toolStripSeparator1 = new ToolStripSeparator();
            protectedToolStripMenuItem = new ToolStripMenuItem();
            deleteToolStripMenuItem = new ToolStripMenuItem();
            selectedColumnToolStripMenuItem = new ToolStripMenuItem();
            selectedRowToolStripMenuItem = new ToolStripMenuItem();
            columnToolStripMenuItem = new ToolStripMenuItem();
            addToolStripMenuItem = new ToolStripMenuItem();
            insertToTheLeftOfTheSelectedCellToolStripMenuItem = new ToolStripMenuItem();
            modifyTheDateToolStripMenuItem = new ToolStripMenuItem();
            toolStripSeparator7 = new ToolStripSeparator();
            updateReportToolStripMenuItem = new ToolStripMenuItem();
            languageToolStripMenuItem = new ToolStripMenuItem();
            englishToolStripMenuItem = new ToolStripMenuItem();
            españolToolStripMenuItem = new ToolStripMenuItem();
            aIToolStripMenuItem = new ToolStripMenuItem();
            onlineToolStripMenuItem = new ToolStripMenuItem();
            localprivateToolStripMenuItem = new ToolStripMenuItem();
            installModelsToolStripMenuItem = new ToolStripMenuItem();
            availabilityToolStripMenuItem = new ToolStripMenuItem();
            recommendedToolStripMenuItem = new ToolStripMenuItem();
            installToolStripMenuItem = new ToolStripMenuItem();
            uninstallToolStripMenuItem = new ToolStripMenuItem();
            receiveAdviceToolStripMenuItem = new ToolStripMenuItem();
            helpToolStripMenuItem = new ToolStripMenuItem();
            welcomeToolStripMenuItem = new ToolStripMenuItem();
            quickStartToolStripMenuItem = new ToolStripMenuItem();
            guidedHelpToolStripMenuItem = new ToolStripMenuItem();
            toolStripSeparator6 = new ToolStripSeparator();
            aboutFinancialTrackerToolStripMenuItem = new ToolStripMenuItem();
            label2 = new Label();
            txtpw = new TextBox();
            label5 = new Label();
            label4 = new Label();
            txt_fix_expens = new TextBox();
            txt_mon_income = new TextBox();
            txt_age = new TextBox();
            label3 = new Label();
            splitContainer1 = new SplitContainer();
            dgv1 = new DataGridView();
            accounts = new DataGridViewTextBoxColumn();
            addsub = new DataGridViewTextBoxColumn();
            intrate = new DataGridViewTextBoxColumn();
            contextMenuStrip1 = new ContextMenuStrip(components);
            addSnapshotToolStripMenuItem = new ToolStripMenuItem();
            updateReportToolStripMenuItem1 = new ToolStripMenuItem();
            toolStripSeparator3 = new ToolStripSeparator();
            insertAColumnToolStripMenuItem = new ToolStripMenuItem();
            modifyTheDateOfAColumnToolStripMenuItem = new ToolStripMenuItem();
            toolStripSeparator4 = new ToolStripSeparator();
            deleteToolStripMenuItem1 = new ToolStripMenuItem();
            selectedColumnsToolStripMenuItem = new ToolStripMenuItem();
            selectedRowsToolStripMenuItem = new ToolStripMenuItem();
            panel6 = new Panel();
            panel12 = new Panel();
            panel7 = new Panel();
            panel10 = new Panel();
            pr = new Panel();
            pl = new Panel();
            pd = new Panel();
            pu = new Panel();
            chk_use_for_rep = new CheckBox();
            panel9 = new Panel();
            txt_num_dependents = new TextBox();
            label7 = new Label();
            label6 = new Label();
            splitContainer2 = new SplitContainer();
            dgvr = new DataGridView();
            datetime = new DataGridViewTextBoxColumn();
            trend = new DataGridViewTextBoxColumn();
            increment = new DataGridViewTextBoxColumn();
            panel13 = new Panel();
            txtnetw = new TextBox();
            tabControl1 = new TabControl();
            tabBalance = new TabPage();
            pictureBox1 = new PictureBox();
            advisor = new TabPage();
            rtxtAdvisor = new RichTextBox();
            panel8 = new Panel();
            panel5 = new Panel();
            txtrep = new TextBox();
            panel11 = new Panel();
            toolTip1 = new ToolTip(components);
            openFileDialog1 = new OpenFileDialog();
            saveFileDialog1 = new SaveFileDialog();
            timer1 = new System.Windows.Forms.Timer(components);
            timer2 = new System.Windows.Forms.Timer(components);
            toolStripSeparator2 = new ToolStripSeparator();
            menuStrip1.SuspendLayout();
            ((ISupportInitialize)splitContainer1).BeginInit();
            splitContainer1.Panel1.SuspendLayout();
            splitContainer1.Panel2.SuspendLayout();
            splitContainer1.SuspendLayout();
            ((ISupportInitialize)dgv1).BeginInit();
            contextMenuStrip1.SuspendLayout();
            panel6.SuspendLayout();
            panel7.SuspendLayout();
            panel10.SuspendLayout();
            panel9.SuspendLayout();
            ((ISupportInitialize)splitContainer2).BeginInit();
            splitContainer2.Panel1.SuspendLayout();
            splitContainer2.Panel2.SuspendLayout();
            splitContainer2.SuspendLayout();
            ((ISupportInitialize)dgvr).BeginInit();
            tabControl1.SuspendLayout();
            tabBalance.SuspendLayout();
            ((ISupportInitialize)pictureBox1).BeginInit();
            advisor.SuspendLayout();
            panel5.SuspendLayout();
            SuspendLayout();
            // 
            // panel1
            // 
            panel1.Dock = DockStyle.Left;
            panel1.Location = new Point(0, 0);
            panel1.Name = "panel1";
            panel1.Size = new Size(10, 582);
            panel1.TabIndex = 0;
            // 
            // panel2
            // 
            panel2.Dock = DockStyle.Right;
            panel2.Location = new Point(852, 0);
            panel2.Name = "panel2";
            panel2.Size = new Size(10, 582);
            panel2.TabIndex = 1;
            // 
            // panel3
            // 
            panel3.Dock = DockStyle.Bottom;
            panel3.Location = new Point(10, 572);
            panel3.Name = "panel3";
            panel3.Size = new Size(842, 10);
            panel3.TabIndex = 2;
            // 
            // panel4
            // 
            panel4.Dock = DockStyle.Top;
            panel4.Location = new Point(10, 0);
            panel4.Name = "panel4";
            panel4.Size = new Size(842, 3);
            panel4.TabIndex = 3;
            // 
            // menuStrip1
            // 
            menuStrip1.BackColor = Color.FromArgb(210, 220, 230);
            menuStrip1.ImageScalingSize = new Size(20, 20);
            menuStrip1.Items.AddRange(new ToolStripItem[] { tableToolStripMenuItem, languageToolStripMenuItem, aIToolStripMenuItem, helpToolStripMenuItem });
            menuStrip1.Location = new Point(170, 4);
            menuStrip1.Name = "menuStrip1";
            menuStrip1.Size = new Size(517, 24);
            menuStrip1.TabIndex = 0;
            menuStrip1.Text = "menuStrip1";
            // 
            // tableToolStripMenuItem
            // 
            tableToolStripMenuItem.DropDownItems.AddRange(new ToolStripItem[] { closeAllToolStripMenuItem, openToolStripMenuItem, loadAnExampleToolStripMenuItem, saveToolStripMenuItem, saveAsToolStripMenuItem, closeToolStripMenuItem, toolStripSeparator2, userProfileToolStripMenuItem, toolStripSeparator1, protectedToolStripMenuItem, deleteToolStripMenuItem, columnToolStripMenuItem, toolStripSeparator7, updateReportToolStripMenuItem });
            tableToolStripMenuItem.Name = "tableToolStripMenuItem";
            tableToolStripMenuItem.Size = new Size(43, 20);
            tableToolStripMenuItem.Text = "Data";
            // 
            // openToolStripMenuItem
            // 
            openToolStripMenuItem.Name = "openToolStripMenuItem";
            openToolStripMenuItem.ShortcutKeys = Keys.Control | Keys.O;
            openToolStripMenuItem.Size = new Size(192, 22);
            openToolStripMenuItem.Text = "Open";
            openToolStripMenuItem.Click += openToolStripMenuItem_Click;
            // 
            // loadAnExampleToolStripMenuItem
            // 
            loadAnExampleToolStripMenuItem.Name = "loadAnExampleToolStripMenuItem";
            loadAnExampleToolStripMenuItem.Size = new Size(192, 22);
            loadAnExampleToolStripMenuItem.Text = "Load an example";
            loadAnExampleToolStripMenuItem.Click += loadAnExampleToolStripMenuItem_Click;
            // 
            // saveToolStripMenuItem
            // 
            saveToolStripMenuItem.Name = "saveToolStripMenuItem";
            saveToolStripMenuItem.ShortcutKeys = Keys.Control | Keys.S;
            saveToolStripMenuItem.Size = new Size(192, 22);
            saveToolStripMenuItem.Text = "Save";
            saveToolStripMenuItem.Click += saveToolStripMenuItem_Click;
            // 
            // saveAsToolStripMenuItem
            // 
            saveAsToolStripMenuItem.Name = "saveAsToolStripMenuItem";
            saveAsToolStripMenuItem.Size = new Size(192, 22);
            saveAsToolStripMenuItem.Text = "Save as...";
            saveAsToolStripMenuItem.Click += saveAsToolStripMenuItem_Click;
            // 
            // closeToolStripMenuItem
            // 
            closeToolStripMenuItem.Name = "closeToolStripMenuItem";
            closeToolStripMenuItem.Size = new Size(192, 22);
            closeToolStripMenuItem.Text = "Close";
            closeToolStripMenuItem.Click += closeToolStripMenuItem_Click;
            // 
            // closeAllToolStripMenuItem
            // 
            closeAllToolStripMenuItem.Name = "closeAllToolStripMenuItem";
            closeAllToolStripMenuItem.ShortcutKeys = Keys.Control | Keys.N;
            closeAllToolStripMenuItem.Size = new Size(192, 22);
            closeAllToolStripMenuItem.Text = "New";
            closeAllToolStripMenuItem.Click += closeAllToolStripMenuItem_Click;
            // 
            // userProfileToolStripMenuItem
            // 
            userProfileToolStripMenuItem.Name = "userProfileToolStripMenuItem";
            userProfileToolStripMenuItem.Size = new Size(192, 22);
            userProfileToolStripMenuItem.Text = "User profile";
            userProfileToolStripMenuItem.Click += userProfileToolStripMenuItem_Click;
            // 
            // toolStripSeparator1
            // 
            toolStripSeparator1.Name = "toolStripSeparator1";
            toolStripSeparator1.Size = new Size(189, 6);
            // 
            // protectedToolStripMenuItem
            // 
            protectedToolStripMenuItem.Name = "protectedToolStripMenuItem";
            protectedToolStripMenuItem.Size = new Size(192, 22);
            protectedToolStripMenuItem.Text = "Protected";
            protectedToolStripMenuItem.Click += protectedToolStripMenuItem_Click;
            // 
            // deleteToolStripMenuItem
            // 
            deleteToolStripMenuItem.DropDownItems.AddRange(new ToolStripItem[] { selectedColumnToolStripMenuItem, selectedRowToolStripMenuItem });
            deleteToolStripMenuItem.Name = "deleteToolStripMenuItem";
            deleteToolStripMenuItem.Size = new Size(192, 22);
            deleteToolStripMenuItem.Text = "Delete";
            // 
            // selectedColumnToolStripMenuItem
            // 
            selectedColumnToolStripMenuItem.Name = "selectedColumnToolStripMenuItem";
            selectedColumnToolStripMenuItem.Size = new Size(220, 22);
            selectedColumnToolStripMenuItem.Text = "Columns with selected cells";
            selectedColumnToolStripMenuItem.Click += selectedColumnToolStripMenuItem_Click;
            // 
            // selectedRowToolStripMenuItem
            // 
            selectedRowToolStripMenuItem.Name = "selectedRowToolStripMenuItem";
            selectedRowToolStripMenuItem.Size = new Size(220, 22);
            selectedRowToolStripMenuItem.Text = "Selected rows";
            selectedRowToolStripMenuItem.Click += selectedRowToolStripMenuItem_Click;
            // 
            // columnToolStripMenuItem
            // 
            columnToolStripMenuItem.DropDownItems.AddRange(new ToolStripItem[] { addToolStripMenuItem, insertToTheLeftOfTheSelectedCellToolStripMenuItem, modifyTheDateToolStripMenuItem });
            columnToolStripMenuItem.Name = "columnToolStripMenuItem";
            columnToolStripMenuItem.Size = new Size(192, 22);
            columnToolStripMenuItem.Text = "Column (Snapshot)";
            // 
            // addToolStripMenuItem
            // 
            addToolStripMenuItem.Name = "addToolStripMenuItem";
            addToolStripMenuItem.ShortcutKeys = Keys.Alt | Keys.A;
            addToolStripMenuItem.Size = new Size(258, 22);
            addToolStripMenuItem.Text = "Add new...";
            addToolStripMenuItem.Click += addToolStripMenuItem_Click;
            // 
            // insertToTheLeftOfTheSelectedCellToolStripMenuItem
            // 
            insertToTheLeftOfTheSelectedCellToolStripMenuItem.Name = "insertToTheLeftOfTheSelectedCellToolStripMenuItem";
            insertToTheLeftOfTheSelectedCellToolStripMenuItem.Size = new Size(258, 22);
            insertToTheLeftOfTheSelectedCellToolStripMenuItem.Text = "Insert to the left of the selected cell";
            insertToTheLeftOfTheSelectedCellToolStripMenuItem.Click += insertToTheLeftOfTheSelectedCellToolStripMenuItem_Click;
            // 
            // modifyTheDateToolStripMenuItem
            // 
            modifyTheDateToolStripMenuItem.Name = "modifyTheDateToolStripMenuItem";
            modifyTheDateToolStripMenuItem.Size = new Size(258, 22);
            modifyTheDateToolStripMenuItem.Text = "Modify the date";
            modifyTheDateToolStripMenuItem.Click += modifyTheDateToolStripMenuItem_Click;
            // 
            // toolStripSeparator7
            // 
            toolStripSeparator7.Name = "toolStripSeparator7";
            toolStripSeparator7.Size = new Size(189, 6);
            // 
            // updateReportToolStripMenuItem
            // 
            updateReportToolStripMenuItem.Name = "updateReportToolStripMenuItem";
            updateReportToolStripMenuItem.ShortcutKeys = Keys.Control | Keys.U;
            updateReportToolStripMenuItem.Size = new Size(192, 22);
            updateReportToolStripMenuItem.Text = "Update Report";
            updateReportToolStripMenuItem.Click += updateReportToolStripMenuItem_Click;
            // 
            // languageToolStripMenuItem
            // 
            languageToolStripMenuItem.DropDownItems.AddRange(new ToolStripItem[] { englishToolStripMenuItem, españolToolStripMenuItem });
            languageToolStripMenuItem.Name = "languageToolStripMenuItem";
            languageToolStripMenuItem.Size = new Size(71, 20);
            languageToolStripMenuItem.Text = "Language";
            // 
            // englishToolStripMenuItem
            // 
            englishToolStripMenuItem.Name = "englishToolStripMenuItem";
            englishToolStripMenuItem.Size = new Size(115, 22);
            englishToolStripMenuItem.Text = "English";
            englishToolStripMenuItem.Click += englishToolStripMenuItem_Click;
            // 
            // españolToolStripMenuItem
            // 
            españolToolStripMenuItem.Name = "españolToolStripMenuItem";
            españolToolStripMenuItem.Size = new Size(115, 22);
            españolToolStripMenuItem.Text = "Español";
            españolToolStripMenuItem.Click += españolToolStripMenuItem_Click;
            // 
            // aIToolStripMenuItem
            // 
            aIToolStripMenuItem.DropDownItems.AddRange(new ToolStripItem[] { onlineToolStripMenuItem, localprivateToolStripMenuItem });
            aIToolStripMenuItem.Name = "aIToolStripMenuItem";
            aIToolStripMenuItem.Size = new Size(118, 20);
            aIToolStripMenuItem.Text = "Receive advice (AI)";
            // 
            // onlineToolStripMenuItem
            // 
            onlineToolStripMenuItem.Name = "onlineToolStripMenuItem";
            onlineToolStripMenuItem.ShortcutKeys = Keys.Control | Keys.Shift | Keys.O;
            onlineToolStripMenuItem.Size = new Size(221, 22);
            onlineToolStripMenuItem.Text = "Online";
            onlineToolStripMenuItem.Click += onlineToolStripMenuItem_Click;
            // 
            // localprivateToolStripMenuItem
            // 
            localprivateToolStripMenuItem.DropDownItems.AddRange(new ToolStripItem[] { installModelsToolStripMenuItem, receiveAdviceToolStripMenuItem });
            localprivateToolStripMenuItem.Name = "localprivateToolStripMenuItem";
            localprivateToolStripMenuItem.Size = new Size(221, 22);
            localprivateToolStripMenuItem.Text = "Using local models (private)";
            // 
            // installModelsToolStripMenuItem
            // 
            installModelsToolStripMenuItem.DropDownItems.AddRange(new ToolStripItem[] { availabilityToolStripMenuItem, recommendedToolStripMenuItem, installToolStripMenuItem, uninstallToolStripMenuItem });
            installModelsToolStripMenuItem.Name = "installModelsToolStripMenuItem";
            installModelsToolStripMenuItem.Size = new Size(203, 22);
            installModelsToolStripMenuItem.Text = "Models";
            // 
            // availabilityToolStripMenuItem
            // 
            availabilityToolStripMenuItem.Name = "availabilityToolStripMenuItem";
            availabilityToolStripMenuItem.ShortcutKeys = Keys.Control | Keys.Shift | Keys.A;
            availabilityToolStripMenuItem.Size = new Size(228, 22);
            availabilityToolStripMenuItem.Text = "Availability";
            availabilityToolStripMenuItem.Click += availabilityToolStripMenuItem_Click;
            // 
            // recommendedToolStripMenuItem
            // 
            recommendedToolStripMenuItem.Name = "recommendedToolStripMenuItem";
            recommendedToolStripMenuItem.ShortcutKeys = Keys.Control | Keys.Shift | Keys.R;
            recommendedToolStripMenuItem.Size = new Size(228, 22);
            recommendedToolStripMenuItem.Text = "Recommended";
            recommendedToolStripMenuItem.Click += recommendedToolStripMenuItem_Click;
            // 
            // installToolStripMenuItem
            // 
            installToolStripMenuItem.Name = "installToolStripMenuItem";
            installToolStripMenuItem.ShortcutKeys = Keys.Control | Keys.Shift | Keys.I;
            installToolStripMenuItem.Size = new Size(228, 22);
            installToolStripMenuItem.Text = "Install";
            installToolStripMenuItem.Click += installToolStripMenuItem_Click;
            // 
            // uninstallToolStripMenuItem
            // 
            uninstallToolStripMenuItem.Name = "uninstallToolStripMenuItem";
            uninstallToolStripMenuItem.ShortcutKeys = Keys.Control | Keys.Shift | Keys.U;
            uninstallToolStripMenuItem.Size = new Size(228, 22);
            uninstallToolStripMenuItem.Text = "Uninstall";
            uninstallToolStripMenuItem.Click += uninstallToolStripMenuItem_Click;
            // 
            // receiveAdviceToolStripMenuItem
            // 
            receiveAdviceToolStripMenuItem.Name = "receiveAdviceToolStripMenuItem";
            receiveAdviceToolStripMenuItem.ShortcutKeys = Keys.Control | Keys.Shift | Keys.G;
            receiveAdviceToolStripMenuItem.Size = new Size(203, 22);
            receiveAdviceToolStripMenuItem.Text = "Get advice";
            receiveAdviceToolStripMenuItem.Click += receiveAdviceToolStripMenuItem_Click;
            // 
            // helpToolStripMenuItem
            // 
            helpToolStripMenuItem.DropDownItems.AddRange(new ToolStripItem[] { welcomeToolStripMenuItem, quickStartToolStripMenuItem, guidedHelpToolStripMenuItem, toolStripSeparator6, aboutFinancialTrackerToolStripMenuItem });
            helpToolStripMenuItem.Name = "helpToolStripMenuItem";
            helpToolStripMenuItem.ShortcutKeys = Keys.Control | Keys.G;
            helpToolStripMenuItem.Size = new Size(44, 20);
            helpToolStripMenuItem.Text = "Help";
            // 
            // welcomeToolStripMenuItem
            // 
            welcomeToolStripMenuItem.Name = "welcomeToolStripMenuItem";
            welcomeToolStripMenuItem.Size = new Size(213, 22);
            welcomeToolStripMenuItem.Text = "Welcome...";
            welcomeToolStripMenuItem.Click += welcomeToolStripMenuItem_Click;
            // 
            // quickStartToolStripMenuItem
            // 
            quickStartToolStripMenuItem.Name = "quickStartToolStripMenuItem";
            quickStartToolStripMenuItem.Size = new Size(213, 22);
            quickStartToolStripMenuItem.Text = "Example walkthrough...";
            quickStartToolStripMenuItem.Click += quickStartToolStripMenuItem_Click;
            // 
            // guidedHelpToolStripMenuItem
            // 
            guidedHelpToolStripMenuItem.Name = "guidedHelpToolStripMenuItem";
            guidedHelpToolStripMenuItem.Size = new Size(213, 22);
            guidedHelpToolStripMenuItem.Text = "Guided tour...";
            guidedHelpToolStripMenuItem.Click += guidedHelpToolStripMenuItem_Click;
            // 
            // toolStripSeparator6
            // 
            toolStripSeparator6.Name = "toolStripSeparator6";
            toolStripSeparator6.Size = new Size(210, 6);
            // 
            // aboutFinancialTrackerToolStripMenuItem
            // 
            aboutFinancialTrackerToolStripMenuItem.Name = "aboutFinancialTrackerToolStripMenuItem";
            aboutFinancialTrackerToolStripMenuItem.Size = new Size(213, 22);
            aboutFinancialTrackerToolStripMenuItem.Text = "About Net Worth Ledger...";
            aboutFinancialTrackerToolStripMenuItem.Click += aboutFinancialTrackerToolStripMenuItem_Click;
            // 
            // label2
            // 
            label2.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
            label2.AutoSize = true;
            label2.Location = new Point(3, 8);
            label2.Name = "label2";
            label2.Size = new Size(57, 15);
            label2.TabIndex = 1;
            label2.Text = "Password";
            toolTip1.SetToolTip(label2, "Press to see the password if any");
            label2.MouseDown += label2_MouseDown;
            label2.MouseLeave += label2_MouseLeave;
            label2.MouseUp += label2_MouseUp;
            // 
            // txtpw
            // 
            txtpw.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
            txtpw.Location = new Point(66, 5);
            txtpw.Name = "txtpw";
            txtpw.Size = new Size(100, 23);
            txtpw.TabIndex = 2;
            toolTip1.SetToolTip(txtpw, "Enter the password to open and save protected tables.\r\nCtrl + Left Click toggles 'Use system password'");
            txtpw.UseSystemPasswordChar = true;
            txtpw.MouseClick += txtpw_MouseClick;
            txtpw.MouseDown += txtpw_MouseDown;
            txtpw.MouseLeave += txtpw_MouseLeave;
            txtpw.MouseUp += txtpw_MouseUp;
            // 
            // label5
            // 
            label5.AutoSize = true;
            label5.Location = new Point(7, 134);
            label5.Name = "label5";
            label5.Size = new Size(101, 15);
            label5.TabIndex = 2;
            label5.Text = "Fixed expenses ($)";
            // 
            // label4
            // 
            label4.AutoSize = true;
            label4.Location = new Point(7, 85);
            label4.Name = "label4";
            label4.Size = new Size(112, 15);
            label4.TabIndex = 2;
            label4.Text = "Monthly income ($)";
            // 
            // txt_fix_expens
            // 
            txt_fix_expens.BackColor = Color.White;
            txt_fix_expens.Location = new Point(7, 152);
            txt_fix_expens.Name = "txt_fix_expens";
            txt_fix_expens.ReadOnly = true;
            txt_fix_expens.Size = new Size(129, 23);
            txt_fix_expens.TabIndex = 1;
            txt_fix_expens.Text = "0";
            txt_fix_expens.TextAlign = HorizontalAlignment.Center;
            txt_fix_expens.Click += txt_fix_expens_Click;
            // 
            // txt_mon_income
            // 
            txt_mon_income.BackColor = Color.White;
            txt_mon_income.Location = new Point(7, 103);
            txt_mon_income.Name = "txt_mon_income";
            txt_mon_income.ReadOnly = true;
            txt_mon_income.Size = new Size(129, 23);
            txt_mon_income.TabIndex = 1;
            txt_mon_income.Text = "0";
            txt_mon_income.TextAlign = HorizontalAlignment.Center;
            txt_mon_income.Click += txt_mon_income_Click;
            // 
            // txt_age
            // 
            txt_age.BackColor = Color.White;
            txt_age.Location = new Point(7, 54);
            txt_age.Name = "txt_age";
            txt_age.ReadOnly = true;
            txt_age.Size = new Size(129, 23);
            txt_age.TabIndex = 1;
            txt_age.Text = "0";
            txt_age.TextAlign = HorizontalAlignment.Center;
            txt_age.Click += txt_age_Click;
            // 
            // label3
            // 
            label3.AutoSize = true;
            label3.Location = new Point(7, 8);
            label3.Name = "label3";
            label3.Size = new Size(67, 15);
            label3.TabIndex = 0;
            label3.Text = "User profile";
            // 
            // splitContainer1
            // 
            splitContainer1.Dock = DockStyle.Fill;
            splitContainer1.Location = new Point(10, 3);
            splitContainer1.Name = "splitContainer1";
            splitContainer1.Orientation = Orientation.Horizontal;
            // 
            // splitContainer1.Panel1
            // 
            splitContainer1.Panel1.Controls.Add(dgv1);
            splitContainer1.Panel1.Controls.Add(panel6);
            splitContainer1.Panel1.Controls.Add(panel10);
            // 
            // splitContainer1.Panel2
            // 
            splitContainer1.Panel2.Controls.Add(splitContainer2);
            splitContainer1.Panel2.Controls.Add(panel5);
            splitContainer1.Size = new Size(842, 569);
            splitContainer1.SplitterDistance = 287;
            splitContainer1.TabIndex = 4;
            // 
            // dgv1
            // 
            dgv1.BackgroundColor = Color.FromArgb(245, 255, 245);
            dgv1.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            dgv1.Columns.AddRange(new DataGridViewColumn[] { accounts, addsub, intrate });
            dgv1.ContextMenuStrip = contextMenuStrip1;
            dgv1.Dock = DockStyle.Fill;
            dgv1.Location = new Point(155, 33);
            dgv1.Name = "dgv1";
            dgv1.RowHeadersWidth = 51;
            dgv1.Size = new Size(687, 254);
            dgv1.TabIndex = 0;
            toolTip1.SetToolTip(dgv1, "Right-click to access a context menu.\r\nSelect some accounts and Update Report (Ctrl U) to get partial reports. ");
            dgv1.CellFormatting += dgv1_CellFormatting;
            dgv1.CellEndEdit += dgv1_CellEndEdit;
            dgv1.EditingControlShowing += dgv1_EditingControlShowing;
            dgv1.KeyDown += dgv1_KeyDown;
            dgv1.MouseDown += dgv1_MouseDown;
            dgv1.MouseEnter += dgv1_MouseEnter;
            // 
            // accounts
            // 
            accounts.Frozen = true;
            accounts.HeaderText = "Accounts";
            accounts.MinimumWidth = 6;
            accounts.Name = "accounts";
            accounts.Width = 170;
            // 
            // addsub
            // 
            addsub.Frozen = true;
            addsub.HeaderText = "+/-";
            addsub.MinimumWidth = 6;
            addsub.Name = "addsub";
            addsub.ReadOnly = true;
            addsub.Width = 40;
            // 
            // intrate
            // 
            intrate.Frozen = true;
            intrate.HeaderText = "Rate(%)";
            intrate.MinimumWidth = 6;
            intrate.Name = "intrate";
            intrate.Width = 150;
            // 
            // contextMenuStrip1
            // 
            contextMenuStrip1.ImageScalingSize = new Size(20, 20);
            contextMenuStrip1.Items.AddRange(new ToolStripItem[] { addSnapshotToolStripMenuItem, updateReportToolStripMenuItem1, toolStripSeparator3, insertAColumnToolStripMenuItem, modifyTheDateOfAColumnToolStripMenuItem, toolStripSeparator4, deleteToolStripMenuItem1 });
            contextMenuStrip1.Name = "contextMenuStrip1";
            contextMenuStrip1.Size = new Size(249, 126);
            contextMenuStrip1.Closing += contextMenuStrip1_Closing;
            // 
            // addSnapshotToolStripMenuItem
            // 
            addSnapshotToolStripMenuItem.Name = "addSnapshotToolStripMenuItem";
            addSnapshotToolStripMenuItem.ShortcutKeys = Keys.Alt | Keys.A;
            addSnapshotToolStripMenuItem.Size = new Size(248, 22);
            addSnapshotToolStripMenuItem.Text = "Add snapshot (Column)...";
            addSnapshotToolStripMenuItem.Click += addSnapshotToolStripMenuItem_Click;
            // 
            // updateReportToolStripMenuItem1
            // 
            updateReportToolStripMenuItem1.Name = "updateReportToolStripMenuItem1";
            updateReportToolStripMenuItem1.ShortcutKeys = Keys.Control | Keys.U;
            updateReportToolStripMenuItem1.Size = new Size(248, 22);
            updateReportToolStripMenuItem1.Text = "Update Report";
            updateReportToolStripMenuItem1.Click += updateReportToolStripMenuItem1_Click;
            // 
            // toolStripSeparator3
            // 
            toolStripSeparator3.Name = "toolStripSeparator3";
            toolStripSeparator3.Size = new Size(245, 6);
            // 
            // insertAColumnToolStripMenuItem
            // 
            insertAColumnToolStripMenuItem.Name = "insertAColumnToolStripMenuItem";
            insertAColumnToolStripMenuItem.Size = new Size(248, 22);
            insertAColumnToolStripMenuItem.Text = "Insert a column";
            insertAColumnToolStripMenuItem.Click += insertAColumnToolStripMenuItem_Click;
            // 
            // modifyTheDateOfAColumnToolStripMenuItem
            // 
            modifyTheDateOfAColumnToolStripMenuItem.Name = "modifyTheDateOfAColumnToolStripMenuItem";
            modifyTheDateOfAColumnToolStripMenuItem.Size = new Size(248, 22);
            modifyTheDateOfAColumnToolStripMenuItem.Text = "Modify the date of a column";
            modifyTheDateOfAColumnToolStripMenuItem.Click += modifyTheDateOfAColumnToolStripMenuItem_Click;
            // 
            // toolStripSeparator4
            // 
            toolStripSeparator4.Name = "toolStripSeparator4";
            toolStripSeparator4.Size = new Size(245, 6);
            // 
            // deleteToolStripMenuItem1
            // 
            deleteToolStripMenuItem1.DropDownItems.AddRange(new ToolStripItem[] { selectedColumnsToolStripMenuItem, selectedRowsToolStripMenuItem });
            deleteToolStripMenuItem1.Name = "deleteToolStripMenuItem1";
            deleteToolStripMenuItem1.Size = new Size(248, 22);
            deleteToolStripMenuItem1.Text = "Delete";
            // 
            // selectedColumnsToolStripMenuItem
            // 
            selectedColumnsToolStripMenuItem.Name = "selectedColumnsToolStripMenuItem";
            selectedColumnsToolStripMenuItem.Size = new Size(220, 22);
            selectedColumnsToolStripMenuItem.Text = "Columns with selected cells";
            selectedColumnsToolStripMenuItem.Click += selectedColumnsToolStripMenuItem_Click;
            // 
            // selectedRowsToolStripMenuItem
            // 
            selectedRowsToolStripMenuItem.Name = "selectedRowsToolStripMenuItem";
            selectedRowsToolStripMenuItem.Size = new Size(220, 22);
            selectedRowsToolStripMenuItem.Text = "Selected rows";
            selectedRowsToolStripMenuItem.Click += selectedRowsToolStripMenuItem_Click;
            // 
            // panel6
            // 
            panel6.Controls.Add(menuStrip1);
            panel6.Controls.Add(panel12);
            panel6.Controls.Add(panel7);
            panel6.Dock = DockStyle.Top;
            panel6.Location = new Point(155, 0);
            panel6.Name = "panel6";
            panel6.Size = new Size(687, 33);
            panel6.TabIndex = 3;
            // 
            // panel12
            // 
            panel12.Dock = DockStyle.Top;
            panel12.Location = new Point(170, 0);
            panel12.Name = "panel12";
            panel12.Size = new Size(517, 4);
            panel12.TabIndex = 1;
            // 
            // panel7
            // 
            panel7.Controls.Add(txtpw);
            panel7.Controls.Add(label2);
            panel7.Dock = DockStyle.Left;
            panel7.Location = new Point(0, 0);
            panel7.Name = "panel7";
            panel7.Size = new Size(170, 33);
            panel7.TabIndex = 0;
            // 
            // panel10
            // 
            panel10.Controls.Add(pr);
            panel10.Controls.Add(pl);
            panel10.Controls.Add(pd);
            panel10.Controls.Add(pu);
            panel10.Controls.Add(chk_use_for_rep);
            panel10.Controls.Add(panel9);
            panel10.Controls.Add(txt_num_dependents);
            panel10.Controls.Add(txt_fix_expens);
            panel10.Controls.Add(label7);
            panel10.Controls.Add(label5);
            panel10.Controls.Add(label6);
            panel10.Controls.Add(label4);
            panel10.Controls.Add(txt_mon_income);
            panel10.Controls.Add(txt_age);
            panel10.Dock = DockStyle.Left;
            panel10.Location = new Point(0, 0);
            panel10.Name = "panel10";
            panel10.Size = new Size(155, 287);
            panel10.TabIndex = 1;
            // 
            // pr
            // 
            pr.BackColor = Color.Red;
            pr.Location = new Point(57, 292);
            pr.Name = "pr";
            pr.Size = new Size(36, 3);
            pr.TabIndex = 5;
            pr.Visible = false;
            // 
            // pl
            // 
            pl.BackColor = Color.Red;
            pl.Location = new Point(57, 283);
            pl.Name = "pl";
            pl.Size = new Size(36, 3);
            pl.TabIndex = 6;
            pl.Visible = false;
            // 
            // pd
            // 
            pd.BackColor = Color.Red;
            pd.Location = new Point(16, 292);
            pd.Name = "pd";
            pd.Size = new Size(36, 3);
            pd.TabIndex = 7;
            pd.Visible = false;
            // 
            // pu
            // 
            pu.BackColor = Color.Red;
            pu.Location = new Point(16, 283);
            pu.Name = "pu";
            pu.Size = new Size(36, 3);
            pu.TabIndex = 8;
            pu.Visible = false;
            // 
            // chk_use_for_rep
            // 
            chk_use_for_rep.AutoCheck = false;
            chk_use_for_rep.AutoSize = true;
            chk_use_for_rep.Location = new Point(7, 243);
            chk_use_for_rep.Name = "chk_use_for_rep";
            chk_use_for_rep.Size = new Size(135, 19);
            chk_use_for_rep.TabIndex = 4;
            chk_use_for_rep.Text = "Use profile for report";
            chk_use_for_rep.UseVisualStyleBackColor = true;
            chk_use_for_rep.Click += chk_use_for_rep_Click;
            // 
            // panel9
            // 
            panel9.Controls.Add(label3);
            panel9.Dock = DockStyle.Top;
            panel9.Location = new Point(0, 0);
            panel9.Name = "panel9";
            panel9.Size = new Size(155, 33);
            panel9.TabIndex = 3;
            // 
            // txt_num_dependents
            // 
            txt_num_dependents.BackColor = Color.White;
            txt_num_dependents.Location = new Point(7, 205);
            txt_num_dependents.Name = "txt_num_dependents";
            txt_num_dependents.ReadOnly = true;
            txt_num_dependents.Size = new Size(129, 23);
            txt_num_dependents.TabIndex = 1;
            txt_num_dependents.Text = "0";
            txt_num_dependents.TextAlign = HorizontalAlignment.Center;
            txt_num_dependents.Click += txt_num_dependents_Click;
            // 
            // label7
            // 
            label7.AutoSize = true;
            label7.Location = new Point(7, 187);
            label7.Name = "label7";
            label7.Size = new Size(130, 15);
            label7.TabIndex = 2;
            label7.Text = "Number of dependents";
            // 
            // label6
            // 
            label6.AutoSize = true;
            label6.Location = new Point(7, 36);
            label6.Name = "label6";
            label6.Size = new Size(66, 15);
            label6.TabIndex = 0;
            label6.Text = "Age (years)";
            // 
            // splitContainer2
            // 
            splitContainer2.Dock = DockStyle.Fill;
            splitContainer2.Location = new Point(0, 29);
            splitContainer2.Name = "splitContainer2";
            // 
            // splitContainer2.Panel1
            // 
            splitContainer2.Panel1.Controls.Add(dgvr);
            splitContainer2.Panel1.Controls.Add(panel13);
            splitContainer2.Panel1.Controls.Add(txtnetw);
            // 
            // splitContainer2.Panel2
            // 
            splitContainer2.Panel2.Controls.Add(tabControl1);
            splitContainer2.Size = new Size(842, 249);
            splitContainer2.SplitterDistance = 409;
            splitContainer2.TabIndex = 1;
            // 
            // dgvr
            // 
            dgvr.BackgroundColor = Color.FromArgb(245, 255, 245);
            dgvr.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            dgvr.Columns.AddRange(new DataGridViewColumn[] { datetime, trend, increment });
            dgvr.Dock = DockStyle.Fill;
            dgvr.Location = new Point(0, 21);
            dgvr.Name = "dgvr";
            dgvr.ReadOnly = true;
            dgvr.RowHeadersWidth = 51;
            dgvr.Size = new Size(409, 228);
            dgvr.TabIndex = 0;
            dgvr.MouseEnter += dgvr_MouseEnter;
            // 
            // datetime
            // 
            datetime.HeaderText = "Date_Time";
            datetime.MinimumWidth = 6;
            datetime.Name = "datetime";
            datetime.ReadOnly = true;
            datetime.Width = 120;
            // 
            // trend
            // 
            trend.HeaderText = "Trend";
            trend.MinimumWidth = 6;
            trend.Name = "trend";
            trend.ReadOnly = true;
            trend.Width = 120;
            // 
            // increment
            // 
            increment.HeaderText = "Increment";
            increment.MinimumWidth = 6;
            increment.Name = "increment";
            increment.ReadOnly = true;
            increment.Width = 120;
            // 
            // panel13
            // 
            panel13.Dock = DockStyle.Top;
            panel13.Location = new Point(0, 16);
            panel13.Name = "panel13";
            panel13.Size = new Size(409, 5);
            panel13.TabIndex = 2;
            // 
            // txtnetw
            // 
            txtnetw.BackColor = Color.FromArgb(210, 220, 230);
            txtnetw.BorderStyle = BorderStyle.None;
            txtnetw.Dock = DockStyle.Top;
            txtnetw.Font = new Font("Segoe UI", 9F, FontStyle.Bold, GraphicsUnit.Point, 0);
            txtnetw.Location = new Point(0, 0);
            txtnetw.Name = "txtnetw";
            txtnetw.Size = new Size(409, 16);
            txtnetw.TabIndex = 1;
            txtnetw.Text = "Net worth";
            txtnetw.TextAlign = HorizontalAlignment.Center;
            // 
            // tabControl1
            // 
            tabControl1.Controls.Add(tabBalance);
            tabControl1.Controls.Add(advisor);
            tabControl1.Dock = DockStyle.Fill;
            tabControl1.Location = new Point(0, 0);
            tabControl1.Name = "tabControl1";
            tabControl1.SelectedIndex = 0;
            tabControl1.Size = new Size(429, 249);
            tabControl1.TabIndex = 0;
            // 
            // tabBalance
            // 
            tabBalance.Controls.Add(pictureBox1);
            tabBalance.Location = new Point(4, 24);
            tabBalance.Name = "tabBalance";
            tabBalance.Padding = new Padding(3);
            tabBalance.Size = new Size(421, 221);
            tabBalance.TabIndex = 0;
            tabBalance.Text = "Trend";
            tabBalance.UseVisualStyleBackColor = true;
            // 
            // pictureBox1
            // 
            pictureBox1.Dock = DockStyle.Fill;
            pictureBox1.Location = new Point(3, 3);
            pictureBox1.Name = "pictureBox1";
            pictureBox1.Size = new Size(415, 215);
            pictureBox1.TabIndex = 0;
            pictureBox1.TabStop = false;
            toolTip1.SetToolTip(pictureBox1, "Move the mouse with the left button pressed so that a cursor displays the coordinates.");
            pictureBox1.SizeChanged += pictureBox1_SizeChanged;
            pictureBox1.MouseDown += pictureBox1_MouseDown;
            pictureBox1.MouseLeave += pictureBox1_MouseLeave;
            pictureBox1.MouseMove += pictureBox1_MouseMove;
            pictureBox1.MouseUp += pictureBox1_MouseUp;
            // 
            // advisor
            // 
            advisor.Controls.Add(rtxtAdvisor);
            advisor.Controls.Add(panel8);
            advisor.Location = new Point(4, 24);
            advisor.Name = "advisor";
            advisor.Padding = new Padding(3);
            advisor.Size = new Size(421, 221);
            advisor.TabIndex = 2;
            advisor.Text = "Advisor global comments";
            advisor.UseVisualStyleBackColor = true;
            // 
            // rtxtAdvisor
            // 
            rtxtAdvisor.BorderStyle = BorderStyle.None;
            rtxtAdvisor.Dock = DockStyle.Fill;
            rtxtAdvisor.Font = new Font("Consolas", 10F, FontStyle.Regular, GraphicsUnit.Point, 0);
            rtxtAdvisor.Location = new Point(3, 11);
            rtxtAdvisor.Name = "rtxtAdvisor";
            rtxtAdvisor.Size = new Size(415, 207);
            rtxtAdvisor.TabIndex = 0;
            rtxtAdvisor.Text = "";
            toolTip1.SetToolTip(rtxtAdvisor, "Double-click here to expand the comments window.");
            rtxtAdvisor.DoubleClick += rtxtAdvisor_DoubleClick;
            // 
            // panel8
            // 
            panel8.BackColor = Color.White;
            panel8.Dock = DockStyle.Top;
            panel8.Location = new Point(3, 3);
            panel8.Name = "panel8";
            panel8.Size = new Size(415, 8);
            panel8.TabIndex = 1;
            // 
            // panel5
            // 
            panel5.Controls.Add(txtrep);
            panel5.Controls.Add(panel11);
            panel5.Dock = DockStyle.Top;
            panel5.Location = new Point(0, 0);
            panel5.Name = "panel5";
            panel5.Size = new Size(842, 29);
            panel5.TabIndex = 0;
            // 
            // txtrep
            // 
            txtrep.BackColor = Color.FromArgb(210, 220, 230);
            txtrep.BorderStyle = BorderStyle.None;
            txtrep.Dock = DockStyle.Bottom;
            txtrep.Font = new Font("Segoe UI", 9F, FontStyle.Bold, GraphicsUnit.Point, 0);
            txtrep.Location = new Point(0, 7);
            txtrep.Name = "txtrep";
            txtrep.Size = new Size(842, 16);
            txtrep.TabIndex = 1;
            txtrep.Text = "Report";
            txtrep.TextAlign = HorizontalAlignment.Center;
            // 
            // panel11
            // 
            panel11.Dock = DockStyle.Bottom;
            panel11.Location = new Point(0, 23);
            panel11.Name = "panel11";
            panel11.Size = new Size(842, 6);
            panel11.TabIndex = 2;
            // 
            // openFileDialog1
            // 
            openFileDialog1.FileName = "openFileDialog1";
            // 
            // timer1
            // 
            timer1.Interval = 1000;
            timer1.Tick += timer1_Tick;
            // 
            // timer2
            // 
            timer2.Tick += timer2_Tick;
            // 
            // toolStripSeparator2
            // 
            toolStripSeparator2.Name = "toolStripSeparator2";
            toolStripSeparator2.Size = new Size(189, 6);
            // 
            // Form1
            // 
            AutoScaleDimensions = new SizeF(7F, 15F);
            AutoScaleMode = AutoScaleMode.Font;
            BackColor = Color.FromArgb(210, 220, 230);
            ClientSize = new Size(862, 582);
            Controls.Add(splitContainer1);
            Controls.Add(panel4);
            Controls.Add(panel3);
            Controls.Add(panel2);
            Controls.Add(panel1);
            Icon = (Icon)resources.GetObject("$this.Icon");
            MainMenuStrip = menuStrip1;
            Name = "Form1";
            StartPosition = FormStartPosition.Manual;
            Text = "Net Worth Ledger";
            toolTip1.SetToolTip(this, "Show/Hide user profile");
            FormClosing += Form1_FormClosing;
            Load += Form1_Load;
            menuStrip1.ResumeLayout(false);
            menuStrip1.PerformLayout();
            splitContainer1.Panel1.ResumeLayout(false);
            splitContainer1.Panel2.ResumeLayout(false);
            ((ISupportInitialize)splitContainer1).EndInit();
            splitContainer1.ResumeLayout(false);
            ((ISupportInitialize)dgv1).EndInit();
            contextMenuStrip1.ResumeLayout(false);
            panel6.ResumeLayout(false);
            panel6.PerformLayout();
            panel7.ResumeLayout(false);
            panel7.PerformLayout();
            panel10.ResumeLayout(false);
            panel10.PerformLayout();
            panel9.ResumeLayout(false);
            panel9.PerformLayout();
            splitContainer2.Panel1.ResumeLayout(false);
            splitContainer2.Panel1.PerformLayout();
            splitContainer2.Panel2.ResumeLayout(false);
            ((ISupportInitialize)splitContainer2).EndInit();
            splitContainer2.ResumeLayout(false);
            ((ISupportInitialize)dgvr).EndInit();
            tabControl1.ResumeLayout(false);
            tabBalance.ResumeLayout(false);
            ((ISupportInitialize)pictureBox1).EndInit();
            advisor.ResumeLayout(false);
            panel5.ResumeLayout(false);
            panel5.PerformLayout();
            ResumeLayout(false);
        }
    }
}
