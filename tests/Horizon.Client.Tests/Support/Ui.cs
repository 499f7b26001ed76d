using Avalonia;
using Avalonia.Controls;
using Avalonia.LogicalTree;
using Avalonia.Markup.Xaml.Styling;
using Avalonia.Themes.Fluent;
using Horizon.Client.Contracts;
using Horizon.Client.Services;
using Horizon.Client.UI;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Logging.Abstractions;
using Prism.DryIoc;
using Prism.Events;
using Prism.Ioc;
using Prism.Regions;

namespace Horizon.Client.Tests;

/// <summary>
/// Views shown in headless windows of the test application.
/// </summary>
public static class Ui
{
    /// <summary>Avalonia's control templates and the program's theme, whose keys the views look up.</summary>
    public static readonly FluentTheme Fluent = new();
    public static readonly ResourceInclude Theme = new(new Uri("avares://Horizon.Client.AvaloniaUI/"))
        { Source = new Uri("avares://Horizon.Client.AvaloniaUI/src/Themes/Theme.axaml") };

    /// <summary>
    /// Gives the test application, for good, Avalonia's control templates and the program's theme.
    /// </summary>
    public static void AddTheme()
    {
        var resources = Application.Current!.Resources;
        if (!resources.ContainsKey("SettingContentMargin"))
        {
            Application.Current.Styles.Add(new FluentTheme());
            resources.MergedDictionaries.Add(new ResourceInclude(new Uri("avares://Horizon.Client.AvaloniaUI/")) { Source = Theme.Source });
        }
    }

    public static T Show<T>(T view) where T : Control
    {
        new Window { Content = view }.Show();
        return view;
    }

    /// <summary>A shown host for the container's region of the name.</summary>
    public static ContentControl Host(IContainerProvider container, string name)
    {
        var host = new ContentControl();
        RegionManager.SetRegionManager(host, container.Resolve<IRegionManager>());
        RegionManager.SetRegionName(host, name);
        return Show(host);
    }

    public static IEnumerable<T> Of<T>(Control view) => view.GetLogicalDescendants().OfType<T>();

    /// <summary>
    /// The program's container with the navigation, view and dialog services it registers; the
    /// caller adds what its screens need, then registers the views.
    /// </summary>
    public static DryIocContainerExtension NavigationContainer()
    {
        var container = new DryIocContainerExtension();
        ContainerLocator.SetContainerExtension(() => container);
        container.RegisterSingleton<IEventAggregator, EventAggregator>();
        container.RegisterSingleton<IRegionManager, RegionManager>();
        container.RegisterInstance<ILoggerFactory>(NullLoggerFactory.Instance);
        container.RegisterInstance<ILogger>(NullLogger.Instance);
        container.RegisterSingleton<IViewObserver, ViewObserver>();
        container.RegisterSingleton<IRegionService, RegionService>();
        container.RegisterSingleton<INavigationService, NavigationService>();
        container.RegisterSingleton<IViewsService, ViewsService>();
        container.RegisterSingleton<IDialogService, DialogService>();
        return container;
    }
}
