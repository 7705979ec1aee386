using System.Windows.Forms;

namespace NetWorthLedger
{
    public partial class Form1 : Form
    {
        static int nNumFreezeCols = 3; // number of columns to freeze
    }
}
