/*
 * Provides a child DryIoc container and exposes registration and resolution through it. The
 * constructor derives the child from the provider's container with shared registrations and wraps
 * it as a Prism container extension. Every member forwards to that extension. If the provider
 * yields no container, the field stays unset.
 */
using System;
using Prism.DryIoc;
using Prism.Ioc;
using DryIoc;
using Horizon.Client.Contracts;
using RegistrySharing = DryIoc.RegistrySharing;

namespace Horizon.Client.Services;

public class ServiceContainer : IServiceContainer
{
    private IContainerExtension? scopedContainer;

    public IContainerProvider Provider => scopedContainer!;

    public void Register<T>(T instance, string? name = null) where T : class
    {
        scopedContainer!.RegisterInstance(instance, name);
    }

    public T Resolve<T>()
    {
        return scopedContainer!.Resolve<T>();
    }

    public T Resolve<T>(params (Type Type, object Instance)[] parameters)
    {
        return scopedContainer!.Resolve<T>(parameters);
    }

    public T Resolve<T>(string name)
    {
        return scopedContainer!.Resolve<T>(name);
    }

    public T Resolve<T>(string name, params (Type Type, object Instance)[] parameters)
    {
        return scopedContainer!.Resolve<T>(name, parameters);
    }

    public static IContainer CreateChild(IContainer container,
                                         RegistrySharing registrySharing,
                                         object? childDefaultServiceKey,
                                         IfAlreadyRegistered? ifAlreadyRegistered = null,
                                         Rules? newRules = null,
                                         bool withDisposables = false)
    {
        // New rules are used only when they are given and differ from the parent's rules;
        // otherwise the child starts from the parent's rules.
        var r = newRules != null && !ReferenceEquals(newRules, container.Rules)
            ? newRules : container.Rules;

        if (childDefaultServiceKey != null)
        {
            // A non-null default key tags registrations made without a key, and resolution then
            // prefers factories under that key over the default ones.
            r = r
                .WithDefaultRegistrationServiceKey(childDefaultServiceKey)
                .WithFactorySelector(Rules.SelectKeyedOverDefaultFactory(childDefaultServiceKey));
        }

        if (ifAlreadyRegistered.HasValue)
        {
            r = r.WithDefaultIfAlreadyRegistered(ifAlreadyRegistered.Value);
        }

        // The child keeps the parent's own parent and scope context, uses the given sharing mode,
        // and gets clones of the singleton and current scopes; withDisposables decides whether the
        // clones carry tracked disposables.
        return container
           .With(container.Parent, r, container.ScopeContext, registrySharing,
                 container.SingletonScope.Clone(withDisposables),
                 container.CurrentScope?.Clone(withDisposables));
    }

    public ServiceContainer(IContainerProvider provider)
    {
        var serviceContainer = provider.GetContainer();
        if (serviceContainer != null)
        {
            // Share makes the child use the same registry as the parent, so registrations made
            // through either one are seen by both.
            var scoped = CreateChild(serviceContainer, DryIoc.RegistrySharing.Share, null);

            scopedContainer = new DryIocContainerExtension(scoped);
        }
    }
}
