namespace Advisor.WinForms
{
    partial class AdvisorForm
    {
        /// <summary>
        ///  Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        ///  Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        ///  Required method for Designer support - do not modify
        ///  the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(AdvisorForm));
            panel1 = new Panel();
            label3 = new Label();
            btnAsk = new Button();
            lblTime = new Label();
            lblState = new Label();
            cmbModels = new ComboBox();
            btnCancel = new Button();
            txtQuestion = new TextBox();
            splitContainer1 = new SplitContainer();
            progressBar1 = new ProgressBar();
            panel2 = new Panel();
            label1 = new Label();
            lblClearQuestion = new Label();
            rtxtAnswer = new RichTextBox();
            panel3 = new Panel();
            label2 = new Label();
            lblLoad = new Label();
            lblClearAnswer = new Label();
            timer1 = new System.Windows.Forms.Timer(components);
            panel4 = new Panel();
            panel5 = new Panel();
            panel6 = new Panel();
            toolTip1 = new ToolTip(components);
            openFileDialog1 = new OpenFileDialog();
            panel1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)splitContainer1).BeginInit();
            splitContainer1.Panel1.SuspendLayout();
            splitContainer1.Panel2.SuspendLayout();
            splitContainer1.SuspendLayout();
            panel2.SuspendLayout();
            panel3.SuspendLayout();
            SuspendLayout();
            // 
            // panel1
            // 
            panel1.Controls.Add(label3);
            panel1.Controls.Add(btnAsk);
            panel1.Controls.Add(lblTime);
            panel1.Controls.Add(lblState);
            panel1.Controls.Add(cmbModels);
            panel1.Controls.Add(btnCancel);
            panel1.Dock = DockStyle.Top;
            panel1.Location = new Point(0, 0);
            panel1.Name = "panel1";
            panel1.Size = new Size(757, 36);
            panel1.TabIndex = 1;
            // 
            // label3
            // 
            label3.AutoSize = true;
            label3.Location = new Point(10, 9);
            label3.Name = "label3";
            label3.Size = new Size(72, 15);
            label3.TabIndex = 6;
            label3.Text = "Local model";
            // 
            // btnAsk
            // 
            btnAsk.BackColor = Color.FromArgb(210, 220, 230);
            btnAsk.FlatAppearance.BorderSize = 0;
            btnAsk.FlatStyle = FlatStyle.Flat;
            btnAsk.Image = Advisor.WinForms.Properties.Resources.rightarrow;
            btnAsk.Location = new Point(231, 6);
            btnAsk.Name = "btnAsk";
            btnAsk.Size = new Size(25, 23);
            btnAsk.TabIndex = 5;
            btnAsk.UseVisualStyleBackColor = false;
            btnAsk.Click += btnAsk_Click_1;
            // 
            // lblTime
            // 
            lblTime.AutoSize = true;
            lblTime.Location = new Point(380, 9);
            lblTime.Name = "lblTime";
            lblTime.Size = new Size(0, 15);
            lblTime.TabIndex = 4;
            // 
            // lblState
            // 
            lblState.AutoSize = true;
            lblState.Location = new Point(265, 10);
            lblState.Name = "lblState";
            lblState.Size = new Size(39, 15);
            lblState.TabIndex = 2;
            lblState.Text = "Ready";
            // 
            // cmbModels
            // 
            cmbModels.FormattingEnabled = true;
            cmbModels.Location = new Point(88, 6);
            cmbModels.Name = "cmbModels";
            cmbModels.Size = new Size(137, 23);
            cmbModels.TabIndex = 1;
            toolTip1.SetToolTip(cmbModels, "Select the model that will process your question.");
            // 
            // btnCancel
            // 
            btnCancel.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            btnCancel.BackColor = Color.FromArgb(220, 230, 240);
            btnCancel.FlatStyle = FlatStyle.Flat;
            btnCancel.Location = new Point(672, 5);
            btnCancel.Name = "btnCancel";
            btnCancel.Size = new Size(75, 23);
            btnCancel.TabIndex = 0;
            btnCancel.Text = "Cancel";
            toolTip1.SetToolTip(btnCancel, "If the AI's thought process takes too long, you can stop it by clicking this button.");
            btnCancel.UseVisualStyleBackColor = false;
            btnCancel.Visible = false;
            btnCancel.Click += btnCancel_Click;
            // 
            // txtQuestion
            // 
            txtQuestion.BorderStyle = BorderStyle.FixedSingle;
            txtQuestion.Dock = DockStyle.Fill;
            txtQuestion.Font = new Font("Consolas", 9.75F);
            txtQuestion.Location = new Point(0, 17);
            txtQuestion.Multiline = true;
            txtQuestion.Name = "txtQuestion";
            txtQuestion.ScrollBars = ScrollBars.Vertical;
            txtQuestion.Size = new Size(737, 125);
            txtQuestion.TabIndex = 2;
            toolTip1.SetToolTip(txtQuestion, "In this window, you enter the question to be asked of the AI.");
            txtQuestion.KeyDown += txtQuestion_KeyDown;
            // 
            // splitContainer1
            // 
            splitContainer1.Dock = DockStyle.Fill;
            splitContainer1.Location = new Point(10, 36);
            splitContainer1.Name = "splitContainer1";
            splitContainer1.Orientation = Orientation.Horizontal;
            // 
            // splitContainer1.Panel1
            // 
            splitContainer1.Panel1.Controls.Add(txtQuestion);
            splitContainer1.Panel1.Controls.Add(progressBar1);
            splitContainer1.Panel1.Controls.Add(panel2);
            // 
            // splitContainer1.Panel2
            // 
            splitContainer1.Panel2.Controls.Add(rtxtAnswer);
            splitContainer1.Panel2.Controls.Add(panel3);
            splitContainer1.Size = new Size(737, 479);
            splitContainer1.SplitterDistance = 145;
            splitContainer1.TabIndex = 5;
            // 
            // progressBar1
            // 
            progressBar1.Dock = DockStyle.Bottom;
            progressBar1.Location = new Point(0, 142);
            progressBar1.Name = "progressBar1";
            progressBar1.Size = new Size(737, 3);
            progressBar1.TabIndex = 4;
            progressBar1.Visible = false;
            // 
            // panel2
            // 
            panel2.Controls.Add(label1);
            panel2.Controls.Add(lblClearQuestion);
            panel2.Dock = DockStyle.Top;
            panel2.Location = new Point(0, 0);
            panel2.Name = "panel2";
            panel2.Size = new Size(737, 17);
            panel2.TabIndex = 3;
            // 
            // label1
            // 
            label1.AutoSize = true;
            label1.Location = new Point(6, 1);
            label1.Name = "label1";
            label1.Size = new Size(55, 15);
            label1.TabIndex = 1;
            label1.Text = "Question";
            // 
            // lblClearQuestion
            // 
            lblClearQuestion.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            lblClearQuestion.AutoSize = true;
            lblClearQuestion.Cursor = Cursors.Hand;
            lblClearQuestion.ForeColor = Color.RoyalBlue;
            lblClearQuestion.Location = new Point(696, 1);
            lblClearQuestion.Name = "lblClearQuestion";
            lblClearQuestion.Size = new Size(34, 15);
            lblClearQuestion.TabIndex = 0;
            lblClearQuestion.Text = "Clear";
            toolTip1.SetToolTip(lblClearQuestion, "Clear the content of the window below");
            lblClearQuestion.Click += lblClearQuestion_Click;
            // 
            // rtxtAnswer
            // 
            rtxtAnswer.Dock = DockStyle.Fill;
            rtxtAnswer.Location = new Point(0, 17);
            rtxtAnswer.Name = "rtxtAnswer";
            rtxtAnswer.Size = new Size(737, 313);
            rtxtAnswer.TabIndex = 6;
            rtxtAnswer.Text = "";
            toolTip1.SetToolTip(rtxtAnswer, "In this window, each question asked is added, along with the AI's response to it.\r\nEach chat is automatically saved in the 'Chats' directory, from where you can load it again later.");
            rtxtAnswer.MouseDoubleClick += rtxtAnswer_MouseDoubleClick;
            // 
            // panel3
            // 
            panel3.Controls.Add(label2);
            panel3.Controls.Add(lblLoad);
            panel3.Controls.Add(lblClearAnswer);
            panel3.Dock = DockStyle.Top;
            panel3.Location = new Point(0, 0);
            panel3.Name = "panel3";
            panel3.Size = new Size(737, 17);
            panel3.TabIndex = 5;
            // 
            // label2
            // 
            label2.AutoSize = true;
            label2.Location = new Point(6, 1);
            label2.Name = "label2";
            label2.Size = new Size(51, 15);
            label2.TabIndex = 2;
            label2.Text = "Answers";
            // 
            // lblLoad
            // 
            lblLoad.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            lblLoad.AutoSize = true;
            lblLoad.Cursor = Cursors.Hand;
            lblLoad.ForeColor = Color.RoyalBlue;
            lblLoad.Location = new Point(656, 1);
            lblLoad.Name = "lblLoad";
            lblLoad.Size = new Size(33, 15);
            lblLoad.TabIndex = 0;
            lblLoad.Text = "Load";
            toolTip1.SetToolTip(lblLoad, "Load previous chats");
            lblLoad.Click += lblLoad_Click;
            // 
            // lblClearAnswer
            // 
            lblClearAnswer.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            lblClearAnswer.AutoSize = true;
            lblClearAnswer.Cursor = Cursors.Hand;
            lblClearAnswer.ForeColor = Color.RoyalBlue;
            lblClearAnswer.Location = new Point(696, 1);
            lblClearAnswer.Name = "lblClearAnswer";
            lblClearAnswer.Size = new Size(34, 15);
            lblClearAnswer.TabIndex = 0;
            lblClearAnswer.Text = "Clear";
            toolTip1.SetToolTip(lblClearAnswer, "Clear the content of the window below");
            lblClearAnswer.Click += lblClearAnswer_Click;
            // 
            // timer1
            // 
            timer1.Tick += timer1_Tick;
            // 
            // panel4
            // 
            panel4.Dock = DockStyle.Left;
            panel4.Location = new Point(0, 36);
            panel4.Name = "panel4";
            panel4.Size = new Size(10, 489);
            panel4.TabIndex = 6;
            // 
            // panel5
            // 
            panel5.Dock = DockStyle.Right;
            panel5.Location = new Point(747, 36);
            panel5.Name = "panel5";
            panel5.Size = new Size(10, 489);
            panel5.TabIndex = 7;
            // 
            // panel6
            // 
            panel6.Dock = DockStyle.Bottom;
            panel6.Location = new Point(10, 515);
            panel6.Name = "panel6";
            panel6.Size = new Size(737, 10);
            panel6.TabIndex = 8;
            // 
            // openFileDialog1
            // 
            openFileDialog1.FileName = "openFileDialog1";
            // 
            // AdvisorForm
            // 
            AutoScaleDimensions = new SizeF(7F, 15F);
            AutoScaleMode = AutoScaleMode.Font;
            BackColor = Color.FromArgb(210, 220, 230);
            ClientSize = new Size(757, 525);
            Controls.Add(splitContainer1);
            Controls.Add(panel6);
            Controls.Add(panel5);
            Controls.Add(panel4);
            Controls.Add(panel1);
            Icon = (Icon)resources.GetObject("$this.Icon");
            Name = "AdvisorForm";
            StartPosition = FormStartPosition.Manual;  // mandatory if we define .Location
            Text = "Advisor";
            FormClosing += AdvisorForm_FormClosing;
            Load += AdvisorForm_Load;
            panel1.ResumeLayout(false);
            panel1.PerformLayout();
            splitContainer1.Panel1.ResumeLayout(false);
            splitContainer1.Panel1.PerformLayout();
            splitContainer1.Panel2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)splitContainer1).EndInit();
            splitContainer1.ResumeLayout(false);
            panel2.ResumeLayout(false);
            panel2.PerformLayout();
            panel3.ResumeLayout(false);
            panel3.PerformLayout();
            ResumeLayout(false);
        }

        #endregion

        private Panel panel1;
        private ComboBox cmbModels;
        private TextBox txtQuestion;
        private SplitContainer splitContainer1;
        private Label lblState;
        private Panel panel2;
        private Label lblClearQuestion;
        private Panel panel3;
        private Label lblClearAnswer;
        private RichTextBox rtxtAnswer;
        private Button btnCancel;
        private System.Windows.Forms.Timer timer1;
        private Panel panel4;
        private Panel panel5;
        private Panel panel6;
        private Label label1;
        private Label label2;
        private Label lblTime;
        private ToolTip toolTip1;
        private ProgressBar progressBar1;
        private Button btnAsk;
        private Label lblLoad;
        private OpenFileDialog openFileDialog1;
        private Label label3;
    }
}
