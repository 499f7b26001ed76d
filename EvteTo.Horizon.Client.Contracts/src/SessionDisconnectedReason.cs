/*
 * Why a session disconnected; None, first and therefore 0, is the default value.
 */
namespace EvteTo.Horizon.Client.Contracts;

public enum SessionDisconnectedReason
{
  None,
  Reconnect,
  KeyloggerBlockingNotSatisfied,
  SendInputBlockingNotSatisfied,
}
