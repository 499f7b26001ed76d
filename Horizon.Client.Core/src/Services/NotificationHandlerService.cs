using System;
using Microsoft.Extensions.Logging;
using Horizon.Client.Contracts;
using Horizon.Client.Extensions;
using Prism.Ioc;

namespace Horizon.Client.Services;

public class NotificationHandlerService : INotificationHandlerService
{
    public const string Scheme = "renvivan-horizon";

    public const string Host = "notification";

    private readonly ILogger logger;

    private readonly IContainerExtension container;

    public NotificationHandlerService(ILoggerFactory loggerFactory, IContainerExtension container)
    {
        logger = loggerFactory.GetLogger<NotificationHandlerService>();
        this.container = container;
    }

    public void HandlerExecute(Uri uri)
    {
        var absolutePath = uri.LocalPath;

        // A URI with nothing after the slash gives an empty action, which is logged as a warning
        // and dropped.
        var action = absolutePath[1..absolutePath.Length];
        if (string.IsNullOrEmpty(action))
        {
            logger.For(nameof(HandlerExecute)).Warn("Notification clicked but no action specified for it.");
            return;
        }

        var handler = container.Resolve<INotificationHandler>(action);

        handler?.Execute(uri);
    }
}
