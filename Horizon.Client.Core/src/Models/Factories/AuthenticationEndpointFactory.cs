/*
 * Creates an authentication endpoint per server by resolving IAuthenticationEndpoint from the
 * Prism container, with the given server supplied as the IServer argument.
 */
namespace Horizon.Client.Models.Factories;

using Contracts;
using Horizon.Client.Contracts;
using Prism.Ioc;

public class AuthenticationEndpointFactory(IContainerExtension container) : IAuthenticationEndpointFactory
{
    #region Implementation of IAuthenticationEndpointFactory

    public IAuthenticationEndpoint Create(IServer server)
    {
        return container.Resolve<IAuthenticationEndpoint>((typeof(IServer), server));
    }
        
    #endregion
}
