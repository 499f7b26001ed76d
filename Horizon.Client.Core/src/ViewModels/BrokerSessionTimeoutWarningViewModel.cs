/*
 * Runs a countdown dialog that warns that the broker session will time out. When it opens, it
 * reads the warning time in seconds and the message from the dialog parameters. When the time is
 * above one second, it starts a one-second timer through the timer service. Each tick lowers the
 * remaining time and refreshes the displayed text, and at zero the timer is disposed and the
 * dialog asks to close with Primary. Closing the dialog by any other route also disposes the
 * timer.
 */
using System;
using System.Windows.Input;

using Horizon.Client.Assets;
using Horizon.Client.Contracts;
using Horizon.Client.Extensions;
using Horizon.Client.UI;

using Prism.Mvvm;

using IDialogParameters = Prism.Services.Dialogs.IDialogParameters;
using SystemTimer = System.Threading.ITimer;
using SystemTimerCallback = System.Threading.TimerCallback;

namespace Horizon.Client.ViewModels;

public class BrokerSessionTimeoutWarningViewModel : BindableBase, IDialogAware
{
    public BrokerSessionTimeoutWarningViewModel(ITimerService timerService)
    {
        this.timerService = timerService;
    }

    #region [Fields]

    private int warningTime;

    private string warningMessage;

    private TimeSpan remainingTime;

    private SystemTimer warningTimer;

    private ITimerService timerService;

    private ICommand dialogClosedCommand;

    #endregion


    #region [Properties]

    public string WarningMessage => warningMessage;

    /// <summary>
    /// Formatted again on each read, so the notification raised on each tick is what updates the
    /// displayed countdown.
    /// </summary>
    public string TimeoutRemainingTime => string.Format(
        Resources.TimeRemaining_Format,
        remainingTime.ToLocalizedString());
        
    #endregion


    #region [Public]
    public bool CanCloseDialog() => true;

    /// <summary>
    /// This stops further ticks when the dialog closes before the countdown ends, for example when
    /// the user dismisses it.
    /// </summary>
    public void OnDialogClosed(DialogResult result)
    {
        warningTimer?.Dispose();
        warningTimer = null;
    }

    public void OnDialogOpened(IDialogParameters parameters)
    {
        warningTime = parameters.GetValue<int>("WarningTime");
        warningMessage = parameters.GetValue<string>("WarningMessage");

        RaisePropertyChanged(nameof(WarningMessage));

        // For 0 or 1 the dialog only shows the message: no countdown runs and it never closes by
        // itself.
        if (warningTime > 1)
        {
            remainingTime = TimeSpan.FromSeconds(warningTime);
            RaisePropertyChanged(nameof(TimeoutRemainingTime));

            var interval = TimeSpan.FromSeconds(1);
            // A due time of zero fires the first tick at once. For example, WarningTime 30 shows
            // 30 seconds, then 29 immediately, and reaches 0 after 29 more ticks, about 29 seconds
            // after opening.
            warningTimer = timerService.CreateTimer(
                new SystemTimerCallback(state =>
                {
                    remainingTime -= interval;

                    RaisePropertyChanged(nameof(TimeoutRemainingTime));

                    // Using <= rather than == still closes the dialog if the remaining time steps
                    // past zero.
                    if (remainingTime.TotalSeconds <= 0)
                    {
                        this.warningTimer?.Dispose();
                        this.warningTimer = null;

                        RequestClose?.Invoke(DialogResult.Primary);
                    }                    
                }),
                warningTimer,
                TimeSpan.Zero,
                interval);            
        }        
    }

    public event Action<DialogResult> RequestClose;
    #endregion
}
