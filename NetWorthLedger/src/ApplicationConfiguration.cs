namespace NetWorthLedger
{
    /// <summary>
    /// What the .NET 6+ Windows Forms template generates, written out for net48.
    /// </summary>
    internal static class ApplicationConfiguration
    {
        public static void Initialize()
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
        }
    }
}
