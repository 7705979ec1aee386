namespace jControls
{
    /// <summary>
    /// Shows a small top-most window with a message and a marquee bar while a task runs.
    /// </summary>
    public class Jtrols
    {
        Form? marquee;

        /// <summary>Opens the window and returns at once.</summary>
        public void ShowMarquee(string message)
        {
            CloseMarquee();
            marquee = new Form
            {
                FormBorderStyle = FormBorderStyle.FixedToolWindow,
                ControlBox = false,
                ShowInTaskbar = false,
                TopMost = true,
                StartPosition = FormStartPosition.CenterScreen,
                ClientSize = new Size(320, 60),
                Text = "NWL"
            };
            marquee.Controls.Add(new Label { Text = message, Dock = DockStyle.Fill, TextAlign = ContentAlignment.MiddleCenter });
            marquee.Controls.Add(new ProgressBar { Style = ProgressBarStyle.Marquee, Dock = DockStyle.Bottom, Height = 12 });
            marquee.Show();
        }

        public void CloseMarquee()
        {
            marquee?.Close();
            marquee?.Dispose();
            marquee = null;
        }
    }
}
