namespace Advisor.WinForms;

/// <summary>
/// STAThread is required for Windows Forms controls and the clipboard.
/// </summary>
internal static class Program
{
    /// <summary>
    ///  The main entry point for the application.
    /// </summary>
    [STAThread]
    static void Main()
    {
        // To customize application configuration such as set high DPI settings or default font,
        // see https://aka.ms/applicationconfiguration.
        ApplicationConfiguration.Initialize();
        // Blocks until the main form closes.
        Application.Run(new AdvisorForm());
    }
}
