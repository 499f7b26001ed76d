/*
 * Resolves a service from the Prism container only when it is registered, and returns null
 * otherwise instead of failing.
 */
using Prism.Ioc;

namespace Horizon.Client.Extensions;

public static class ContainerExtension
{
    public static T? TryResolve<T>(this IContainerProvider containerProvider) where T : class
    {
        return containerProvider.IsRegistered<T>()
            ? containerProvider.Resolve<T>()
            : default;
    }
}
