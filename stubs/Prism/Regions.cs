// Replacement for the Prism library, which the package registry does not serve: only the members this project calls.
using Avalonia;
using Avalonia.Controls;
using Avalonia.Metadata;
using Avalonia.Threading;
using Prism.Common;
using Prism.Ioc;
using Prism.Mvvm;

[assembly: XmlnsDefinition("http://prismlibrary.com/", "Prism.Regions")]

namespace Prism.Regions;

public interface INavigationAware
{
    bool IsNavigationTarget(NavigationContext navigationContext);

    void OnNavigatedTo(NavigationContext navigationContext);

    void OnNavigatedFrom(NavigationContext navigationContext);
}

/// <summary>
/// A view, or its DataContext, with KeepAlive false is removed from its region once deactivated.
/// </summary>
public interface IRegionMemberLifetime
{
    bool KeepAlive { get; }
}

public class NavigationParameters : ParametersBase
{
}

public class NavigationContext(IRegionNavigationService navigationService, Uri uri, NavigationParameters parameters)
{
    public IRegionNavigationService NavigationService { get; } = navigationService;

    public Uri Uri { get; } = uri;

    public NavigationParameters Parameters { get; } = parameters;
}

public class NavigationResult(Exception? error = null)
{
    public Exception? Error { get; } = error;
}

public interface IRegionNavigationJournal
{
    void GoBack();
}

public interface IRegionNavigationService
{
    IRegionNavigationJournal Journal { get; }
}

public interface IRegion
{
    /// <summary>A snapshot, so views can be deactivated while it is enumerated.</summary>
    IEnumerable<object> ActiveViews { get; }

    IRegionNavigationService NavigationService { get; }

    void Deactivate(object view);

    void RemoveAll();
}

public interface IRegionCollection
{
    IRegion this[string regionName] { get; }

    bool ContainsRegionWithName(string regionName);
}

public interface IRegionManager
{
    IRegionCollection Regions { get; }

    void RequestNavigate(string regionName, string target, NavigationParameters? navigationParameters);

    void RequestNavigate(string regionName, string target, Action<NavigationResult> navigationCallback, NavigationParameters? navigationParameters);

    void RequestNavigate(string regionName, Uri target, Action<NavigationResult> navigationCallback);
}

/// <summary>
/// A ContentControl with both RegionName and RegionManager set (a missing RegionManager means the
/// container's) becomes that region, and navigating the region shows the view as its Content.
/// Navigation to a region that does not exist yet runs when the region appears.
/// </summary>
public class RegionManager(IContainerProvider container) : IRegionManager, IRegionCollection
{
    /// <summary>
    /// Only ContentControl hosts can become regions in this stub; Prism also turns other hosts,
    /// such as an ItemsControl, into regions through its region adapters.
    /// </summary>
    public static readonly AttachedProperty<string?> RegionNameProperty =
        AvaloniaProperty.RegisterAttached<RegionManager, ContentControl, string?>("RegionName");

    public static readonly AttachedProperty<IRegionManager?> RegionManagerProperty =
        AvaloniaProperty.RegisterAttached<RegionManager, ContentControl, IRegionManager?>("RegionManager");

    private readonly Dictionary<string, Region> regions = [];
    private readonly Dictionary<string, List<Action>> pending = [];

    static RegionManager()
    {
        RegionNameProperty.Changed.AddClassHandler<ContentControl>((host, _) => Attach(host));
        RegionManagerProperty.Changed.AddClassHandler<ContentControl>((host, _) => Attach(host));
    }

    public static string? GetRegionName(AvaloniaObject host) => host.GetValue(RegionNameProperty);

    public static void SetRegionName(AvaloniaObject host, string? value) => host.SetValue(RegionNameProperty, value);

    public static IRegionManager? GetRegionManager(AvaloniaObject host) => host.GetValue(RegionManagerProperty);

    public static void SetRegionManager(AvaloniaObject host, IRegionManager? value) => host.SetValue(RegionManagerProperty, value);

    public IRegionCollection Regions => this;

    IRegion IRegionCollection.this[string regionName] =>
        regions.TryGetValue(regionName, out var region) ? region : throw new KeyNotFoundException($"The region manager does not contain the {regionName} region.");

