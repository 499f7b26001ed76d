/*
 * Posts immediate notifications tied to a URI and sends the user's response back to that URI. The
 * constructor requests authorization and registers this instance as the notification center's
 * delegate, so the two delegate overrides run for the app's notifications. Each request identifier
 * carries the target URI, which HandleNotificationResponse parses back out and passes to the
 * handler service.
 */
using Foundation;
using Horizon.Client.Contracts;
using Horizon.Client.Extensions;
using Horizon.Client.Models;
using Microsoft.Extensions.Logging;
using UserNotifications;

namespace Horizon.Client.Platforms.Macos.Services;

public class NotificationService : UNUserNotificationCenterDelegate, INotificationService
{
    private readonly ILogger logger;
    private readonly INotificationHandlerService notificationHandlerService;


    public NotificationService(ILoggerFactory loggerFactory, INotificationHandlerService notificationHandlerService)
    {
        logger = loggerFactory.GetLogger<NotificationService>();
        this.notificationHandlerService = notificationHandlerService;
        ConfigureNotificationCenter();
    }

    /// <summary>
    /// This virtual method is called from the constructor, so an override runs before a subclass's
    /// own constructor body.
    /// </summary>
    protected virtual void ConfigureNotificationCenter()
    {
        UNUserNotificationCenter.Current.RequestAuthorization(
            UNAuthorizationOptions.Badge | UNAuthorizationOptions.Sound | UNAuthorizationOptions.Alert |
            UNAuthorizationOptions.TimeSensitive,
            RequestAuthorizationDone);
        UNUserNotificationCenter.Current.Delegate = this;
    }

    void RequestAuthorizationDone(bool status, NSError? error)
    {
        if (!status)
        {
            logger.For().Error("Failed to request authorization due to: {error}", error?.ToString());
        }
    }


    void RequestNotificationDone(NSError? error)
    {
        if (error != null)
        {
            logger.For().Error("Failed to request notification due to: {error}", error.ToString());
        }
    }

    public override void DidReceiveNotificationResponse(UNUserNotificationCenter center,
        UNNotificationResponse response,
        Action action)
    {
        HandleNotificationResponse(response.Notification.Request.Identifier);
        // The completion handler runs after the response is handled, on both paths.
        action();
    }

    internal void HandleNotificationResponse(string identifier)
    {
        // The identifier is the sent URI plus "#" and a GUID, which parses as an absolute URI with
        // the GUID as its fragment. The whole URI, fragment included, is passed on, and
        // identifiers that are not URIs are only logged.
        if (Uri.TryCreate(identifier, UriKind.Absolute, out var uri))
        {
            notificationHandlerService.HandlerExecute(uri);
            return;
        }

        logger.For().Warn("Ignoring notification response with a non-URI identifier: {identifier}", identifier);
    }

    public override void WillPresentNotification(UNUserNotificationCenter center, UNNotification notification,
        Action<UNNotificationPresentationOptions> completionHandler)
    {
        // Show the notification as a banner and in the list even while the client is in the foreground.
        completionHandler(UNNotificationPresentationOptions.List | UNNotificationPresentationOptions.Banner);
    }

    public void SendNotification(string title, string message, Uri uri)
    {
        logger.For().Info("SendNotification called: {title} - {message}", title, message);

        UNMutableNotificationContent content = new UNMutableNotificationContent();
        content.Title = title;
        content.Body = message;
        // Time-sensitive delivery matches the TimeSensitive option requested in
        // ConfigureNotificationCenter.
        content.InterruptionLevel = UNNotificationInterruptionLevel.TimeSensitive;

        var identifier = BuildRequestIdentifier(uri);

        UNNotificationRequest request =
            UNNotificationRequest.FromIdentifier(identifier, content,
                trigger: null /* Deliver immediately */);
        // Authorization status must be .Authorized for the banner to appear; logging it surfaces a Settings opt-out.
        UNUserNotificationCenter.Current.GetNotificationSettings(
            settings =>
            {
                // Missing authorization is only logged; the request is added anyway.
                if (settings.AuthorizationStatus != UNAuthorizationStatus.Authorized)
                {
                    logger.For().Warn(
                        "Notification authorization not granted (status: {status}); macOS may suppress the banner.",
                        settings.AuthorizationStatus.ToString());
                }

                UNUserNotificationCenter.Current.AddNotificationRequest(request, RequestNotificationDone);
            });
    }

    internal static string BuildRequestIdentifier(Uri uri)
    {
        return $"{uri.ToString()}#{Guid.NewGuid()}";
    }
}
