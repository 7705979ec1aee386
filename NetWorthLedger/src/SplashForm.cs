using System.Drawing;
using System.Windows.Forms;

namespace NetWorthLedger
{
    /// <summary>
    /// Shows the program's name centred on the given screen for a moment, then gives the main form
    /// the restored location and size and closes.
    /// </summary>
    public class SplashForm : Form
    {
        private System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer { Interval = 1500 };

        public SplashForm(Screen scr, Form1 form, Point savedLocation, Size savedSize)
        {
            FormBorderStyle = FormBorderStyle.None;
            StartPosition = FormStartPosition.Manual;
            ShowInTaskbar = false;
            TopMost = true;
            BackColor = Color.FromArgb(210, 220, 230);
            Size = new Size(460, 120);
            Rectangle wa = scr.WorkingArea;
            Location = new Point(wa.Left + (wa.Width - Width) / 2, wa.Top + (wa.Height - Height) / 2);

            Controls.Add(new Label
            {
                Text = form.Text,
                Dock = DockStyle.Fill,
                TextAlign = ContentAlignment.MiddleCenter,
                Font = new Font("Segoe UI", 14F, FontStyle.Bold)
            });

            timer.Tick += (s, e) =>
            {
                timer.Stop();
                form.Location = savedLocation;
                form.Size = savedSize;
                Close();
            };
            timer.Start();
        }
    }
}
