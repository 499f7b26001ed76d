using System.IO.Compression;
using Horizon.Client.Contracts;
using Horizon.Client.Extensions;
using Microsoft.Extensions.Logging;

namespace Horizon.Client.Platforms.Linux.Services;

/// <summary>
/// Packs the client's log folder into a zip file in the user's home folder.
/// </summary>
public class SupportDataService(ILoggerService loggerService) : ISupportDataService
{
    public void CollectLogs()
    {
        var target = Path.Join(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile),
            $"horizon-client-logs-{DateTime.Now:yyyy-MM-dd-HHmmss-fff}.zip");
        ZipFile.CreateFromDirectory(loggerService.LogDir, target);
        loggerService.Logger.For().Info("Logs are collected to {File}.", target);
    }
}
