// Replacement for the Prism library, which the package registry does not serve: only the members this project calls.
namespace Prism.Ioc;

public interface IContainerProvider
{
    object Resolve(Type type);

    object Resolve(Type type, params (Type Type, object Instance)[] parameters);

    object Resolve(Type type, string name);

    object Resolve(Type type, string name, params (Type Type, object Instance)[] parameters);

    bool IsRegistered(Type type);

    bool IsRegistered(Type type, string name);
}

public interface IContainerRegistry
{
    IContainerRegistry RegisterInstance(Type type, object instance);

    IContainerRegistry RegisterInstance(Type type, object instance, string name);

    IContainerRegistry RegisterSingleton(Type from, Type to);

    IContainerRegistry RegisterSingleton(Type from, Type to, string name);

    IContainerRegistry Register(Type from, Type to);

    IContainerRegistry Register(Type from, Type to, string name);
}

public interface IContainerExtension : IContainerProvider, IContainerRegistry
{
}

public static class ContainerLocator
{
    private static Func<IContainerExtension>? factory;
    private static IContainerExtension? current;

    public static IContainerExtension Current => current ??= factory?.Invoke()!;

    /// <summary>
    /// The factory runs on the next read of <see cref="Current"/>, which replaces any earlier container.
    /// </summary>
    public static void SetContainerExtension(Func<IContainerExtension> factory)
    {
        ContainerLocator.factory = factory;
        // Clearing the cached container differs from Prism, where a container already read through
        // Current stays in place after a new factory is set, until ResetContainer is called.
        current = null;
    }
}

/// <summary>
/// Lists, for each service that could not be built, the type and the failure.
/// </summary>
public class ContainerResolutionException : Exception
{
    private readonly List<KeyValuePair<Type, Exception>> errors;

    public ContainerResolutionException(Type serviceType, Exception innerException)
        : base($"Unable to resolve {serviceType.FullName}: {innerException.Message}", innerException)
    {
        errors = [new(serviceType, innerException)];
    }

    public ContainerResolutionException(Type serviceType, IEnumerable<KeyValuePair<Type, Exception>> errors)
        : base($"Unable to resolve {serviceType.FullName}: " + string.Join("; ", errors.Select(e => $"{e.Key.FullName}: {e.Value.Message}")))
    {
        this.errors = [.. errors, new(serviceType, new InvalidOperationException(Message))];
    }

    public IEnumerable<KeyValuePair<Type, Exception>> GetErrors() => errors;
}

public static class IContainerRegistryExtensions
{
    public static IContainerRegistry RegisterInstance<TInterface>(this IContainerRegistry containerRegistry, TInterface instance) =>
        containerRegistry.RegisterInstance(typeof(TInterface), instance!);

    /// <summary>
    /// A null name registers the instance without a name.
    /// </summary>
    public static IContainerRegistry RegisterInstance<TInterface>(this IContainerRegistry containerRegistry, TInterface instance, string name) =>
        name is null
            ? containerRegistry.RegisterInstance(typeof(TInterface), instance!)
            : containerRegistry.RegisterInstance(typeof(TInterface), instance!, name);

    public static IContainerRegistry RegisterSingleton<TFrom, TTo>(this IContainerRegistry containerRegistry) where TTo : TFrom =>
        containerRegistry.RegisterSingleton(typeof(TFrom), typeof(TTo));

    public static IContainerRegistry RegisterSingleton<TFrom, TTo>(this IContainerRegistry containerRegistry, string name) where TTo : TFrom =>
        containerRegistry.RegisterSingleton(typeof(TFrom), typeof(TTo), name);

    public static IContainerRegistry Register<TFrom, TTo>(this IContainerRegistry containerRegistry) where TTo : TFrom =>
        containerRegistry.Register(typeof(TFrom), typeof(TTo));

    public static IContainerRegistry Register<T>(this IContainerRegistry containerRegistry) =>
        containerRegistry.Register(typeof(T), typeof(T));

    /// <summary>
    /// Region navigation creates the view by this name; without a name the view's type name is used.
    /// </summary>
    public static IContainerRegistry RegisterForNavigation<TView>(this IContainerRegistry containerRegistry, string? name = null) =>
        containerRegistry.Register(typeof(object), typeof(TView), name ?? typeof(TView).Name);
}

public static class IContainerProviderExtensions
{
    public static T Resolve<T>(this IContainerProvider provider) => (T)provider.Resolve(typeof(T));

    public static T Resolve<T>(this IContainerProvider provider, params (Type Type, object Instance)[] parameters) =>
        (T)provider.Resolve(typeof(T), parameters);

    public static T Resolve<T>(this IContainerProvider provider, string name) => (T)provider.Resolve(typeof(T), name);

    public static T Resolve<T>(this IContainerProvider provider, string name, params (Type Type, object Instance)[] parameters) =>
        (T)provider.Resolve(typeof(T), name, parameters);

    public static bool IsRegistered<T>(this IContainerProvider provider) => provider.IsRegistered(typeof(T));
}
