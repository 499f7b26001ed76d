/*
 * Forwards main-window dialog open and close notifications to the native SDK's static
 * HzMainWindowDialogObserver. Each call is passed straight through with no arguments and no state.
 */
using Horizon.Client.Contracts;
using Horizon.Client.Extensions;
using Horizon.Client.SDK.NativeApi;
using Microsoft.Extensions.Logging;

namespace Horizon.Client.Platforms.Macos.Services;

public class DialogObserver : IDialogObserver
{
    private readonly ILogger logger;

    public DialogObserver(ILoggerService loggerService)
    {
        logger = loggerService.GetLogger<DialogObserver>();
    }

    public void OnMainWindowDialogOpened()
    {
        HzMainWindowDialogObserver.OnMainWindowDialogOpened();
    }

    public void OnMainWindowDialogClosed()
    {
        HzMainWindowDialogObserver.OnMainWindowDialogClosed();
    }
}
