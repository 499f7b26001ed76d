/*
 * Keylogger blocking states, including transitional and restart-needed ones, plus Unsupported and
 * Error.
 */
namespace EvteTo.Horizon.Client.Contracts;

public enum KeyloggerBlockingState
{
  Unsupported,
  On,
  Off,
  TurningOn,
  TurningOff,
  OnButRestartNeeded,
  TurningOffAndRestartNeeded,
  Error
}
