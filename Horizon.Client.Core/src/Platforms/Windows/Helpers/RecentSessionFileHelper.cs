/*
 * Keeps the most recent desktop name and server URL in a small text file under the roaming
 * application-data folder, one "Key: value" line each. Reading and writing both return at once off
 * Windows, with null or no action. A read returns null when the file is missing or both values are
 * empty. A write with both values empty, or with deleteFile set, removes the file instead.
 */
using System.Runtime.InteropServices;

namespace Horizon.Client.Platforms.Windows.Helpers;

public static class RecentSessionFileHelper
{
    public class RecentSessionInfo
    {
        public string DesktopName { get; set; }
        public string ServerUrl { get; set; }
    }

    public const string AppDataFolder = "Renvivan";
    public const string ClientFolder = "Renvivan Horizon Client";
    public const string RecentSessionFile = "RecentSession.txt";
    public const string DesktopNameKey = "DesktopName";
    public const string ServerUrlKey = "ServerURL";

    public static RecentSessionInfo TryReadRecentSession()
    {
        if (!RuntimeInformation.IsOSPlatform(OSPlatform.Windows))
        {
            return null;
        }

        var folder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), AppDataFolder, ClientFolder);
		var recentSessionFilePath = Path.Combine(folder, RecentSessionFile);
        if(!File.Exists(recentSessionFilePath)) {
            return null;
        }

        var lines = File.ReadAllLines(recentSessionFilePath);
		string desktopNameValue = null;
		string serverUrlValue = null;

		foreach (var line in lines)
        {
            // Keys match case-insensitively, and a later line for the same key overwrites an
            // earlier one.
            if (line.StartsWith($"{DesktopNameKey}:", StringComparison.OrdinalIgnoreCase))
            {
                // Skipping the key length plus one drops the key and its colon, and Trim removes
                // the space the writer puts after the colon, so "DesktopName: Desk1" yields
                // "Desk1".
                desktopNameValue = line.Substring(DesktopNameKey.Length + 1).Trim();
            }
            else if (line.StartsWith($"{ServerUrlKey}:", StringComparison.OrdinalIgnoreCase))
            {
                serverUrlValue = line.Substring(ServerUrlKey.Length + 1).Trim();
            }
		}
		// One non-empty value is enough; the other comes back as null or as an empty string.
		if(!string.IsNullOrEmpty(desktopNameValue) || !string.IsNullOrEmpty(serverUrlValue))
		{
            return new RecentSessionInfo { DesktopName = desktopNameValue, ServerUrl = serverUrlValue };
        }
		
        return null;
	}
    
    
    public static void WriteOrDeleteRecentSession(string desktopName, string serverUrl, bool deleteFile = false)
    {
        if (!RuntimeInformation.IsOSPlatform(OSPlatform.Windows))
        {
            return;
        }

        var folder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), AppDataFolder, ClientFolder);
		var filePath = Path.Combine(folder, RecentSessionFile);

		// Deleting is how the caller clears the entry, so a later read returns null instead of two
		// empty values.
		if (deleteFile || (string.IsNullOrEmpty(desktopName) && string.IsNullOrEmpty(serverUrl)))
        {
            if (File.Exists(filePath))
            {
                File.Delete(filePath);
            }
        }
        else
        {
            // Creates the folder if needed so the first write on a machine does not fail.
            Directory.CreateDirectory(folder);

			// A null value is written as an empty string, so writing ("Desk1", null) reads back
			// with ServerUrl equal to "" rather than null.
			var contents = $"{DesktopNameKey}: {desktopName ?? string.Empty}\n" +
                           $"{ServerUrlKey}: {serverUrl ?? string.Empty}";

			File.WriteAllText(filePath, contents);
        }
    }
}
