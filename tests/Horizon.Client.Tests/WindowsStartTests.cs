using Avalonia.Controls.ApplicationLifetimes;
using Avalonia.Headless.XUnit;
using Horizon.Client.Contracts;
using Prism.Ioc;
using Xunit;

namespace Horizon.Client.Tests;

public class WindowsStartTests
{
    /// <summary>
    /// The Windows application starts with the services it registers; only the jump list and the
    /// console attach, which need Windows, are replaced by Linux ones. The tray menu's Exit quits the client.
    /// </summary>
    [AvaloniaFact]
    public void TheWindowsAppStartsAndItsTrayExitQuitsTheClient()
    {
        var folder = Directory.CreateTempSubdirectory("horizon-windows-").FullName;
        AppRun.UseProfile(folder);
        Environment.SetEnvironmentVariable("XDG_DATA_HOME", folder);
        var lifetime = Fake<IClassicDesktopStyleApplicationLifetime>.Create(("Args", Array.Empty<string>()));
        Platforms.Linux.Services.LinuxEssentials.Use();
        var app = new Platforms.Windows.App { ApplicationLifetime = lifetime };
        try
        {
            app.Initialize();
            ((IContainerRegistry)app.Container).RegisterSingleton<IRecentListService, Platforms.Linux.Services.RecentListService>();
            app.OnFrameworkInitializationCompleted();

            ((Platforms.Windows.AppModel)app.DataContext!).ExitCommand.Execute(null);
            var calls = Fake<IClassicDesktopStyleApplicationLifetime>.Of(lifetime).Methods;
            AppRun.Until(() => calls.Any(call => call.Name == nameof(lifetime.Shutdown)));
            Assert.Equal([(int)ExitCode.OK], calls.Single(call => call.Name == nameof(lifetime.Shutdown)).Args);
        }
        finally
        {
            AppRun.Stop(app);
        }
    }
}
