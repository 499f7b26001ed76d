/*
 * Declares one method, Create, turning an IServer into an IHorizonServer.
 */
using Horizon.Client.Contracts;
using Horizon.Client.SDK;

namespace Horizon.Client.Models.Contracts;

public interface IHorizonServerFactory
{
    IHorizonServer Create(IServer server);
}
