/*
 * Starts a hidden, non-interactive Windows PowerShell that runs a fixed script to build and show
 * the toast. The title and message reach the script only as environment variables of the child
 * process, never inside the command text. Their content therefore cannot change what the script
 * runs. The process is not waited for: only a failure to start it is logged, and errors inside the
 * script go unseen.
 */
using System.Diagnostics;
using Horizon.Client.Contracts;
using Horizon.Client.Extensions;
using Microsoft.Extensions.Logging;

namespace Horizon.Client.Platforms.Windows.Services;

/// <summary>
/// Shows desktop notifications as Windows toasts (title and message), raised through Windows
/// PowerShell under its own application id, which Windows accepts without an installed shortcut.
/// </summary>
public class NotificationService(ILoggerFactory loggerFactory) : INotificationService
{
    /// <summary>
    /// The script fills the first text element of the ToastText02 template with HORIZON_TOAST_TITLE
    /// and the second with HORIZON_TOAST_MESSAGE.
    /// </summary>
    private const string ToastScript =
        "$m = [Windows.UI.Notifications.ToastNotificationManager, Windows.UI.Notifications, ContentType = WindowsRuntime];" +
        "$x = $m::GetTemplateContent([Windows.UI.Notifications.ToastTemplateType]::ToastText02);" +
        "$t = $x.GetElementsByTagName('text');" +
        "[void]$t.Item(0).AppendChild($x.CreateTextNode($env:HORIZON_TOAST_TITLE));" +
        "[void]$t.Item(1).AppendChild($x.CreateTextNode($env:HORIZON_TOAST_MESSAGE));" +
        "$m::CreateToastNotifier('{1AC14E77-02E7-4E5D-B744-2EB1AE5198B7}\\WindowsPowerShell\\v1.0\\powershell.exe')" +
        ".Show([Windows.UI.Notifications.ToastNotification]::new($x))";

    private readonly ILogger logger = loggerFactory.GetLogger<NotificationService>();

    public void SendNotification(string title, string message, Uri uri)
    {
        try
        {
            var start = new ProcessStartInfo("powershell.exe", ["-NoProfile", "-NonInteractive", "-Command", ToastScript])
            {
                UseShellExecute = false,
                CreateNoWindow = true
            };
            start.Environment["HORIZON_TOAST_TITLE"] = title;
            start.Environment["HORIZON_TOAST_MESSAGE"] = message;
            Process.Start(start)?.Dispose();
        }
        catch (Exception e)
        {
            logger.For().Warn("Notification '{Title}' not shown: {Error}", title, e.Message);
        }
    }
}
