using System.Drawing;
using System.Windows.Forms;

namespace HelpControl
{
    /// <summary>
    /// The modal comment of one tour step, placed beside the highlighted target. whattodo tells
    /// HCtrl what the user chose: -1 back, 0 end of help, 1 next.
    /// </summary>
    public class CommentsForm : Form
    {
        public int whattodo = 0;

        private Label lblComment = new Label();
        private Label lblStep = new Label();
        private Button btnBack = new Button();
        private Button btnNext = new Button();
        private Button btnEnd = new Button();

        public CommentsForm(string comment, Rectangle rect, int stepNumber, int numberOfSteps)
        {
            FormBorderStyle = FormBorderStyle.FixedToolWindow;
            StartPosition = FormStartPosition.Manual;
            ShowInTaskbar = false;
            TopMost = true;
            BackColor = Color.FromArgb(245, 255, 245);
            ClientSize = new Size(320, 150);
            Text = "Net Worth Ledger";

            lblComment.Text = comment;
            lblComment.Bounds = new Rectangle(10, 10, 300, 95);

            // stepNumber is the zero-based index HCtrl passes.
            lblStep.Text = $"Step {stepNumber + 1} of {numberOfSteps}";
            lblStep.Bounds = new Rectangle(10, 120, 90, 20);

            btnBack.Text = "Back";
            btnBack.Bounds = new Rectangle(100, 115, 65, 25);
            btnBack.Enabled = stepNumber > 0;
            btnBack.Click += (s, e) => Finish(-1);

            btnNext.Text = "Next";
            btnNext.Bounds = new Rectangle(170, 115, 65, 25);
            btnNext.Click += (s, e) => Finish(1);

            btnEnd.Text = "End";
            btnEnd.Bounds = new Rectangle(240, 115, 70, 25);
            btnEnd.Click += (s, e) => Finish(0);

            Controls.AddRange(new Control[] { lblComment, lblStep, btnBack, btnNext, btnEnd });
            AcceptButton = btnNext;
            CancelButton = btnEnd;

            Location = PlaceBeside(rect, Size);
        }

        private void Finish(int choice)
        {
            whattodo = choice;
            Close();
        }

        /// <summary>
        /// To the right of the target when there is room, else to its left, below or above; then
        /// kept inside the working area of the target's screen.
        /// </summary>
        private static Point PlaceBeside(Rectangle rect, Size size)
        {
            Rectangle wa = Screen.FromRectangle(rect).WorkingArea;
            int x = rect.Right + 4, y = rect.Top;

            if (x + size.Width > wa.Right)
            {
                x = rect.Left - size.Width - 4;
                if (x < wa.Left)
                {
                    x = rect.Left;
                    y = (rect.Bottom + size.Height <= wa.Bottom) ? rect.Bottom + 4 : rect.Top - size.Height - 4;
                }
            }

            x = Math.Max(wa.Left, Math.Min(x, wa.Right - size.Width));
            y = Math.Max(wa.Top, Math.Min(y, wa.Bottom - size.Height));
            return new Point(x, y);
        }
    }
}
