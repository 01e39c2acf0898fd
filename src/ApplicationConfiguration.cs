namespace FenmeTec
{
    /// <summary>
    /// What the newer SDK generates for WinForms projects: visual styles on, GDI+ text rendering
    /// off. .NET Framework has no generator, so it is written here.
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
