/*
 * Pairs a server URI with the parameters that accompany a connection.
 */
namespace EvteTo.Horizon.Client.Contracts;

public interface IServerConnectionRequest
{
  Uri Uri { get; }
  IParameters Parameters { get; }
}
