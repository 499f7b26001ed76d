/*
 * Creates timers from an interval; the returned ITimer exposes Start, Stop and Tick.
 */
namespace EvteTo.Horizon.Client.Contracts;

public interface ITimerService
{
  ITimer New(TimeSpan interval);
}
