using Avalonia.Headless.XUnit;
using Avalonia.Threading;
using Horizon.Client.Contracts;
using Horizon.Client.Events;
using Horizon.Client.Services;
using Prism.Events;
using Prism.Ioc;
using Xunit;

namespace Horizon.Client.Tests;

public class WindowsStartTests
{
    /// <summary>
    /// The Windows application's container builds the interactive application service that the
    /// start resolves, and the support data service; only the jump list, which needs the Windows
    /// shell, is replaced by the Linux recent list. The tray menu's Exit, through the services
    /// the Windows application registers, quits the client.
    /// </summary>
    [AvaloniaFact]
    public void TheWindowsAppResolvesTheServicesOfTheStartAndItsTrayExitQuitsTheClient()
    {
        var folder = Directory.CreateTempSubdirectory("horizon-windows-").FullName;
        Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", folder);
        Environment.SetEnvironmentVariable("XDG_DATA_HOME", folder);
        var app = new Platforms.Windows.App();
        app.Initialize();
        ((IContainerRegistry)app.Container).RegisterSingleton<IRecentListService, Platforms.Linux.Services.RecentListService>();

        Assert.NotNull(app.Container.Resolve<MainAppService>());
        Assert.NotNull(app.Container.Resolve<ISupportDataService>());
        var quit = false;
        app.Container.Resolve<IEventAggregator>().GetEvent<ClientQuitEvent>().Subscribe(() => quit = true);
        app.Container.Resolve<Platforms.Windows.AppModel>().ExitCommand.Execute(null);
        Dispatcher.UIThread.RunJobs();
        Assert.True(quit);
    }
}
