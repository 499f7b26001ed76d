/*
 * Tracks the state of the client's keylogger-protection service and raises StateChanged when that
 * state moves. TurnOn and TurnOff set the client's enable flag and enter a transitional state.
 * While transitional, a timer polls every half second, and UpdateState maps the client's
 * supported, enabled, service-status and self-protected readings onto a state. ChangeState
 * escalates a transition that lasts longer than five seconds and stops the timer once a settled
 * state is reached. Reading State also polls.
 */
using Horizon.Client.Contracts;
using Horizon.Client.SDK;

namespace Horizon.Client.Models.Services
{
	public class KeyloggerBlockingService : IKeyloggerBlockingService
	{
		/// <summary>
		/// Sets how many seconds TurningOn or TurningOff may persist before ChangeState escalates
		/// it.
		/// </summary>
		private const double TurningTimeout = 5.0;
		private const double UpdateInterval = 0.5;

		private readonly IHorizonClient client;
		private readonly IDateTimeService dateTimeService;
		private readonly ITimerService timerService;

		private ITimer? timer;

		/// <summary>
		/// True while StateChanged handlers run, so a handler that reads State does not re-enter
		/// ChangeState.
		/// </summary>
		private bool duringStateChangedEvent;
		private KeyloggerBlockingState currentState;
		/// <summary>
		/// Records when currentState was entered. It is null until the first change, so the first
		/// ChangeState call always raises StateChanged.
		/// </summary>
		private DateTime? currentStateMTime;

		public KeyloggerBlockingService(IHorizonClient client, IDateTimeService dateTimeService, ITimerService timerService)
		{
			this.client = client;
			this.dateTimeService = dateTimeService;
			this.timerService = timerService;
			this.duringStateChangedEvent = false;
		}

		private ITimer CreateTimer()
		{
			return timerService.CreateTimer((_) =>
			{
				UpdateState();
			}, null, TimeSpan.Zero, TimeSpan.FromSeconds(UpdateInterval));
		}

		public KeyloggerBlockingState State
		{
			get
			{
				UpdateState();
				return currentState;
			}
		}

		public event EventHandler? StateChanged;

		public void TurnOn()
		{
			client.HznProtectServiceEnabled = true;
			ChangeState(KeyloggerBlockingState.TurningOn);
		}

		public void TurnOff()
		{
			client.HznProtectServiceEnabled = false;
			ChangeState(KeyloggerBlockingState.TurningOff);
		}

		private void ChangeState(KeyloggerBlockingState state)
		{
			DateTime now = dateTimeService.Now;
			// Example: TurningOn entered at t=0 s and reported again at t=6 s gives 0+5 < 6, so
			// the state becomes Error; turning off escalates to TurningOffAndRestartNeeded
			// instead.
			if (currentStateMTime != null && state == KeyloggerBlockingState.TurningOn && currentState == KeyloggerBlockingState.TurningOn)
			{
				if (currentStateMTime.Value.AddSeconds(TurningTimeout) < now)
				{
					state = KeyloggerBlockingState.Error;
				}
			}
			if (currentStateMTime != null && state == KeyloggerBlockingState.TurningOff && currentState == KeyloggerBlockingState.TurningOff)
			{
				if (currentStateMTime.Value.AddSeconds(TurningTimeout) < now)
				{
					state = KeyloggerBlockingState.TurningOffAndRestartNeeded;
				}
			}

			// A transitional state gets a fresh polling timer on every call, while a settled state
			// stops polling.
			if (state == KeyloggerBlockingState.TurningOn ||
				state == KeyloggerBlockingState.TurningOff)
			{
				timer?.Dispose();
				timer = CreateTimer();
			}
			else
			{
				timer?.Dispose();
				timer = null;
			}

			// A repeat of the same state only refreshes the timer; the timestamp is kept so the
			// timeout counts from the first entry.
			if (currentStateMTime == null || currentState != state)
			{
				currentState = state;
				currentStateMTime = now;
				duringStateChangedEvent = true;
				StateChanged?.Invoke(this, EventArgs.Empty);
				duringStateChangedEvent = false;
			}
		}

		private void UpdateState()
		{
			if (duringStateChangedEvent)
			{
				return;
			}

			KeyloggerBlockingState state;
			if (client.HznProtectSupported == false)
			{
				state = KeyloggerBlockingState.Unsupported;
			}
			else
			{
				HorizonServiceStatus serviceStatus = client.HznProtectServiceStatus;
				bool enabled = client.HznProtectServiceEnabled;
				bool protected_Myself = client.HznProtectMyselfProtected;
				if (enabled == true)
				{
					if (serviceStatus == HorizonServiceStatus.Running)
					{
						// The service is running but the client is not self-protected, so a
						// restart is reported as needed.
						state = protected_Myself == true ? KeyloggerBlockingState.On : KeyloggerBlockingState.TurningOffAndRestartNeeded;
					}
					else if (serviceStatus == HorizonServiceStatus.StartPending)
					{
						state = KeyloggerBlockingState.TurningOn;
					}
					else
					{
						// Any other status while enabled, such as stopped or stop-pending, counts
						// as Error; the disabled branch mirrors this.
						state = KeyloggerBlockingState.Error;
					}
				}
				else
				{
					if (serviceStatus == HorizonServiceStatus.Stopped)
					{
						state = KeyloggerBlockingState.Off;
					}
					else if (serviceStatus == HorizonServiceStatus.StopPending)
					{
						state = KeyloggerBlockingState.TurningOff;
					}
					else
					{
						state = KeyloggerBlockingState.Error;
					}
				}
			}
			ChangeState(state);
		}
	}
}
