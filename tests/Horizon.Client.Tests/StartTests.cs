using Avalonia.Threading;
using Avalonia.Headless.XUnit;
using Horizon.Client.Contracts;
using Horizon.Client.SDK;
using Horizon.Client.Views;
using Prism.Ioc;
using Prism.Regions;
using Xunit;

// The engine is one per process: the application's client and the SDK tests' clients take turns.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Horizon.Client.Tests;

public class StartTests
{
    /// <summary>
    /// The real Linux application starts with its registrations on preferences in a new folder
    /// whose first-run wizard is done, and its main region shows the server list.
    /// </summary>
    [AvaloniaFact]
    public void TheRealAppStartsWithTheServerListInTheMainRegion()
    {
        var config = Directory.CreateTempSubdirectory("horizon-start-").FullName;
        Directory.CreateDirectory(Path.Combine(config, "horizon-client"));
        File.WriteAllText(Path.Combine(config, "horizon-client", "horizon-preferences"), "view.OOBEVersion = '1'\n");
        Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", config);
        var app = new Platforms.Linux.App();
        try
        {
            app.Initialize();
            app.OnFrameworkInitializationCompleted();
            // The main view fills the region once it is loaded, which the UI thread's jobs run.
            var region = app.Container.Resolve<IRegionManager>().Regions["MainRegion"];
            var watch = System.Diagnostics.Stopwatch.StartNew();
            do
            {
                Dispatcher.UIThread.RunJobs();
            }
            while (!region.ActiveViews.Any() && watch.Elapsed < TimeSpan.FromSeconds(10) && Sleep());

            Assert.False(app.Container.Resolve<IPreference>().OOBEAvailable);
            Assert.IsType<ServersView>(Assert.Single(region.ActiveViews));
        }
        finally
        {
            app.Container.Resolve<IHorizonClient>().Shutdown();
        }
    }

    private static bool Sleep()
    {
        Thread.Sleep(20);
        return true;
    }
}
