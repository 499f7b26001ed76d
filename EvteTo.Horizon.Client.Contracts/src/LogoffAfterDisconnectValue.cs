/*
 * Named minute values: -1 immediately, 0 never, 1 the minimum.
 */
namespace EvteTo.Horizon.Client.Contracts;

public enum LogoffAfterDisconnectValue
{
  Immediately = -1,
  Never = 0,
  MinMinutes = 1,
}
