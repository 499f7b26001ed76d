/*
 * Implements IAntiKeyLoggerService. Enable and Disable have empty bodies and Command is only
 * declared, so calls change no state.
 */
using System.Windows.Input;
using Avalonia.Controls;
using Avalonia.Threading;
using Horizon.Client.Contracts;

namespace Horizon.Client.Services;

public class AntiKeyLoggerService : IAntiKeyLoggerService
{   
    public void Enable()
    {
        
    }

    public void Disable()
    {
        
    }

    public ICommand Command { get; }
}
