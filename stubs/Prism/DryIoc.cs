// Replacement for the DryIoc library, which the package registry does not serve: only the members this project calls.
using System.Linq.Expressions;
using System.Reflection;
using Prism.Ioc;

namespace DryIoc;

public enum IfAlreadyRegistered
{
    AppendNotKeyed,
    Throw,
    Keep,
    Replace,
    AppendNewImplementation
}

public enum RegistrySharing
{
    Share,
    CloneButKeepCache,
    CloneAndDropCache
}

public interface IScope
{
    IScope Clone(bool withDisposables);
}

public interface IScopeContext
{
}

/// <summary>
/// DryIoc's IResolverContext is IDisposable, and disposing a container disposes the singletons it
/// holds. This one has no Dispose, so nothing here disposes the instances it built.
/// </summary>
public interface IResolverContext
{
    IResolverContext? Parent { get; }

    IScopeContext? ScopeContext { get; }

    IScope SingletonScope { get; }

    IScope? CurrentScope { get; }
}

public interface IContainer : IResolverContext
{
    Rules Rules { get; }

    IContainer With(IResolverContext? parent, Rules rules, IScopeContext? scopeContext, RegistrySharing registrySharing,
        IScope singletonScope, IScope? currentScope);
}

public sealed class FactorySelectorRule(object serviceKey)
{
    internal object ServiceKey { get; } = serviceKey;
}

public sealed record Rules
{
    internal static Rules Default { get; } = new();

    /// <summary>Key given to registrations made without one.</summary>
    internal object? DefaultRegistrationServiceKey { get; private init; }

    /// <summary>Key whose registration wins over the unkeyed one when resolving without a key.</summary>
    internal object? PreferredServiceKey { get; private init; }

    /// <summary>
    /// Replace is this stub's default, while DryIoc's own Rules.Default uses AppendNotKeyed, which
    /// keeps the earlier registration beside the new one.
    /// </summary>
    internal IfAlreadyRegistered DefaultIfAlreadyRegistered { get; private init; } = IfAlreadyRegistered.Replace;

    public Rules WithDefaultRegistrationServiceKey(object serviceKey) => this with { DefaultRegistrationServiceKey = serviceKey };

    public Rules WithFactorySelector(FactorySelectorRule rule) => this with { PreferredServiceKey = rule.ServiceKey };

    public static FactorySelectorRule SelectKeyedOverDefaultFactory(object serviceKey) => new(serviceKey);

    public Rules WithDefaultIfAlreadyRegistered(IfAlreadyRegistered rule) => this with { DefaultIfAlreadyRegistered = rule };
}

internal sealed class Scope(Dictionary<(Registration, Type), object> items) : IScope
{
    internal Dictionary<(Registration, Type), object> Items { get; } = items;

    /// <summary>
    /// withDisposables is ignored, so the clone always copies every cached instance. DryIoc uses
    /// the flag to decide whether the scope's tracked disposables are carried over.
    /// </summary>
    public IScope Clone(bool withDisposables)
    {
        lock (Items)
        {
            return new Scope(new(Items));
        }
    }
}

internal sealed class Registration(Type? implementation, object? instance, bool singleton)
{
    public Type? Implementation { get; } = implementation;

    public object? Instance { get; } = instance;

    public bool Singleton { get; } = singleton;
}

