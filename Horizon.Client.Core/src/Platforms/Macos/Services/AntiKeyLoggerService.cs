/*
 * Turns the system's secure event input on and off through Carbon calls, logging each change. It
 * also exposes a command that maps a focus flag to those two calls.
 */
using System.Windows.Input;
using Horizon.Client.Contracts;
using Horizon.Client.Extensions;
using Horizon.Client.Platforms.Macos.Interop;
using Microsoft.Extensions.Logging;
using Prism.Commands;

namespace Horizon.Client.Platforms.Macos.Services;

public class AntiKeyLoggerService : IAntiKeyLoggerService
{
    private readonly ILogger logger;
    private ICommand command;

    public AntiKeyLoggerService(ILoggerService loggerService)
    {
        logger = loggerService.GetLogger<AntiKeyLoggerService>();
    }

    public void Enable()
    {
        logger.For().Debug("Enable secure input");
        CarbonFramework.EnableSecureEventInput();
    }

    public void Disable()
    {
        logger.For().Debug("Disable secure input");
        CarbonFramework.DisableSecureEventInput();
    }

    /// <summary>
    /// The command is built on first access and then reused: true enables, false disables, and null
    /// does nothing.
    /// </summary>
    public ICommand Command => command ??= new DelegateCommand<bool?>(focus =>
    {
        if (focus == true) Enable();
        else if (focus == false) Disable();
    });
}
