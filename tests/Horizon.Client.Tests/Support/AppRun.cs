using System.Diagnostics;
using System.Net;
using System.Runtime.InteropServices;
using System.Security;
using Avalonia.Controls;
using Avalonia.LogicalTree;
using Avalonia.Threading;
using Horizon.Client.Contracts;
using Horizon.Client.SDK;
using Horizon.Client.ViewModels;
using Horizon.Client.Views;
using Prism.Ioc;
using Prism.Regions;

namespace Horizon.Client.Tests;

/// <summary>
/// Runs the real Linux application on preferences in a new folder against the engine stand-in,
/// with waits that run the UI thread's jobs.
/// </summary>
public static class AppRun
{
    /// <summary>The windows opened while an application runs.</summary>
    public static readonly List<Window> Dialogs = [];
    private static IDisposable? opened;

    /// <summary>
    /// Starts the application; <paramref name="preferences"/> null leaves the first-run wizard to do, and
    /// <paramref name="theme"/> gives the headless test application the program's theme until <see cref="Stop"/>.
    /// </summary>
    public static Platforms.Linux.App Start(string? preferences = "", bool theme = false, Func<Platforms.Linux.App>? create = null)
    {
        var config = Directory.CreateTempSubdirectory("horizon-app-").FullName;
        Directory.CreateDirectory(Path.Combine(config, "horizon-client"));
        if (preferences is not null)
        {
            File.WriteAllText(Path.Combine(config, "horizon-client", "horizon-preferences"), "view.OOBEVersion = '1'\n" + preferences);
        }
        UseProfile(config);
        if (theme)
        {
            Avalonia.Application.Current!.Styles.Add(Ui.Fluent);
            Avalonia.Application.Current.Resources.MergedDictionaries.Add(Ui.Theme);
        }
        opened = Window.WindowOpenedEvent.AddClassHandler(typeof(Window), (sender, _) => Dialogs.Add((Window)sender!));
        var app = create?.Invoke() ?? new Platforms.Linux.App();
        app.Initialize();
        app.OnFrameworkInitializationCompleted();
        Dispatcher.UIThread.RunJobs();
        return app;
    }

    [DllImport("libc")]
    private static extern int setenv(string name, string value, int overwrite);

    /// <summary>Points the client, and the engine, which reads the process's own environment, at the profile folder.</summary>
    public static void UseProfile(string config)
    {
        foreach (var name in new[] { "XDG_CONFIG_HOME", "XDG_STATE_HOME" })
        {
            Environment.SetEnvironmentVariable(name, config);
            setenv(name, config, 1);
        }
    }

    /// <summary>Ends the client and its instance listener, and takes the theme back off.</summary>
    public static void Stop(Client.App app)
    {
        try
        {
            app.Container.Resolve<IProcessIdentity>().Stop();
            app.Container.Resolve<IHorizonClient>().Shutdown();
        }
        finally
        {
            opened?.Dispose();
            Avalonia.Application.Current!.Styles.Remove(Ui.Fluent);
            Avalonia.Application.Current.Resources.MergedDictionaries.Remove(Ui.Theme);
        }
    }

    public static void Run(Action<Platforms.Linux.App, IRegion> job, string preferences = "")
    {
        var app = Start(preferences);
        try
        {
            job(app, Region(app, "MainRegion"));
        }
        finally
        {
            Stop(app);
        }
    }

    public static IRegion Region(Platforms.Linux.App app, string name) =>
        app.Container.Resolve<IRegionManager>().Regions[name];

    public static SecureString Secure(string text) => new NetworkCredential("", text).SecurePassword;

    public static void AddServer(IRegion main, string url)
    {
        Screen<ServersView, ServersViewModel>(main).AddServerCommand.Execute(null);
        var newServer = Screen<NewServerView, NewServerViewModel>(main);
        newServer.Url = url;
        newServer.ConnectCommand.Execute(null);
    }

    /// <summary>
    /// Presses the default button of the dialog opened last.
    /// </summary>
    public static void ConfirmDialog(IRegion main)
    {
        var count = Dialogs.Count;
        Until(() => Dialogs.Skip(count - 1).LastOrDefault()?.GetLogicalDescendants().OfType<Button>().FirstOrDefault(button => button.IsDefault), main)!
            .RaiseEvent(new Avalonia.Interactivity.RoutedEventArgs(Button.ClickEvent));
    }

    /// <summary>
    /// Waits until an open dialog shows the view; returns its view model.
    /// </summary>
    public static TViewModel Dialog<TView, TViewModel>(IRegion region) where TView : Control =>
        (TViewModel)Until(() => Dialogs.Where(window => window.IsVisible).SelectMany(window => window.GetLogicalDescendants().OfType<TView>())
            .FirstOrDefault(view => view.DataContext is TViewModel), region)!.DataContext!;

    /// <summary>
    /// Waits until the region shows the view; returns its view model.
    /// </summary>
    public static TViewModel Screen<TView, TViewModel>(IRegion region) where TView : Control =>
        (TViewModel)Until(() => region.ActiveViews.OfType<TView>().FirstOrDefault(), region)!.DataContext!;

    /// <summary>
    /// Waits until the server's home page shows the page in its inner region; returns its view model.
    /// </summary>
    public static TViewModel Page<TView, TViewModel>(IRegion region, Func<TViewModel, bool> ready) where TView : Control =>
        (TViewModel)Until(() => region.ActiveViews.OfType<ServerEntitlementsView>().FirstOrDefault()?.GetLogicalDescendants().OfType<TView>()
            .FirstOrDefault(view => view.DataContext is TViewModel model && ready(model)), region)!.DataContext!;

    /// <summary>
    /// Waits until the sign-in page shows the screen in its inner region; returns its view model.
    /// </summary>
    public static TViewModel Inner<TView, TViewModel>(IRegion region, Func<TViewModel, bool>? ready = null) where TView : Control =>
        (TViewModel)Until(() => region.ActiveViews.OfType<ServerAuthenticationView>().FirstOrDefault()?.GetLogicalDescendants().OfType<TView>()
            .FirstOrDefault(view => view.DataContext is TViewModel model && (ready?.Invoke(model) ?? true)), region)!.DataContext!;

    public static T? Until<T>(Func<T?> find, IRegion region) where T : class =>
        Until(find, () => $"{typeof(T).Name} was not shown; the main region shows {string.Join(", ", region.ActiveViews.Select(v => v.GetType().Name))}");

    public static void Until(Func<bool> done) => Until(() => done() ? "" : null, () => "The awaited condition did not come true");

    private static T? Until<T>(Func<T?> find, Func<string> failure) where T : class
    {
        var watch = Stopwatch.StartNew();
        while (watch.Elapsed < TimeSpan.FromSeconds(10))
        {
            Dispatcher.UIThread.RunJobs();
            if (find() is { } found)
            {
                return found;
            }
            Thread.Sleep(20);
        }
        throw new Xunit.Sdk.XunitException(failure());
    }
}
