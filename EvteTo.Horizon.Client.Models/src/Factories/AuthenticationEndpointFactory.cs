/*
 * Creates an authentication endpoint for a given server by resolving it from the Prism container.
 */
using Prism.Ioc;
using EvteTo.Horizon.Client.Contracts;
using EvteTo.Horizon.Client.Models.Contracts;

namespace EvteTo.Horizon.Client.Models.Factories;

public class AuthenticationEndpointFactory(IContainerExtension container) : IAuthenticationEndpointFactory
{
    private readonly IContainerExtension container = container;

    public IAuthenticationEndpoint Create(IServer server)
    {
        // The (typeof(IServer), server) pair passes this server to the container as the value for
        // the endpoint's IServer dependency.
        return container.Resolve<IAuthenticationEndpoint>((typeof(IServer), server));
    }
}
