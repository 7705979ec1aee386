using System;
using System.Windows.Forms;
using System.Text.RegularExpressions;

namespace NetWorthLedger
{
    public partial class RtfForm : Form
    {
        Form1 f1;

        /// <summary>
        /// Opens over the main form with the same bounds and shows its advisor comments in Consolas
        /// 9 pt with 10 px side indents.
        /// </summary>
        public RtfForm(Form1 _f1)
        {
            InitializeComponent();
            f1 = _f1;
            this.Location = f1.Location;
            this.Size = f1.Size;
            string csrtf1 = f1.getAdvisorComments();
            // Every \fs size in the text becomes 18 half-points.
            csrtf1 = ChangeRtfFont(csrtf1, "Consolas", 9);
            // Under Mono, colours set before the box has its window are lost when it is shown.
            _ = rtxt1.Handle;
            this.rtxt1.Rtf = csrtf1;
            rtxt1.SelectAll();
            rtxt1.SelectionIndent = 10;           // left margin
            rtxt1.SelectionRightIndent = 10;
            rtxt1.SelectionHangingIndent = 0;
            rtxt1.DeselectAll();
        }

        public RtfForm(string title, string csrtf)
        {
            InitializeComponent();
            this.Text = title;
            this.rtxt1.Rtf = csrtf;

        }
        /// <summary>
        /// The font regex replaces the name before each ';' in a {\fN ...} group, after any control
        /// words such as \fnil\fcharset0. That covers every font-table entry, not just the first one.
        /// </summary>
        private string ChangeRtfFont(string rtf, string newFont, int newSizePt)
        {
            // RTF font sizes are in half-points
            int newSizeHalfPt = newSizePt * 2;

            // Change \fs value
            rtf = Regex.Replace(
                rtf,
                @"\\fs\d+",
                $@"\fs{newSizeHalfPt}");

            // Change the first font definition (inside the \fonttbl{...} braces)
            rtf = Regex.Replace(
                rtf,
                @"(?<=\{\\f\d+[^;]*?\s)[\w\s]+(?=;)",
                newFont);

            return rtf;
        }




    }
}
