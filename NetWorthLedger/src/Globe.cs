using System.Drawing;
using System.Windows.Forms;

namespace NetWorthLedger
{
    /// <summary>
    /// A top-most, borderless box of one colour and opacity that GlobeController moves over the
    /// main window, either as a highlight or as a caption showing its text centred.
    /// </summary>
    public class Globe : Form
    {
        private Form1 f1;
        private Label lblText = new Label();

        public Globe(Form1 f1, Point loc, Size size, Color color, double opacity, string text)
        {
            this.f1 = f1;
            FormBorderStyle = FormBorderStyle.None;
            StartPosition = FormStartPosition.Manual;
            ShowInTaskbar = false;
            TopMost = true;
            BackColor = color;
            Opacity = opacity;
            Location = loc;
            Size = size;

            lblText.Dock = DockStyle.Fill;
            lblText.TextAlign = ContentAlignment.MiddleCenter;
            lblText.Font = new Font("Segoe UI", 10F);
            Controls.Add(lblText);
            setText(text);
        }

        public void setSize(Size size)
        {
            Size = size;
        }

        public void setLocation(Point loc)
        {
            Location = loc;
        }

        public void setText(string text)
        {
            lblText.Text = text;
            lblText.Visible = !string.IsNullOrEmpty(text);
        }

        /// <summary>
        /// Moves and resizes the box linearly from one place to the other over nframes frames of
        /// about 1/24 s each.
        /// </summary>
        public void transition(Point fromLoc, Size fromSize, Point toLoc, Size toSize, int nframes)
        {
            for (int i = 1; i <= nframes; i++)
            {
                double t = (double)i / nframes;
                Bounds = new Rectangle(
                    (int)(fromLoc.X + (toLoc.X - fromLoc.X) * t),
                    (int)(fromLoc.Y + (toLoc.Y - fromLoc.Y) * t),
                    (int)(fromSize.Width + (toSize.Width - fromSize.Width) * t),
                    (int)(fromSize.Height + (toSize.Height - fromSize.Height) * t));
                Refresh();
                Application.DoEvents();
                System.Threading.Thread.Sleep(1000 / 24);
            }
        }
    }
}
