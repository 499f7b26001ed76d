using Avalonia.Controls;
using Horizon.Client.SDK;
using Horizon.Client.Views.Remote;
using Microsoft.Extensions.Logging;

namespace Horizon.Client.Services;

/// <summary>
/// Shows a session in its main window plus one more window for each window the engine asks for
/// (an application's own windows); those follow the engine's show and hide requests and close with
/// the main window.
/// </summary>
public class MultipleRemoteWindowService(IContainerExtension container, ILoggerFactory loggerFactory)
    : SingleRemoteWindowService(container, loggerFactory)
{
    private readonly List<RemoteWindow> windows = [];
    private IHorizonRemoteWindowProvider? provider;

    public override void Open(object viewModel, IHorizonRemoteContext remoteContext)
    {
        base.Open(viewModel, remoteContext);
        provider = new HorizonRemoteWindowProvider(remoteContext);
        provider.RemoteWindowRequired += horizonWindow => Async(() =>
        {
            var window = new RemoteWindow { DataContext = viewModel };
            horizonWindow.WindowHandle = window.TryGetPlatformHandle()?.Handle ?? IntPtr.Zero;
            horizonWindow.MakeKeyAndOrderFront += _ => Async(() =>
            {
                window.Show();
                window.Activate();
            });
            horizonWindow.OrderFront += _ => Async(window.Show);
            horizonWindow.OrderOut += _ => Async(window.Hide);
            window.Closed += (_, _) =>
            {
                windows.Remove(window);
                horizonWindow.Dispose();
            };
            windows.Add(window);
        });
        Closed += (_, _) =>
        {
            foreach (var window in windows.ToList())
            {
                window.Close();
            }

            provider.Dispose();
        };
    }
}
