/*
 * Creates server objects from either a URI or a plain name.
 */
namespace EvteTo.Horizon.Client.Contracts;

public interface IServerFactory
{
  IServer Create(Uri uri);
  IServer Create(string name);
}
