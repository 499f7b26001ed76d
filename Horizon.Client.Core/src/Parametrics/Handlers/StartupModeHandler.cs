/*
 * Copies startup-only command-line flags onto the shared startup mode for later use. Unset flags
 * become false, except the CRL revocation flag, which is copied as given. Handle always returns
 * false, so this handler never marks a request as handled.
 */
using Horizon.Client.Contracts;
using Horizon.Client.Extensions;
using Horizon.Client.Parametrics.Options;
using Microsoft.Extensions.Logging;

namespace Horizon.Client.Parametrics.Handlers;

internal class StartupModeHandler : IParametricHandler
{
    private readonly IClientApplicationStartupMode startupMode;

    private readonly ILogger logger;

    public StartupModeHandler(IClientApplicationStartupMode startupMode, ILoggerFactory loggerFactory)
    {
        this.startupMode = startupMode;
        logger = loggerFactory.GetLogger<StartupModeHandler>();
    }

    public bool Handle(ParametricRequest request, ParametricOption options)
    {
        // Non-startup requests leave the startup mode untouched.
        if (!request.IsStartup)
        {
            return false;
        }

        // Copy startup arguments to startupMode for later use
        startupMode.ParametricType = request.ParametricType;
        startupMode.LaunchMinimized = options.LaunchMinimized ?? false;
        startupMode.InstallShortcutsThenQuit = options.InstallShortcutsThenQuit ?? false;
        startupMode.Unattended = options.Unattended ?? false;
        startupMode.NonInteractive = options.NonInteractive ?? false;
        startupMode.LockServer = options.LockServer ?? false;
        startupMode.SkipCrlRevocation = options.SkipCRLRevocationCheck;
        return false;
    }
}
