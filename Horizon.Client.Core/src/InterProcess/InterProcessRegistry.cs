/*
 * Registers the process identity, the named-pipe client and the named-pipe server with the Prism
 * container as singletons, so each interface resolves to one shared instance.
 */
namespace Horizon.Client.InterProcess
{
    using Contracts;
    using Prism.Ioc;

    public static class InterProcessRegistry
    {
        public static void RegisterTypes(IContainerRegistry containerRegistry)
        { 
            containerRegistry.RegisterSingleton<IProcessIdentity, ProcessIdentity>();
            containerRegistry.RegisterSingleton<IIpcClient, NamedPipeClient>();
            containerRegistry.RegisterSingleton<IIpcServer, NamedPipeServer>();
        }
    }
}
