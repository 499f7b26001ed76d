using AppKit;
using Avalonia;
using Horizon.Client.Extensions;
using Horizon.Client.Platforms.Macos;

namespace Horizon.Client.Macos;

/// <summary>
/// Sets process-wide state (renderer environment variable, thread pool minimums, native delegate)
/// before Avalonia starts, since Avalonia reads it at startup.
/// </summary>
class Program
{
    public static void Main(string[] args)
    {
        // Avalonia Skia GPU renderer crashes with GLKit/NSGL paint failure on macOS.
        // Force software rendering until the upstream issue is resolved.
        Environment.SetEnvironmentVariable("AVALONIA_SKIA_FORCE_SOFTWARE", "1");

        // Raises minimums to twice the core count for worker threads and the core count for I/O
        // threads, e.g. 8 cores gives 16 and 8.
        ThreadPool.SetMinThreads(Environment.ProcessorCount * 2, Environment.ProcessorCount);

        try
        {
            NSApplication.Init();
            // Must follow Init and precede Avalonia startup, which is told not to install its own
            // delegate.
            NSApplication.SharedApplication.Delegate = new AppDelegate();
            BuildAvaloniaApp().StartWithClassicDesktopLifetime(args);
        }
        catch (Exception ex)
        {
            // Reports through the running application when one exists, otherwise logs directly;
            // the rethrow still ends the process.
            if (Avalonia.Application.Current is Contracts.IApplication app) app.OnUnhandledException(nameof(Main), ex);
            else ex.LogUnhandledException();
            throw;
        }
    }

    // Avalonia configuration, don't remove; also used by visual designer.
    public static AppBuilder BuildAvaloniaApp() => AppBuilder.Configure<App>()
        .UsePlatformDetect()
        .UseSkia()
        .WithDevTools()
        .With(new MacOSPlatformOptions
        {
            // This tells Avalonia not to create its own app delegate, so we can provide our own.
            // If we did create one, it would override ours.
            DisableAvaloniaAppDelegate = true
        })
        ;
}
