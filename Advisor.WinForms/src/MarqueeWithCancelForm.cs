namespace jControls
{
    /// <summary>
    /// A message, a marquee bar and a Cancel button that calls onCancel.
    /// </summary>
    public class MarqueeWithCancelForm : Form
    {
        readonly Label lblMessage;

        public MarqueeWithCancelForm(string message, Action onCancel)
        {
            FormBorderStyle = FormBorderStyle.FixedDialog;
            ControlBox = false;   // only Cancel ends the work, the caller closes the window
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            ClientSize = new Size(360, 100);
            Text = "NWL";

            lblMessage = new Label { Text = message, Dock = DockStyle.Fill, TextAlign = ContentAlignment.MiddleCenter };
            var progressBar = new ProgressBar { Style = ProgressBarStyle.Marquee, Dock = DockStyle.Bottom, Height = 12 };
            var btnCancel = new Button { Text = "Cancel", Dock = DockStyle.Bottom, Height = 28 };
            btnCancel.Click += (s, e) =>
            {
                btnCancel.Enabled = false;
                onCancel();
            };
            Controls.Add(lblMessage);
            Controls.Add(progressBar);
            Controls.Add(btnCancel);
        }

        public void SetMessage(string message)
        { lblMessage.Text = message; }
    }
}
