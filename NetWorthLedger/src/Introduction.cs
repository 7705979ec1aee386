/*
 * Shows a welcome dialog that fades in and slides its welcome text upward while the user picks a
 * language and a next step. Clicking English or Español writes f1.language and rewrites every
 * visible caption in that language. Continue stores the chosen step in nWhatToDo and the inverse
 * of the "don't show again" box in bOpenAgain, then closes the dialog, so the caller reads both
 * fields after it closes. A second, one-shot timer started in the constructor closes the dialog by
 * itself about 200 ms after it opens when f1.lastTable is non-empty and bFromMenu is false.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace NetWorthLedger
{
    public class Introduction : Form
    {
        Form1 f1;
        /// <summary>
        /// When true, timer1_Tick skips the automatic close, so the dialog stays open even when
        /// f1.lastTable is non-empty.
        /// </summary>
        bool bFromMenu;

        /// <summary>
        /// Stays -1 if the dialog closes without Continue, including the automatic close for
        /// returning users.
        /// </summary>
        public int nWhatToDo = -1;  // 0= Example walkthrough  1= Guided tour 2=Go to Dashboard

        /// <summary>
        /// Drives AnimTick only; StartAnimation attaches the handler and starts it, and AnimTick
        /// stops and detaches it.
        /// </summary>
        readonly System.Windows.Forms.Timer _anim = new System.Windows.Forms.Timer { Interval = 15 };  // ~66 fps

        /// <summary>
        /// Starts at 0 to match the Opacity = 0 set in Init, and rises by 0.06 per tick.
        /// </summary>
        double _opacity;
        /// <summary>
        /// _tbTarget is the text box's laid-out position, and _tbStart is 10 px below it; AnimTick
        /// moves the box from the start to the target.
        /// </summary>
        Point _tbTarget, _tbStart;

        /// <summary>
        /// Stays false unless Continue sets it.
        /// </summary>
        public bool bOpenAgain;

        private IContainer components;
        private Panel panel1;
        private Panel panel2;
        private Panel panel3;
        private Panel panel4;
        private TextBox textBoxWelcome;
        private RadioButton radEn;
        private RadioButton radEs;
        private Label label1;
        private RadioButton rbQuickStart;
        private RadioButton rbGuide;
        private RadioButton rbDashboard;
        private CheckBox checkBox1;
        private Button btnContinue;
        private GroupBox groupBox1;
        private GroupBox groupBox2;
        private Label label2;
        private System.Windows.Forms.Timer timer1;

        /// <summary>
        /// Init must run after InitializeComponent because it changes textBoxWelcome and
        /// btnContinue. The language radio buttons do not fire here, so f1.language keeps its value
        /// until the user clicks one.
        /// </summary>
        public Introduction(Form1 f1, bool bFromMenu = false)
        {
            InitializeComponent();
            Init();
            this.f1 = f1;            
            this.bFromMenu = bFromMenu;

            timer1.Enabled = true;
            // Resets the count that timer1_Tick compares with 2.
            tick = 0;
            timer1.Start();
        }

        private void Init()
        {
            // The form starts fully transparent; AnimTick raises Opacity up to 1.
            Opacity = 0;

            // The slide's start and target come from the text box's laid-out position, so the
            // animation waits for Shown rather than starting in the constructor.
            Shown += (_, _) =>
                StartAnimation();

            textBoxWelcome.ReadOnly = true;
            textBoxWelcome.Multiline = true;
            textBoxWelcome.TabStop = false;
            textBoxWelcome.BorderStyle = BorderStyle.None;
            textBoxWelcome.Cursor = Cursors.Default;
            // Clicking the read-only text box passes focus to Continue, so no caret appears in the
            // welcome text.
            textBoxWelcome.GotFocus += (_, _) =>
                btnContinue.Focus();
        }

        private void StartAnimation()
        {
            _tbTarget = textBoxWelcome.Location;
            _tbStart = new Point(_tbTarget.X, _tbTarget.Y + 10);
            // Moves the box down before the first tick, so each tick can close the 10 px gap by
            // moving it up.
            textBoxWelcome.Location = _tbStart;

            _anim.Tick += AnimTick;
            _anim.Start();
        }

        private void AnimTick(object sender, EventArgs e)
        {
            // --- Opacity ---
            if (_opacity < 1)
            {
                // At 0.06 per tick, opacity reaches 1 on the 17th tick (17 × 0.06 = 1.02,
                // clamped), about 255 ms at a 15 ms interval.
                _opacity += 0.06; // adjust speed here
                // Clamp so Opacity is never set above 1.
                if (_opacity > 1) _opacity = 1;
                // Opacity is written only while the fade is running, so ticks after full opacity
                // change only the position.
                Opacity = _opacity;
            }

            // --- Slide Up ---
            int diff = textBoxWelcome.Location.Y - _tbTarget.Y;

            // A diff of zero or less means the box is at or above the target, so it does not move.
            if (diff > 0)
            {
                // With the 10 px start offset, the box moves 2 px while more than 6 px away, then
                // 1 px. The path is 10→8→6→5…0, which takes 8 ticks, well before the fade ends.
                int step = diff > 6 ? 2 : 1;
                textBoxWelcome.Location =
                    new Point(textBoxWelcome.Location.X,
                              textBoxWelcome.Location.Y - step);
            }

            // --- Stop when done ---
            if (_opacity >= 1 && textBoxWelcome.Location.Y <= _tbTarget.Y)
            {
                // Snap to the exact target so any leftover offset is removed.
                textBoxWelcome.Location = _tbTarget;
                _anim.Stop();
                // Unhooking the handler stops a later StartAnimation from attaching AnimTick
                // twice.
                _anim.Tick -= AnimTick;
            }
        }

        /// <summary>
        /// Only the Spanish choice shows a message box, and it appears before the captions change.
        /// </summary>
        private void radEs_Click(object sender, EventArgs e)
        {
            // 1 selects Spanish and 0 selects English, matching radEn_Click.
            f1.language = 1;
            MessageBox.Show("Las ayudas y el reporte se mostrarán en Español");
            String s = "\r\n";
            s += "Net Worth Ledger te ayuda a llevar un registro de tu dinero con claridad y control.\r\n";
            s += "\r\n";
            s += "Organiza tus cuentas de banco, sigue tu patrimonio neto a lo largo del tiempo y te ayuda a tomar mejores decisiones financieras.\r\n";
            s += "\r\n";
            s += "Tus datos se mantienen estructurados, accesibles y listos para analizar cuando los necesites.";

            textBoxWelcome.Text = s;
            label1.Text = "¿Qué te gustaría hacer a continuación?";
            rbGuide.Text = "Abrir el Guided tour...";
            rbQuickStart.Text = "Abrir el Example walkthrough...";
            rbDashboard.Text = "Ir al panel de control";
            checkBox1.Text = "No volver a mostrar esta pantalla de bienvenida";
            label2.Text = "(Se puede volver a habilitar desde el menú Ayuda)";

        }

        /// <summary>
        /// These captions replace the designer defaults; the rbGuide and label2 texts set here
        /// differ from those defaults.
        /// </summary>
        private void radEn_Click(object sender, EventArgs e)
        {
            f1.language = 0;
            String s = "\r\n";
            s += "Net Worth Ledger helps you track your money with clarity and control.\r\n";
            s += "\r\n";
            s += "Organize your bank accounts, follow your net worth over time, and get insights that support better financial decisions.\r\n";
            s += "\r\n";
            s += "Your data stays structured, accessible, and ready for analysis when you need it.";

            textBoxWelcome.Text = s;
            label1.Text = "What would you like to do next?";
            rbGuide.Text = "Open the Guided tour...";
            rbQuickStart.Text = "Open the Example walkthrough...";
            rbDashboard.Text = "Go to the dashboard";
            checkBox1.Text = "Don't show this welcome screen again";
            label2.Text = "(You can re-enable it from the Help menu)";

        }

        /// <summary>
        /// rbQuickStart is checked by default, so pressing Continue without changing anything gives
        /// nWhatToDo = 0.
        /// </summary>
        private void btnContinue_Click(object sender, EventArgs e)
        {
            // The three options share groupBox2, so at most one is checked and only one branch
            // assigns.
            if (rbQuickStart.Checked)
                nWhatToDo = 0;
            if (rbGuide.Checked)
                nWhatToDo = 1;
            if (rbDashboard.Checked)
                nWhatToDo = 2;
            // bOpenAgain is the inverse of checkBox1: ticking "don't show again" gives false.
            if (checkBox1.Checked)
                bOpenAgain = false;
            else
                bOpenAgain = true;
            // No DialogResult is set, so the outcome is carried only by nWhatToDo and bOpenAgain.
            Close();
        }
        /// <summary>
        /// Counts timer1 ticks since the constructor reset it to 0.
        /// </summary>
        int tick;
        private void timer1_Tick(object sender, EventArgs e)
        {
            tick++;
            // timer1's Interval is never set, so it keeps the 100 ms default and this runs about
            // 200 ms after the constructor.
            if (tick == 2)  // so the user had more time tor read  
            {
                // Stopping and disposing the timer on the second tick makes the check below run
                // only once.
                timer1.Stop();
                timer1.Enabled = false;
                timer1.Dispose();
                // At start, a non-empty lastTable means the app was used before, so the dialog
                // closes on its own and nWhatToDo stays -1. Opened from the Help menu it stays.
                if (f1.lastTable != "" && !bFromMenu)  // USER HAS ALREADY USED IT
                {
                    Close();
                }
            }
        }


        /// <summary>
        /// components owns timer1, so it is disposed here if timer1_Tick has not already disposed
        /// it.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// The four 10 px panels are added last, so WinForms docks them first and they form a
        /// margin on each edge. textBoxWelcome is then docked to the top inside that margin, which
        /// gives StartAnimation its (10, 10) target.
        /// </summary>
        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(Introduction));
            panel1 = new Panel();
            panel2 = new Panel();
            panel3 = new Panel();
            panel4 = new Panel();
            textBoxWelcome = new TextBox();
            radEn = new RadioButton();
            radEs = new RadioButton();
            label1 = new Label();
            rbQuickStart = new RadioButton();
            rbGuide = new RadioButton();
            rbDashboard = new RadioButton();
            checkBox1 = new CheckBox();
            btnContinue = new Button();
            groupBox1 = new GroupBox();
            groupBox2 = new GroupBox();
            label2 = new Label();
            timer1 = new System.Windows.Forms.Timer(components);
            groupBox1.SuspendLayout();
            groupBox2.SuspendLayout();
            SuspendLayout();
            // 
            // panel1
            // 
            panel1.Dock = DockStyle.Left;
            panel1.Location = new Point(0, 0);
            panel1.Name = "panel1";
            panel1.Size = new Size(10, 329);
            panel1.TabIndex = 0;
            // 
            // panel2
            // 
            panel2.Dock = DockStyle.Right;
            panel2.Location = new Point(564, 0);
            panel2.Name = "panel2";
            panel2.Size = new Size(10, 329);
            panel2.TabIndex = 1;
            // 
            // panel3
            // 
            panel3.Dock = DockStyle.Bottom;
            panel3.Location = new Point(10, 319);
            panel3.Name = "panel3";
            panel3.Size = new Size(554, 10);
            panel3.TabIndex = 2;
            // 
            // panel4
            // 
            panel4.Dock = DockStyle.Top;
            panel4.Location = new Point(10, 0);
            panel4.Name = "panel4";
            panel4.Size = new Size(554, 10);
            panel4.TabIndex = 3;
            // 
            // textBoxWelcome
            // 
            textBoxWelcome.BackColor = Color.FromArgb(245, 255, 245);
            textBoxWelcome.Dock = DockStyle.Top;
            textBoxWelcome.Font = new Font("Segoe UI", 9.75F, FontStyle.Regular, GraphicsUnit.Point, 0);
            textBoxWelcome.Location = new Point(10, 10);
            textBoxWelcome.Multiline = true;
            textBoxWelcome.Name = "textBoxWelcome";
            textBoxWelcome.Size = new Size(554, 149);
            textBoxWelcome.TabIndex = 4;
            textBoxWelcome.Text = resources.GetString("textBoxWelcome.Text");
            // 
            // radEn
            // 
            radEn.AutoSize = true;
            radEn.Checked = true;
            radEn.Location = new Point(13, 5);
            radEn.Name = "radEn";
            radEn.Size = new Size(63, 19);
            radEn.TabIndex = 5;
            radEn.TabStop = true;
            radEn.Text = "English";
            radEn.UseVisualStyleBackColor = true;
            radEn.Click += radEn_Click;
            // 
            // radEs
            // 
            radEs.AutoSize = true;
            radEs.Location = new Point(82, 5);
            radEs.Name = "radEs";
            radEs.Size = new Size(66, 19);
            radEs.TabIndex = 5;
            radEs.Text = "Español";
            radEs.UseVisualStyleBackColor = true;
            radEs.Click += radEs_Click;
            // 
            // label1
            // 
            label1.AutoSize = true;
            label1.Font = new Font("Segoe UI", 9F, FontStyle.Bold, GraphicsUnit.Point, 0);
            label1.Location = new Point(18, 171);
            label1.Name = "label1";
            label1.Size = new Size(186, 15);
            label1.TabIndex = 6;
            label1.Text = "What would you like to do next?";
            // 
            // rbQuickStart
            // 
            rbQuickStart.AutoSize = true;
            rbQuickStart.Checked = true;
            rbQuickStart.Location = new Point(15, 3);
            rbQuickStart.Name = "rbQuickStart";
            rbQuickStart.Size = new Size(200, 19);
            rbQuickStart.TabIndex = 7;
            rbQuickStart.TabStop = true;
            rbQuickStart.Text = "Open the Example walkthrough...\r\n";
            rbQuickStart.UseVisualStyleBackColor = true;
            // 
            // rbGuide
            // 
            rbGuide.AutoSize = true;
            rbGuide.Location = new Point(15, 28);
            rbGuide.Name = "rbGuide";
            rbGuide.Size = new Size(183, 19);
            rbGuide.TabIndex = 7;
            rbGuide.Text = "Open a detailed Guided tour...";
            rbGuide.UseVisualStyleBackColor = true;
            // 
            // rbDashboard
            // 
            rbDashboard.AutoSize = true;
            rbDashboard.Location = new Point(15, 53);
            rbDashboard.Name = "rbDashboard";
            rbDashboard.Size = new Size(133, 19);
            rbDashboard.TabIndex = 7;
            rbDashboard.Text = "Go to the dashboard";
            rbDashboard.UseVisualStyleBackColor = true;
            // 
            // checkBox1
            // 
            checkBox1.AutoSize = true;
            checkBox1.Location = new Point(18, 272);
            checkBox1.Name = "checkBox1";
            checkBox1.Size = new Size(228, 19);
            checkBox1.TabIndex = 8;
            checkBox1.Text = "Don't show this welcome screen again";
            checkBox1.UseVisualStyleBackColor = true;
            // 
            // btnContinue
            // 
            btnContinue.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            btnContinue.BackColor = Color.FromArgb(220, 230, 240);
            btnContinue.FlatStyle = FlatStyle.Flat;
            btnContinue.Location = new Point(477, 279);
            btnContinue.Name = "btnContinue";
            btnContinue.Size = new Size(75, 25);
            btnContinue.TabIndex = 10;
            btnContinue.Text = "Continue";
            btnContinue.UseVisualStyleBackColor = false;
            btnContinue.Click += btnContinue_Click;
            // 
            // groupBox1
            // 
            groupBox1.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            groupBox1.Controls.Add(radEs);
            groupBox1.Controls.Add(radEn);
            groupBox1.Location = new Point(404, 160);
            groupBox1.Name = "groupBox1";
            groupBox1.Size = new Size(154, 42);
            groupBox1.TabIndex = 11;
            groupBox1.TabStop = false;
            // 
            // groupBox2
            // 
            groupBox2.Controls.Add(rbQuickStart);
            groupBox2.Controls.Add(rbGuide);
            groupBox2.Controls.Add(rbDashboard);
            groupBox2.Location = new Point(27, 189);
            groupBox2.Name = "groupBox2";
            groupBox2.Size = new Size(233, 81);
            groupBox2.TabIndex = 12;
            groupBox2.TabStop = false;
            // 
            // label2
            // 
            label2.AutoSize = true;
            label2.ForeColor = SystemColors.ControlDarkDark;
            label2.Location = new Point(34, 289);
            label2.Name = "label2";
            label2.Size = new Size(286, 15);
            label2.TabIndex = 13;
            label2.Text = "(You can re-enable it from the Help/Welcome menu)";
            // 
            // timer1
            // 
            timer1.Tick += timer1_Tick;
            // 
            // Introduction
            // 
            AutoScaleDimensions = new SizeF(7F, 15F);
            AutoScaleMode = AutoScaleMode.Font;
            BackColor = Color.FromArgb(210, 220, 230);
            ClientSize = new Size(574, 329);
            Controls.Add(label2);
            Controls.Add(groupBox2);
            Controls.Add(groupBox1);
            Controls.Add(btnContinue);
            Controls.Add(checkBox1);
            Controls.Add(label1);
            Controls.Add(textBoxWelcome);
            Controls.Add(panel4);
            Controls.Add(panel3);
            Controls.Add(panel2);
            Controls.Add(panel1);
            FormBorderStyle = FormBorderStyle.FixedSingle;
            Icon = (Icon)resources.GetObject("$this.Icon");
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "Introduction";
            StartPosition = FormStartPosition.CenterParent;
            Text = "Net Worth Ledger";
            groupBox1.ResumeLayout(false);
            groupBox1.PerformLayout();
            groupBox2.ResumeLayout(false);
            groupBox2.PerformLayout();
            ResumeLayout(false);
            PerformLayout();
        }
    }
}
