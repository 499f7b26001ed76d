/*
 * Registers the launcher and the two argument resolvers in the Prism container, keying each
 * resolver by its ParametricType name. Resolve looks resolvers up with the same ToString key, so
 * registration and lookup must use the same naming.
 */
using Horizon.Client.Contracts;
using Horizon.Client.Parametrics;

using Prism.Ioc;

namespace Horizon.Client.Parametrics
{
    public static class ParametricRegistry
    {
        public static void RegisterTypes(IContainerRegistry containerRegistry)
        {
            containerRegistry.RegisterSingleton<IParametricLauncher, ParametricLauncher>();
            containerRegistry.RegisterSingleton<IParametricResolver, Resolvers.UriResolver>(ParametricType.URI.ToString());
            containerRegistry.RegisterSingleton<IParametricResolver, Resolvers.CommandLineResolver>(ParametricType.CLI.ToString());
        }

        internal static IParametricResolver Resolve(IContainerExtension container, ParametricType parametricType)
            => container.Resolve<IParametricResolver>(parametricType.ToString());
    }
}