    public bool ContainsRegionWithName(string regionName) => regions.ContainsKey(regionName);

    public void RequestNavigate(string regionName, string target, NavigationParameters? navigationParameters) =>
        RequestNavigate(regionName, target, _ => { }, navigationParameters);

    /// <summary>
    /// A null callback is not rejected here and fails only when the navigation reports its result;
    /// Prism's RequestNavigate throws ArgumentNullException for it.
    /// </summary>
    public void RequestNavigate(string regionName, string target, Action<NavigationResult> navigationCallback, NavigationParameters? navigationParameters) =>
        Navigate(regionName, new Uri(target, UriKind.RelativeOrAbsolute), navigationCallback, navigationParameters);

    public void RequestNavigate(string regionName, Uri target, Action<NavigationResult> navigationCallback) =>
        Navigate(regionName, target, navigationCallback, null);

    private void Navigate(string regionName, Uri target, Action<NavigationResult> navigationCallback, NavigationParameters? navigationParameters)
    {
        if (!Dispatcher.UIThread.CheckAccess())
        {
            Dispatcher.UIThread.Post(() => Navigate(regionName, target, navigationCallback, navigationParameters));
            return;
        }

        if (regions.TryGetValue(regionName, out var region))
        {
            region.Navigation.Navigate(target, navigationParameters, navigationCallback, true);
            return;
        }

        // Prism reports navigation to an unknown region as failed at once, while this stub keeps
        // it queued here.
        if (!pending.TryGetValue(regionName, out var waiting))
        {
            pending[regionName] = waiting = [];
        }

        waiting.Add(() => Navigate(regionName, target, navigationCallback, navigationParameters));
    }

    private static void Attach(ContentControl host)
    {
        if (GetRegionName(host) is not { Length: > 0 } name)
        {
            return;
        }

        var manager = GetRegionManager(host)
            ?? (ContainerLocator.Current is { } current && current.IsRegistered(typeof(IRegionManager)) ? current.Resolve<IRegionManager>() : null);
        (manager as RegionManager)?.AddRegion(name, host);
    }

    /// <summary>
    /// A new host for a known name replaces the old region, whose host is gone with its view.
    /// </summary>
    private void AddRegion(string name, ContentControl host)
    {
        if (regions.TryGetValue(name, out var existing) && existing.Host == host)
        {
            return;
        }

        // Prism rejects a second region under a name that is already registered; this stub
        // replaces the old region.
        regions[name] = new Region(host, this);
        if (pending.Remove(name, out var waiting))
        {
            waiting.ForEach(navigate => navigate());
        }
    }

    /// <summary>
    /// Views are built by the container from the name they were registered for navigation under.
    /// </summary>
    internal object CreateView(string name)
    {
        var view = container.Resolve(typeof(object), name);
        ViewModelLocationProvider.AutoWireViewModel(view, container);
        return view;
    }
}

internal sealed class Region : IRegion
{
    private readonly List<(object View, string Name)> views = [];
    private readonly List<object> active = [];

    public Region(ContentControl host, RegionManager manager)
    {
        Host = host;
        Navigation = new RegionNavigationService(this, manager);
    }

    public ContentControl Host { get; }

    public RegionNavigationService Navigation { get; }

    public IRegionNavigationService NavigationService => Navigation;

    public IEnumerable<object> ActiveViews => active.ToArray();

    /// <summary>The first view made under this name that agrees to be the target, if any.</summary>
    public object? Find(string name, NavigationContext context) =>
        views.FirstOrDefault(v => v.Name == name && ViewAndViewModel.All<INavigationAware>(v.View, n => n.IsNavigationTarget(context))).View;

    public void Add(object view, string name) => views.Add((view, name));

    public void Activate(object view)
    {
        foreach (var other in active.Where(v => v != view).ToArray())
        {
            Deactivate(other);
        }

        if (!active.Contains(view))
        {
            active.Add(view);
        }

        Host.Content = view;
        ViewAndViewModel.Each<IActiveAware>(view, a => a.IsActive = true);
    }

