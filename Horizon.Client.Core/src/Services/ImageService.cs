/*
 * Returns a folder icon id for a path: -1 for a null or empty path, otherwise 0, and it logs when
 * the directory does not exist.
 */
using System.IO;
using Horizon.Client.Contracts;
using Horizon.Client.Extensions;
using Microsoft.Extensions.Logging;

namespace Horizon.Client.Services;

public class ImageService : IImageService
{
    private readonly ILogger? logger;

    public int GetFolderIconId(string path)
    {
        if (string.IsNullOrEmpty(path))
        {
            return -1;
        }

        // Directory.Exists is false for a path that names a file, so a file path is logged as
        // missing too.
        if (!Directory.Exists(path))
        {
            logger?.For().Info("The icon file doesn't exist: {iconPath}", path);
            return 0;
        }

        return 0;
    }

    public ImageService(ILoggerFactory loggerFactory)
    {
        logger = loggerFactory.GetLogger<ImageService>();
    }
}
