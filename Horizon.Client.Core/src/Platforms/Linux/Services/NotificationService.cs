/*
 * Runs notify-send with the title and message as separate arguments, without a shell, so their
 * text is never parsed as shell syntax. The process is not waited for; only a failure to start it
 * is logged.
 */
using System.Diagnostics;
using Horizon.Client.Contracts;
using Horizon.Client.Extensions;
using Microsoft.Extensions.Logging;

namespace Horizon.Client.Platforms.Linux.Services;

/// <summary>
/// Shows desktop notifications through the freedesktop notify-send command.
/// </summary>
public class NotificationService(ILoggerFactory loggerFactory) : INotificationService
{
    private readonly ILogger logger = loggerFactory.GetLogger<NotificationService>();

    public void SendNotification(string title, string message, Uri uri)
    {
        try
        {
            Process.Start(new ProcessStartInfo("notify-send", [title, message]) { UseShellExecute = false })?.Dispose();
        }
        catch (Exception e)
        {
            logger.For().Warn("Notification '{Title}' not shown: {Error}", title, e.Message);
        }
    }
}
