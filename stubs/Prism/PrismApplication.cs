// Replacement for the Prism library, which the package registry does not serve: only the members this project calls.
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.ApplicationLifetimes;
using DryIoc;
using Prism.Events;
using Prism.Ioc;
using Prism.Mvvm;
using Prism.Regions;

namespace Prism.DryIoc;

/// <summary>
/// Presents a <see cref="IContainer"/> as the container the rest of the program registers with and resolves from.
/// </summary>
public class DryIocContainerExtension : IContainerExtension
{
    private readonly Container container;

    public DryIocContainerExtension() : this(new Container())
    {
    }

    public DryIocContainerExtension(IContainer container)
    {
        this.container = (Container)container;
        this.container.Self = this;
    }

    public IContainer Instance => container;

    public object Resolve(Type type) => container.Resolve(type, null, []);

    public object Resolve(Type type, params (Type Type, object Instance)[] parameters) => container.Resolve(type, null, parameters);

    public object Resolve(Type type, string name) => container.Resolve(type, name, []);

    public object Resolve(Type type, string name, params (Type Type, object Instance)[] parameters) => container.Resolve(type, name, parameters);

    public bool IsRegistered(Type type) => container.IsRegistered(type, null);

    public bool IsRegistered(Type type, string name) => container.IsRegistered(type, name);

    public IContainerRegistry RegisterInstance(Type type, object instance) => Add(type, null, instance, false, null);

    public IContainerRegistry RegisterInstance(Type type, object instance, string name) => Add(type, null, instance, false, name);

    public IContainerRegistry RegisterSingleton(Type from, Type to) => Add(from, to, null, true, null);

    public IContainerRegistry RegisterSingleton(Type from, Type to, string name) => Add(from, to, null, true, name);

    public IContainerRegistry Register(Type from, Type to) => Add(from, to, null, false, null);

    public IContainerRegistry Register(Type from, Type to, string name) => Add(from, to, null, false, name);

    private DryIocContainerExtension Add(Type service, Type? implementation, object? instance, bool singleton, string? name)
    {
        container.Register(service, implementation, instance, singleton, name);
        return this;
    }
}

/// <summary>
/// Prism's own GetContainer casts the provider to its DryIoc container extension and throws when
/// the provider is of another kind.
/// </summary>
public static class PrismIocExtensions
{
    /// <summary>
    /// Null when the provider is not backed by an <see cref="IContainer"/>.
    /// </summary>
    public static IContainer GetContainer(this IContainerProvider containerProvider) =>
        (containerProvider as DryIocContainerExtension)?.Instance!;
}

/// <summary>
/// An Avalonia application that builds its container while Avalonia initializes it, lets
/// subclasses register their types, and on framework start shows the shell it creates.
/// </summary>
public abstract class PrismApplication : Application
{
    public IContainerProvider Container { get; private set; } = null!;

    public override void Initialize()
    {
        base.Initialize();
        ContainerLocator.SetContainerExtension(() => new DryIocContainerExtension());
        var container = ContainerLocator.Current;
        Container = container;
        container.RegisterSingleton(typeof(IEventAggregator), typeof(EventAggregator));
        container.RegisterSingleton(typeof(IRegionManager), typeof(RegionManager));
        RegisterTypes(container);
    }

    protected abstract void RegisterTypes(IContainerRegistry containerRegistry);

    protected virtual AvaloniaObject? CreateShell() => null;

    protected virtual void OnInitialized()
    {
    }

    public override void OnFrameworkInitializationCompleted()
    {
        var shell = CreateShell();
        if (shell is not null)
        {
            // Only the view model is wired to the shell here; Prism also sets the container's
            // region manager on the shell and updates its regions, which this stub leaves to
            // RegionManager falling back to the container's own.
            ViewModelLocationProvider.AutoWireViewModel(shell, Container);
            if (ApplicationLifetime is IClassicDesktopStyleApplicationLifetime desktop && shell is Window window)
            {
                desktop.MainWindow = window;
            }
            else if (ApplicationLifetime is ISingleViewApplicationLifetime singleView && shell is Control view)
            {
                singleView.MainView = view;
            }
        }

        OnInitialized();
        base.OnFrameworkInitializationCompleted();
    }
}
