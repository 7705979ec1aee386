/*
 * Builds a fixed-size dialog with a label, one text box that can mask its input, and OK and Cancel
 * buttons. When it is shown with ShowDialog, Enter or OK closes it with DialogResult.OK, and
 * Escape or Cancel closes it with DialogResult.Cancel.
 */
using System.Drawing;
using System.Windows.Forms;

namespace NetWorthLedger
{
    /// <summary>
    /// Asks for one line of text; after OK the entered text is in texto.
    /// </summary>
    public class GetString : Form
    {
        public string texto = "";
        private TextBox txt = new TextBox();

        public GetString(string title, string label, bool password)
        {
            Text = title;
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterParent;
            MaximizeBox = MinimizeBox = false;
            ShowInTaskbar = false;
            ClientSize = new Size(320, 100);

            var lbl = new Label { Text = label, Bounds = new Rectangle(10, 10, 300, 18) };
            txt.Bounds = new Rectangle(10, 32, 300, 23);
            txt.UseSystemPasswordChar = password;
            var btnOK = new Button { Text = "OK", Bounds = new Rectangle(154, 66, 75, 25), DialogResult = DialogResult.OK };
            var btnCancel = new Button { Text = "Cancel", Bounds = new Rectangle(235, 66, 75, 25), DialogResult = DialogResult.Cancel };
            // Only the OK click copies the text, so after Cancel, Escape or closing the window
            // texto keeps its previous value, which is "" for a new dialog.
            btnOK.Click += (s, e) => texto = txt.Text;

            Controls.AddRange(new Control[] { lbl, txt, btnOK, btnCancel });
            AcceptButton = btnOK;
            CancelButton = btnCancel;
        }
    }
}
