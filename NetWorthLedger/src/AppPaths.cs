/*
 * Builds per-user folder paths under the local application data directory and creates the root and
 * Tables folders on demand.
 */
using System;
using System.IO;

namespace NetWorthLedger
{
    public static class AppPaths
    {
        public static string GetAppDataFolder()
        {
            string local = Environment.GetFolderPath(
                Environment.SpecialFolder.LocalApplicationData);
            // The trailing backslash makes the returned path end with a separator, so a file name
            // can be appended directly.
            return Path.Combine(local, @"Net Worth Ledger\");
        }

        public static string GetTablesFolder()
        {
            return Path.Combine(GetAppDataFolder(), @"Tables\");
        }

        public static string GetChatsFolder()
        {
            return Path.Combine(GetAppDataFolder(), @"Chats\");
        }

        public static void EnsureFolders()
        {
            string root = GetAppDataFolder();
            string tables = GetTablesFolder();

            if (!Directory.Exists(root))
                Directory.CreateDirectory(root);

            if (!Directory.Exists(tables))
                Directory.CreateDirectory(tables);
        }
    }
}
