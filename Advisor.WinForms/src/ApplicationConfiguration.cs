namespace Advisor.WinForms;

/// <summary>
/// What the .NET 6+ generator makes for Program.Main, written by hand for net48.
/// </summary>
internal static class ApplicationConfiguration
{
    public static void Initialize()
    {
        Application.EnableVisualStyles();
        Application.SetCompatibleTextRenderingDefault(false);
    }
}
