/*
 * Resolves ILauncherService from the Prism container on first access and caches it; SetCurrent
 * replaces the cached instance.
 */
using Horizon.Client.Contracts;
using Prism.Ioc;

namespace Horizon.Client.Essentials
{
    public static class Launcher
    {
        private static ILauncherService current;

        public static ILauncherService Current =>
            current ?? (current = ContainerLocator.Current.Resolve<ILauncherService>());

        internal static void SetCurrent(ILauncherService implementation) =>
            current = implementation;
    }
}