    public void Deactivate(object view)
    {
        if (!active.Remove(view))
        {
            return;
        }

        Host.Content = active.FirstOrDefault();
        ViewAndViewModel.Each<IActiveAware>(view, a => a.IsActive = false);
        // Only the IRegionMemberLifetime interface is checked here; Prism also honours the
        // RegionMemberLifetime attribute on the view or view model.
        if (!ViewAndViewModel.All<IRegionMemberLifetime>(view, l => l.KeepAlive))
        {
            views.RemoveAll(v => v.View == view);
        }
    }

    public void RemoveAll()
    {
        foreach (var view in active.ToArray())
        {
            Deactivate(view);
        }

        views.Clear();
    }
}

internal sealed class RegionNavigationService(Region region, RegionManager manager) : IRegionNavigationService
{
    private RegionNavigationJournal? journal;

    public IRegionNavigationJournal Journal => journal ??= new RegionNavigationJournal(this);

    /// <summary>
    /// Reuses a view that accepts the navigation or creates one, tells the active views they are
    /// left, shows the view, records it in the journal and tells it it is navigated to. A failure
    /// at any step reaches the callback as the result's Error.
    /// </summary>
    public void Navigate(Uri target, NavigationParameters? parameters, Action<NavigationResult> callback, bool record)
    {
        if (!Dispatcher.UIThread.CheckAccess())
        {
            Dispatcher.UIThread.Post(() => Navigate(target, parameters, callback, record));
            return;
        }

        var address = target.OriginalString.Split('?', 2);
        parameters ??= new NavigationParameters();
        if (address.Length > 1)
        {
            var merged = new NavigationParameters();
            foreach (var pair in address[1].Split('&', StringSplitOptions.RemoveEmptyEntries).Select(p => p.Split('=', 2)))
            {
                merged.Add(Uri.UnescapeDataString(pair[0]), Uri.UnescapeDataString(pair.ElementAtOrDefault(1) ?? ""));
            }

            merged.FromParameters(parameters);
            parameters = merged;
        }

        var name = address[0].Trim('/');
        var context = new NavigationContext(this, target, parameters);
        try
        {
            var view = region.Find(name, context);
            if (view is null)
            {
                view = manager.CreateView(name);
                region.Add(view, name);
            }

            // Active views are not asked to confirm leaving; Prism first asks any view or view
            // model that implements IConfirmNavigationRequest, and that can cancel the navigation.
            foreach (var left in region.ActiveViews)
            {
                ViewAndViewModel.Each<INavigationAware>(left, n => n.OnNavigatedFrom(context));
            }

            region.Activate(view);
            if (record)
            {
                ((RegionNavigationJournal)Journal).Record(target, parameters);
            }

            ViewAndViewModel.Each<INavigationAware>(view, n => n.OnNavigatedTo(context));
        }
        catch (Exception e)
        {
            callback(new NavigationResult(e));
            return;
        }

        callback(new NavigationResult());
    }
}

internal sealed class RegionNavigationJournal(RegionNavigationService service) : IRegionNavigationJournal
{
    private readonly Stack<Entry> back = new();
    private Entry? current;

    public void Record(Uri target, NavigationParameters parameters)
    {
        if (current is not null)
        {
            back.Push(current);
        }

        current = new Entry(target, parameters);
    }

    /// <summary>Navigates to the previous entry; with none, nothing happens.</summary>
    public void GoBack()
    {
        if (back.Count == 0)
        {
            return;
        }

        var entry = back.Peek();
        service.Navigate(entry.Target, entry.Parameters, result =>
        {
            if (result.Error is null)
            {
                back.Pop();
                current = entry;
            }
        }, false);
    }

    private sealed record Entry(Uri Target, NavigationParameters Parameters);
}

internal static class ViewAndViewModel
{
    /// <summary>
    /// Runs the action on the view and on its DataContext where they implement T.
    /// </summary>
    public static void Each<T>(object view, Action<T> action)
    {
        if (view is T onView)
        {
            action(onView);
        }

        if (view is StyledElement { DataContext: T onViewModel } && !ReferenceEquals(onViewModel, view))
        {
            action(onViewModel);
        }
    }

    /// <summary>True when the check holds for each of the view and its DataContext that implements T.</summary>
    public static bool All<T>(object view, Func<T, bool> check)
    {
        var result = true;
        Each<T>(view, t => result &= check(t));
        return result;
    }
}
