/*
 * Wraps a Prism IContainerProvider to resolve services by type, by name, or with (Type, Instance)
 * pairs supplied as overrides, and to register an existing instance, optionally under a name.
 */
using System;

using Prism.Ioc;

namespace Horizon.Client.Contracts
{
    public interface IServiceContainer
    {
        IContainerProvider Provider { get; }

        T Resolve<T>();

        T Resolve<T>(params (Type Type, object Instance)[] parameters);

        T Resolve<T>(string name);

        T Resolve<T>(string name, params (Type Type, object Instance)[] parameters);

        void Register<T>(T instance, string name = null) where T : class;
    }
}
