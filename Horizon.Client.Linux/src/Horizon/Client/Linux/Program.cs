using Avalonia;
using Horizon.Client.Extensions;
using Horizon.Client.Platforms.Linux;

namespace Horizon.Client.Linux;

/// <summary>
/// Sets process-wide state before Avalonia starts, then runs the Windows application on Windows
/// and the Linux application (on X11) elsewhere.
/// </summary>
class Program
{
    [STAThread]
    public static void Main(string[] args)
    {
        ThreadPool.SetMinThreads(Environment.ProcessorCount * 2, Environment.ProcessorCount);

        try
        {
            BuildAvaloniaApp().StartWithClassicDesktopLifetime(args);
        }
        catch (Exception ex)
        {
            if (Avalonia.Application.Current is Contracts.IApplication app) app.OnUnhandledException(nameof(Main), ex);
            else ex.LogUnhandledException();
            throw;
        }
    }

    // Avalonia configuration, don't remove; also used by visual designer.
    public static AppBuilder BuildAvaloniaApp() => (OperatingSystem.IsWindows()
            ? AppBuilder.Configure<Platforms.Windows.App>()
            : AppBuilder.Configure<Platforms.Linux.App>())
        .UsePlatformDetect()
        .UseSkia();
}
