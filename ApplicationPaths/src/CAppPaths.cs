/*
 * Builds per-user folder paths under the local application data directory, with Tables and Chats
 * subfolders, and creates the base and Tables folders when they are missing.
 */
using System;
using System.IO;

namespace ApplicationPaths
{
	public class CAppPaths
	{
		public static string GetAppDataFolder()
		{
			// The trailing backslash makes the returned path end in a separator, so callers can
			// append file names directly.
			return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Net Worth Ledger\\");	
		}
		
		public static string GetTablesFolder()
		{
			return Path.Combine(GetAppDataFolder(), "Tables\\");
		}

		public static string GetChatsFolder()
		{
			return Path.Combine(GetAppDataFolder(), "Chats\\");
		}

		public static void EnsureFolders()
		{
			string strAppData = GetAppDataFolder();
			string strTables = GetTablesFolder();

			if (!Directory.Exists(strAppData) ) 
			{
				Directory.CreateDirectory(strAppData);
			}

			// Only Tables is created here; the Chats path is returned by GetChatsFolder but not
			// created by this method.
			if (!Directory.Exists(strTables))
			{
				Directory.CreateDirectory(strTables);
			}
		}
	}
}
