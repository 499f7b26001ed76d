using Avalonia.Headless.XUnit;
using Horizon.Client.Contracts;
using Horizon.Client.Views;
using Prism.Ioc;
using Xunit;
using static Horizon.Client.Tests.AppRun;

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
        Run((app, region) =>
        {
            // The main view fills the region once it is loaded, which the UI thread's jobs run.
            Until(() => region.ActiveViews.Any());
            Assert.False(app.Container.Resolve<IPreference>().OOBEAvailable);
            Assert.IsType<ServersView>(Assert.Single(region.ActiveViews));
        });
    }
}
