/*
 * A startable, stoppable timer that raises Tick; ITimerService creates instances.
 */
namespace EvteTo.Horizon.Client.Contracts;

public interface ITimer
{
  event EventHandler Tick;

  void Start();
  void Stop();
}