/// <summary>
/// Builds services by constructor injection: the longest constructor whose parameters can all be
/// supplied (by the given arguments, by the container, or by their default values) is used.
/// Unregistered concrete classes and Func&lt;…&gt; factories are built without registration.
/// </summary>
internal sealed class Container(Dictionary<(Type, object?), Registration> registry, Rules rules, Scope singletons,
    IResolverContext? parent = null, IScopeContext? scopeContext = null, IScope? currentScope = null) : IContainer
{
    internal Container() : this([], Rules.Default, new Scope([]))
    {
    }

    public Rules Rules { get; } = rules;

    public IResolverContext? Parent { get; } = parent;

    public IScopeContext? ScopeContext { get; } = scopeContext;

    public IScope SingletonScope => singletons;

    public IScope? CurrentScope { get; } = currentScope;

    /// <summary>The wrapper that <see cref="IContainerProvider"/> and its kin resolve to.</summary>
    internal object? Self { get; set; }

    public IContainer With(IResolverContext? parent, Rules rules, IScopeContext? scopeContext, RegistrySharing registrySharing,
        IScope singletonScope, IScope? currentScope)
    {
        Dictionary<(Type, object?), Registration> items;
        lock (registry)
        {
            items = registrySharing == RegistrySharing.Share ? registry : new(registry);
        }

        return new Container(items, rules, (Scope)singletonScope, parent, scopeContext, currentScope);
    }

    internal void Register(Type service, Type? implementation, object? instance, bool singleton, object? key)
    {
        key ??= Rules.DefaultRegistrationServiceKey;
        lock (registry)
        {
            if (registry.ContainsKey((service, key)))
            {
                // Only Keep and Throw are acted on here, and every other option overwrites the
                // earlier registration. DryIoc instead appends another registration for
                // AppendNotKeyed, and for AppendNewImplementation when the implementation type
                // differs.
                switch (Rules.DefaultIfAlreadyRegistered)
                {
                    case IfAlreadyRegistered.Keep:
                        return;
                    case IfAlreadyRegistered.Throw:
                        throw new InvalidOperationException($"{service.FullName} is already registered");
                }
            }

            registry[(service, key)] = new Registration(implementation, instance, singleton);
        }
    }

    internal bool IsRegistered(Type service, object? key) => Find(service, key) is not null;

    internal object Resolve(Type service, object? key, (Type Type, object Instance)[] arguments)
    {
        try
        {
            return ResolveCore(service, key, arguments);
        }
        catch (ContainerResolutionException)
        {
            throw;
        }
        catch (Exception e)
        {
            throw new ContainerResolutionException(service, e is TargetInvocationException { InnerException: { } inner } ? inner : e);
        }
    }

    private Registration? Find(Type service, object? key)
    {
        lock (registry)
        {
            if (key is null && Rules.PreferredServiceKey is { } preferred && registry.TryGetValue((service, preferred), out var keyed))
            {
                return keyed;
            }

            if (registry.TryGetValue((service, key), out var registration))
            {
                return registration;
            }

            return service.IsGenericType && registry.TryGetValue((service.GetGenericTypeDefinition(), key), out var open) ? open : null;
        }
    }

    private object ResolveCore(Type service, object? key, (Type Type, object Instance)[] arguments)
    {
        if (key is null && service.IsInterface && service.IsInstanceOfType(Self))
        {
            return Self!;
        }

        if (Find(service, key) is { } registration)
        {
            if (registration.Instance is not null)
            {
                return registration.Instance;
            }

            var implementation = registration.Implementation!.IsGenericTypeDefinition
                ? registration.Implementation.MakeGenericType(service.GetGenericArguments())
                : registration.Implementation;
            if (!registration.Singleton)
            {
                return Construct(implementation, arguments);
            }

            lock (singletons.Items)
            {
                if (!singletons.Items.TryGetValue((registration, implementation), out var instance))
                {
                    instance = Construct(implementation, arguments);
                    singletons.Items[(registration, implementation)] = instance;
                }

                return instance;
            }
        }

        if (key is not null)
        {
            throw new ContainerResolutionException(service, new KeyNotFoundException($"Nothing is registered as {service.FullName} under the name {key}"));
        }

        if (IsFunc(service))
        {
            return MakeFactory(service);
        }

        // Unregistered concrete classes are built whatever the Rules say. DryIoc's Rules.Default
        // fails on them unless a concrete-type resolution rule is added.
        if (IsConcrete(service))
        {
            return Construct(service, arguments);
        }

        throw new ContainerResolutionException(service, new KeyNotFoundException($"{service.FullName} is not registered"));
    }

    private static bool IsFunc(Type type) => type.IsGenericType && type.Namespace == "System" && type.Name.StartsWith("Func`", StringComparison.Ordinal);

    private static bool IsConcrete(Type type) =>
        type.IsClass && !type.IsAbstract && !type.ContainsGenericParameters && !typeof(Delegate).IsAssignableFrom(type)
        && type.Namespace?.StartsWith("System", StringComparison.Ordinal) != true;

    private bool CanResolve(Type type) => Find(type, null) is not null || IsFunc(type) || IsConcrete(type)
        || (type.IsInterface && type.IsInstanceOfType(Self));

    private object Construct(Type implementation, (Type Type, object Instance)[] arguments)
    {
        var errors = new List<KeyValuePair<Type, Exception>>();
        // DryIoc by default rejects a type with more than one public constructor unless a
        // constructor-selection rule is set. This stub instead tries every constructor, from the
        // most parameters down.
        foreach (var constructor in implementation.GetConstructors().OrderByDescending(c => c.GetParameters().Length))
        {
            var parameters = constructor.GetParameters();
            var values = new object?[parameters.Length];
            var unused = arguments.ToList();
            var satisfied = true;
            for (var i = 0; i < parameters.Length && satisfied; i++)
            {
                var type = parameters[i].ParameterType;
                var argument = unused.FindIndex(a => type.IsAssignableFrom(a.Type) || type.IsInstanceOfType(a.Instance));
                if (argument >= 0)
                {
                    values[i] = unused[argument].Instance;
                    unused.RemoveAt(argument);
                    continue;
                }

                if (CanResolve(type))
                {
                    try
                    {
                        values[i] = Resolve(type, null, []);
                        continue;
                    }
                    catch (ContainerResolutionException e)
                    {
                        errors.AddRange(e.GetErrors());
                    }
                }
                else
                {
                    errors.Add(new(type, new KeyNotFoundException($"{type.FullName} is not registered")));
                }

                if (parameters[i].HasDefaultValue)
                {
                    values[i] = parameters[i].DefaultValue;
                    continue;
                }

                satisfied = false;
            }

            if (satisfied)
            {
                return constructor.Invoke(values);
            }
        }

        throw new ContainerResolutionException(implementation, errors);
    }

    /// <summary>
    /// Func&lt;A…, T&gt; resolves T with the call's arguments given to its constructor by type.
    /// </summary>
    private object MakeFactory(Type funcType)
    {
        var types = funcType.GetGenericArguments();
        var parameters = types[..^1].Select(Expression.Parameter).ToArray();
        var pair = typeof(ValueTuple<Type, object>).GetConstructor([typeof(Type), typeof(object)])!;
        var arguments = Expression.NewArrayInit(typeof(ValueTuple<Type, object>),
            parameters.Select(p => Expression.New(pair, Expression.Constant(p.Type, typeof(Type)), Expression.Convert(p, typeof(object)))));
        var resolve = Expression.Call(Expression.Constant(this), typeof(Container).GetMethod(nameof(Resolve), BindingFlags.NonPublic | BindingFlags.Instance)!,
            Expression.Constant(types[^1], typeof(Type)), Expression.Constant(null, typeof(object)), arguments);
        return Expression.Lambda(funcType, Expression.Convert(resolve, types[^1]), parameters).Compile();
    }
}
