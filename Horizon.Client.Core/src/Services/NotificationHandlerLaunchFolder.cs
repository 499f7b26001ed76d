/*
 * Opens a local folder in the system shell when a launch-folder notification is clicked.
 * BuildAction puts the folder path into the URI's path query value. Execute reads it back and
 * passes it through TryGetFolderToOpen, and only a path that clears every check reaches
 * Process.Start. TryGetFolderToOpen runs its checks in sequence and stops at the first failure,
 * logging the reason when a logger is given. IsNetworkDrive and IsShellClsidFolder are the extra
 * checks it runs on Windows only.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Runtime.InteropServices;
using Microsoft.AspNetCore.WebUtilities;
using Microsoft.Extensions.Logging;
using Horizon.Client.Contracts;
using Horizon.Client.Extensions;

namespace Horizon.Client.Services;

public class NotificationHandlerLaunchFolder : INotificationHandler
{
    public const string Action = "launchFolder";

    private readonly ILogger logger;

    public NotificationHandlerLaunchFolder(ILoggerFactory loggerFactory)
    {
        logger = loggerFactory.GetLogger<NotificationHandlerLaunchFolder>();
    }

    public static Uri BuildAction(string path)
    {
        return new UriBuilder
        {
            Scheme = NotificationHandlerService.Scheme,
            Host = NotificationHandlerService.Host,
            Path = Action,
            Query = QueryHelpers.AddQueryString("", "path", path),
        }.Uri;
    }

    public void Execute(Uri uri)
    {
        var query = QueryHelpers.ParseQuery(uri.Query.ToString());
        // A URI without a path parameter is logged at debug level and ignored, not treated as an
        // error.
        if (!query.TryGetValue("path", out var pathValue))
        {
            logger.For(nameof(Execute)).Debug("launchFolder notification ignored: missing 'path' parameter.");
            return;
        }

        if (!TryGetFolderToOpen(pathValue.ToString(), out var folder, logger))
        {
            return;
        }

        logger.For(nameof(Execute)).Debug("launchFolder opening directory: {Folder}", folder);
        // With shell execution the directory is opened by the shell, and FileName is the
        // normalized folder from the checks, not the raw query text.
        Process.Start(new ProcessStartInfo
        {
            FileName = folder,
            UseShellExecute = true,
        });
    }

    /// <summary>
    /// Vetoes paths that must never reach <see cref="Process.Start(ProcessStartInfo)"/> – the notification payload
    /// is attacker controllable, so a relative path could pull in a same-directory binary.
    /// </summary>
    internal static bool TryGetFolderToOpen(string path, out string folder, ILogger? logger = null)
    {
        // Local helper so each rejection logs its reason together with the original input and
        // returns false in a single statement.
        bool Reject(string reason)
        {
            logger?.For(nameof(TryGetFolderToOpen)).Debug(
                "launchFolder rejected path '{Path}': {Reason}", path, reason);
            return false;
        }

        // The out value has to be assigned before any early return, so callers get an empty string
        // on every rejection.
        folder = string.Empty;

        if (string.IsNullOrWhiteSpace(path) || path == "error")
        {
            return Reject("empty, whitespace, or 'error' sentinel");
        }

        // A rooted path is not enough, because forms such as C:foo or \foo still depend on the
        // current drive or directory; only fully qualified paths pass.
        if (!Path.IsPathFullyQualified(path))
        {
            return Reject("relative path");
        }

        string fullPath;
        try
        {
            // Resolves . and .. segments so that the prefix, existence and attribute checks below
            // all see the resolved target.
            fullPath = Path.GetFullPath(path);
        }
        catch (Exception e)
        {
            return Reject($"GetFullPath threw {e.GetType().Name}");
        }

        // Checked on the normalized path, so any result beginning with two backslashes, such as
        // \\server\share or \\?\C:\, is refused.
        if (fullPath.StartsWith(@"\\", StringComparison.Ordinal))
        {
            return Reject("UNC or device path");
        }

        if (!Directory.Exists(fullPath))
        {
            return Reject("not an existing directory");
        }

        if (RuntimeInformation.IsOSPlatform(OSPlatform.Windows) && IsNetworkDrive(fullPath))
        {
            return Reject("network-mapped drive");
        }

        if (RuntimeInformation.IsOSPlatform(OSPlatform.Windows) && IsShellClsidFolder(fullPath))
        {
            return Reject("Windows shell CLSID folder");
        }

        try
        {
            // Junctions and symlinks are refused because their target can lie somewhere other than
            // the checked path; a failure to read the attributes is also a rejection.
            if (File.GetAttributes(fullPath).HasFlag(FileAttributes.ReparsePoint))
            {
                return Reject("reparse point (junction/symlink)");
            }
        }
        catch (Exception e)
        {
            return Reject($"GetAttributes threw {e.GetType().Name}");
        }

        // The out value receives the normalized path only after every check has passed.
        folder = fullPath;
        return true;
    }

    internal static bool IsNetworkDrive(string fullPath)
    {
        try
        {
            // For C:\Users\x the root is C:\; an empty root returns false, which does not count as
            // a veto.
            var root = Path.GetPathRoot(fullPath);
            if (string.IsNullOrEmpty(root))
            {
                return false;
            }
            return new DriveInfo(root).DriveType == DriveType.Network;
        }
        catch (Exception)
        {
            return true; // Unreadable drive information is treated as a veto.
        }
    }

    internal static bool IsShellClsidFolder(string fullPath)
    {
        // Only the shape of the leaf name is checked: a name that ends in } and contains .{, such
        // as Name.{...}, counts as a shell namespace folder.
        var leaf = Path.GetFileName(fullPath);
        return leaf.EndsWith("}", StringComparison.Ordinal) && leaf.Contains(".{", StringComparison.Ordinal);
    }
}
