using System;

using Avalonia;
using Prism.Ioc;

namespace Horizon.Client.Extensions;

/// <summary>
/// Provides extension methods for <see cref="AppBuilder"/>
/// to facilitate the registration of services in the Prism container during
/// the initialization of an Avalonia application.
/// </summary>
public static class ServicesRegistryExtension
{
    /// <summary>
    /// Registers services using the Prism dependency injection container
    /// during the setup phase of the Avalonia application builder.
    /// </summary>
    /// <param name="appBuilder">The current application builder instance.</param>
    /// <param name="registerServices">
    /// A delegate for registering services via the Prism <see cref="IContainerRegistry"/>.
    /// </param>
    /// <returns>The same <see cref="AppBuilder"/> instance for fluent configuration.</returns>
    public static AppBuilder WithServices(this AppBuilder appBuilder, Action<IContainerRegistry> registerServices) =>
        appBuilder.AfterSetup(builder =>
        {
            // Runs in AfterSetup, so ContainerLocator.Current is read only once the builder has
            // finished setup. The cast throws if that container does not implement
            // IContainerRegistry, and a null delegate registers nothing.
            registerServices?.Invoke((IContainerRegistry)ContainerLocator.Current);
        });
}
