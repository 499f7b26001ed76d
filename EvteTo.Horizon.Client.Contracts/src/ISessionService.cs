/*
 * Receives session notifications; only SessionDisconnected carries an error string.
 */
namespace EvteTo.Horizon.Client.Contracts;

public interface ISessionService
{
  void SessionConnecting(ISession session);

  void SessionLoading(ISession session);

  void SessionConnected(ISession session);

  void SessionDisconnected(ISession session, string error);
}
