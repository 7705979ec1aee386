namespace Advisor.WinForms;

/// <summary>
/// A resizable window that shows a text: as RTF when ext is ".rtf", as plain text otherwise.
/// </summary>
public class ShowTextDlg : Form
{
    public ShowTextDlg(string text, string ext)
    {
        var rtxt = new RichTextBox { Dock = DockStyle.Fill, ReadOnly = true, BackColor = Color.White };
        if (ext == ".rtf")
            rtxt.Rtf = text;
        else
            rtxt.Text = text;
        Controls.Add(rtxt);
        Text = "Advisor";
        Size = new Size(760, 560);
        StartPosition = FormStartPosition.CenterParent;
    }
}
