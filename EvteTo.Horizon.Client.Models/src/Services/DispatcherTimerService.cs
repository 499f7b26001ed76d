/*
 * Supplies timers through ITimerService, each one backed by a WPF DispatcherTimer whose Tick the
 * adapter raises again; ticks run on the dispatcher of the thread that created the timer.
 */
using System;
using EvteTo.Horizon.Client.Contracts;

namespace EvteTo.Horizon.Client.Models.Services
{
	public class DispatcherTimerService : ITimerService
	{
		public ITimer New(TimeSpan interval) => new TimerAdapter(interval);
	}

	class TimerAdapter : ITimer
	{
		private readonly System.Windows.Threading.DispatcherTimer timer;

		public TimerAdapter(TimeSpan interval)
		{
			this.timer = new System.Windows.Threading.DispatcherTimer();
			this.timer.Interval = interval;
			// With no subscribers, a tick is ignored.
			this.timer.Tick += (sender, e) => this.Tick?.Invoke(sender, e);
		}

		public event EventHandler Tick;

		public void Start() => this.timer.Start();
		public void Stop() => this.timer.Stop();
	}
}
