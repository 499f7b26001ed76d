/*
 * Creates system timers whose callbacks are posted onto the Avalonia UI thread instead of running
 * on the timer's thread.
 */
using Avalonia.Threading;

using Horizon.Client.Contracts;

namespace Horizon.Client.Models.Services
{
	public class DispatcherTimerService : ITimerService
	{
		public virtual ITimer CreateTimer(TimerCallback callback, object? state, TimeSpan dueTime, TimeSpan period)
		{
			TimerCallback extendedCallback = new(s => Dispatcher.UIThread.Post(() => callback.Invoke(s), default));
			return TimeProvider.System.CreateTimer(extendedCallback, state, dueTime, period);
		}
	}
}
