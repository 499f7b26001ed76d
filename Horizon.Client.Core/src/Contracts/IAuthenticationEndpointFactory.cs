namespace Horizon.Client.Contracts
{
   /// <summary>
   /// Creates the authentication endpoint of a server.
   /// </summary>
   public interface IAuthenticationEndpointFactory
   {
      IAuthenticationEndpoint Create(IServer server);
   }
}
