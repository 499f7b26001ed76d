/*
 * Drives background update checking, downloading and installing by turning an updater's callbacks
 * into aggregator events. Startup attaches the handlers and, when auto check is on, schedules
 * CheckForUpdates after a delay held by AutoUpdateCancellation. A connecting session cancels that
 * pending check, and the last disconnecting session schedules it again. Updater callbacks record
 * the check time and republish results as events, whose UI-thread subscribers move AutoUpdateState
 * and may notify the user once per version. Shutdown detaches the updater callbacks and aborts the
 * updater.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Horizon.Client.Assets;
using Horizon.Client.Contracts;
using Horizon.Client.Events;
using Horizon.Client.Extensions;
using Horizon.Client.SDK;
using Horizon.Client.Services;
using Microsoft.Extensions.Logging;
using Prism.Events;

namespace Horizon.Client.Models.Services;

public class AutoUpdateService : IAutoUpdateService, IDisposable
{
    /// <summary>
    /// Delay before the first automatic check and before a check rescheduled after sessions end;
    /// 30000 ms is logged as 30 seconds.
    /// </summary>
    private const int AutoCheckDelayMS = 30000;

    private readonly IEventAggregator eventAggregator;
    private readonly IHorizonClient client;
    private readonly ILogger logger;
    private readonly IGroupPolicies groupPolicies;
    private readonly IPreference preference;
    private readonly IHorizonClientUpdater updater;
    private readonly INotificationService notificationService;
    private bool disposed;
    /// <summary>
    /// Count of connected sessions, changed with Interlocked because the session handlers are
    /// subscribed without a thread option and so run on the publishing thread.
    /// </summary>
    private int activeSessionCount;
    /// <summary>
    /// Set only when a connecting session cancelled a pending check, so that the last disconnect
    /// knows to schedule a new one.
    /// </summary>
    private bool hasDeferredUpdateCheck;

    public AutoUpdateService(
        IEventAggregator eventAggregator,
        IHorizonClient client,
        IGroupPolicies groupPolicies,
        IPreference preference,
        ILoggerFactory loggerFactory,
        IHorizonClientUpdater updater,
        INotificationService notificationService)
    {
        this.logger = loggerFactory.GetLogger<AutoUpdateService>();
        this.groupPolicies = groupPolicies;
        this.preference = preference;
        this.eventAggregator = eventAggregator;
        this.client = client;
        this.updater = updater;
        this.notificationService = notificationService;
    }

    /// <summary>
    /// Token source for the pending delayed check, or null when none is scheduled. Startup and the
    /// disconnect handler create it, the connect handler and CheckForUpdates cancel it, and
    /// Shutdown and Dispose release it.
    /// </summary>
    public CancellationTokenSource AutoUpdateCancellation { get; private set; }

    /// <summary>
    /// True from a Startup that passed the policy check until Shutdown; CheckForUpdates returns
    /// early and deferred checks are not rescheduled while it is false.
    /// </summary>
    public bool IsRunning { get; private set; }

    /// <summary>
    /// Set from outside; while true, no notification is sent for an available or downloaded
    /// version.
    /// </summary>
    public bool IsViewActive { get; set; }

    public AutoUpdateState AutoUpdateState { get; set; }

    /// <summary>
    /// Uses the policy URL only when it is set and passes IsSecureUrl; otherwise it falls back to
    /// the built-in address.
    /// </summary>
    public string UpdateUrl => this.groupPolicies.AutoUpdateURL?.IsSecureUrl() == true ? this.groupPolicies.AutoUpdateURL : "https://softwareupdate.example/horizon-clients/";
    /// <summary>
    /// Off when policy forbids auto update. Otherwise the policy value wins when set, then the
    /// preference, and unset counts as on. Example: policy unset and preference false gives false;
    /// both unset gives true.
    /// </summary>
    public bool AutoCheckForUpdate => this.groupPolicies.AutoUpdateAllowed != false && (this.groupPolicies?.AutoCheckForUpdate ?? this.preference?.AutoCheckForUpdate) != false;
    /// <summary>
    /// Also requires auto check to be on; the background download setting is resolved the same way,
    /// policy first and then preference, with unset meaning on.
    /// </summary>
    public bool AutoDownloadForUpdates => this.groupPolicies.AutoUpdateAllowed != false && this.AutoCheckForUpdate && (this.groupPolicies?.DownloadUpdateInBackground ?? this.preference?.AutoDownloadForUpdates) != false;

    public string ProductBuild => HorizonPlatform.ProductBuild;

    public HorizonClientVersion NewVersion { get; set; }

    /// <summary>
    /// A null NewVersion makes the lifted comparison null, which is not greater than zero, so the
    /// result is false; an equal or older version also gives false.
    /// </summary>
    public bool HasNewVersion => this.NewVersion?.CompareTo(HorizonPlatform.ProductBuild) > 0;

    public void Startup()
    {
        // Returning here leaves IsRunning false and attaches no handlers, so nothing in this
        // service runs an update.
        if (this.groupPolicies.AutoUpdateAllowed == false)
        {
            return;
        }

        this.IsRunning = true;
        this.updater.NewVersionDetected += this.NewVersionDetectedHandler;
        this.updater.NewVersionNotFound += this.NewVersionNotFoundHandler;
        this.updater.UpdateProgress += this.UpdateProgressHandler;
        this.updater.DownloadResult += this.DownloadResultHandler;
        this.updater.InstallResult += this.InstallResultHandler;
        // The available and downloaded events are handled on the UI thread because they change
        // AutoUpdateState and send notifications.
        this.eventAggregator.GetEvent<NewVersionAvailableEvent>().Subscribe(this.OnNewVersionAvailable, ThreadOption.UIThread);
        this.eventAggregator.GetEvent<NewVersionDownloadedEvent>().Subscribe(this.OnNewVersionDownloaded, ThreadOption.UIThread);
        this.eventAggregator.GetEvent<SessionConnectedEvent>().Subscribe(this.OnSessionConnected);
        this.eventAggregator.GetEvent<SessionDisconnectedEvent>().Subscribe(this.OnSessionDisconnected);

        if (this.AutoCheckForUpdate)
        {
            this.logger.For().Info("Scheduled a task to check update that will run in {delay} seconds.", AutoCheckDelayMS / 1000);
            this.AutoUpdateCancellation = new CancellationTokenSource();
            // Cancelling the token before the delay ends skips the continuation, which is how a
            // connecting session defers this first check.
            Task.Delay(AutoCheckDelayMS, this.AutoUpdateCancellation.Token).ContinueWith(task => this.CheckForUpdates(), TaskContinuationOptions.NotOnCanceled);
        }
    }

    public void Shutdown()
    {
        // Cleared first so that a scheduled CheckForUpdates that still fires returns without
        // connecting.
        this.IsRunning = false;
        this.logger.For().Info("The auto update is about to shutdown...");
        this.AutoUpdateCancellation?.Dispose();
        this.AutoUpdateCancellation = null;
        this.updater.NewVersionDetected -= this.NewVersionDetectedHandler;
        this.updater.NewVersionNotFound -= this.NewVersionNotFoundHandler;
        this.updater.UpdateProgress -= this.UpdateProgressHandler;
        this.updater.DownloadResult -= this.DownloadResultHandler;
        this.updater.InstallResult -= this.InstallResultHandler;
        this.updater.Abort();
    }

    /// <summary>
    /// Runs for NewVersionAvailableEvent, which NewVersionDetectedHandler publishes only for a
    /// version newer than the running build. With auto download on, the state is left unchanged and
    /// the outcome arrives later through DownloadResultHandler.
    /// </summary>
    public void OnNewVersionAvailable(HorizonClientVersion newVersion)
    {
        // Perform automatic download if Auto Download is enabled
        if (this.AutoDownloadForUpdates)
        {
            this.logger.For().Info("Start auto download updates");
            this.Download();
            return;
        }

        // Handle Auto Download not enabled
        this.AutoUpdateState = AutoUpdateState.WaitForDownload;

        // Send notification only if Auto Check is enabled, version has not been already announced and app not focused
        if (this.AutoCheckForUpdate && !this.IsViewActive && newVersion.CompareTo(this.preference.AutoUpdateNotifiedVersion) != 0)
        {
            this.logger.For().Info("Send notification for new version");
            this.notificationService.SendNotification(Resources.AutoUpdateAvailableNotificationTitle_Text, Resources.AutoUpdateAvailableNotificationMessage_Text, NotificationHandlerAutoUpdate.BuildAction("available"));
            // Stores the announced version so the same version is skipped next time;
            // OnNewVersionDownloaded compares against this value too, so a version announced here
            // is not announced again when it finishes downloading.
            this.preference.AutoUpdateNotifiedVersion = newVersion.GetFormattedVersion();
        }
    }

    /// <summary>
    /// Precondition: NewVersion must be set, normally by NewVersionDetectedHandler before the
    /// download, because the comparison below dereferences it.
    /// </summary>
    public void OnNewVersionDownloaded()
    {
        // Handle Download finish
        this.AutoUpdateState = AutoUpdateState.WaitForInstall;

        // Send notification only if version has not been already announced and app not focused
        if (!this.IsViewActive && this.NewVersion.CompareTo(this.preference.AutoUpdateNotifiedVersion) != 0)
        {
            this.logger.For().Info("Send notification for new version downloaded");
            this.notificationService.SendNotification(Resources.AutoUpdateDownloadedNotificationTitle_Text, Resources.AutoUpdateDownloadedNotificationMessage_Text, NotificationHandlerAutoUpdate.BuildAction("downloaded"));
            this.preference.AutoUpdateNotifiedVersion = this.NewVersion.GetFormattedVersion();
        }
    }

    public void SaveLastCheckTime()
    {
        var now = DateTime.Now;
        // Stored as text in the current culture's short date and short time formats.
        this.preference.AutoUpdateLastCheckTime = now.ToShortDateString() + " " + now.ToShortTimeString();
    }

    private void OnSessionConnected(ISession session)
    {
        // Counted even when no check is pending, so that the matching decrement stays balanced.
        Interlocked.Increment(ref this.activeSessionCount);

        // Read once into a local so that the null test and the cancelled test see the same
        // instance.
        var cancellation = this.AutoUpdateCancellation;
        if (cancellation is not null && !cancellation.IsCancellationRequested)
        {
            this.logger.For().Debug("Deferring auto-update check while session is active.");
            this.AutoUpdateCancellation.Cancel();
            this.AutoUpdateCancellation.Dispose();
            this.AutoUpdateCancellation = null;
            // Only cancelling a pending check marks a deferral; if no check was scheduled, a
            // disconnect will not create one.
            this.hasDeferredUpdateCheck = true;
        }
    }

    private void OnSessionDisconnected(SessionDisconnectedEventArgs args)
    {
        // Reschedules only when the count reaches zero or below and a check was deferred. Example:
        // two sessions connect during the delay; the first disconnect leaves 1 and does nothing,
        // and the second reaches 0 and reschedules.
        if (Interlocked.Decrement(ref this.activeSessionCount) <= 0 && this.hasDeferredUpdateCheck)
        {
            this.hasDeferredUpdateCheck = false;
            // Resets the count to zero in case more disconnects than connects were seen.
            Interlocked.Exchange(ref this.activeSessionCount, 0);

            if (this.IsRunning && this.AutoCheckForUpdate)
            {
                this.logger.For().Info("Rescheduling deferred auto-update check after session ended.");
                this.AutoUpdateCancellation = new CancellationTokenSource();
                // Unlike the check scheduled in Startup, this continuation runs only when the
                // delay ran to completion, and it is queued on the default scheduler.
                Task.Delay(AutoCheckDelayMS, this.AutoUpdateCancellation.Token).ContinueWith(
                    _ => this.CheckForUpdates(),
                    CancellationToken.None,
                    TaskContinuationOptions.OnlyOnRanToCompletion,
                    TaskScheduler.Default);
            }
        }
    }

    /// <summary>
    /// Updater callback. It records the check time and publishes available only for a version newer
    /// than the running build; an equal or older version is published as not found.
    /// </summary>
    public void NewVersionDetectedHandler(HorizonClientVersion newVersion)
    {
        this.SaveLastCheckTime();
        this.NewVersion = newVersion;
        if (this.HasNewVersion)
        {
            this.eventAggregator.GetEvent<NewVersionAvailableEvent>().Publish(this.NewVersion);
        }
        else
        {
            this.eventAggregator.GetEvent<NewVersionNotFoundEvent>().Publish();
        }
    }

    public void NewVersionNotFoundHandler()
    {
        this.SaveLastCheckTime();
        this.eventAggregator.GetEvent<NewVersionNotFoundEvent>().Publish();
    }

    /// <summary>
    /// Forwards the updater's current action and progress value as the progress event payload.
    /// </summary>
    public void UpdateProgressHandler(IHorizonClientUpdateTask progress) => this.eventAggregator.GetEvent<AutoUpdateProgressEvent>().Publish(new()
    {
        Action = progress.Action,
        Percent = progress.Progress,
    });

    /// <summary>
    /// On success, NewVersionDownloadedEvent leads to OnNewVersionDownloaded on the UI thread.
    /// </summary>
    public void DownloadResultHandler(bool result)
    {
        if (result)
        {
            this.eventAggregator.GetEvent<NewVersionDownloadedEvent>().Publish();
        }
        else
        {
            this.eventAggregator.GetEvent<NewVersionDownloadFailedEvent>().Publish();
        }
    }

    public void InstallResultHandler(bool result)
    {
        if (result)
        {
            this.eventAggregator.GetEvent<NewVersionInstalledEvent>().Publish();
        }
        else
        {
            this.eventAggregator.GetEvent<NewVersionInstallFailedEvent>().Publish();
        }
    }

    /// <summary>
    /// Cancels any pending delayed check so that a manual call is not followed by a second check
    /// when the delay ends.
    /// </summary>
    public void CheckForUpdates()
    {
        this.logger.For().Info("Checking for updates...");
        this.AutoUpdateCancellation?.Cancel();
        this.AutoUpdateCancellation = null;

        if (!this.IsRunning)
        {
            return;
        }

        // Connecting to the update URL starts the check; results come back through the updater
        // callbacks attached in Startup.
        this.updater.Connect(this.UpdateUrl);

        // Trigger the manual schedule
        this.eventAggregator.GetEvent<CheckForUpdatesStartEvent>().Publish();
    }

    public void Download()
    {
        this.updater.Download();
    }

    public void Install()
    {
        this.updater.Install(this.preference.InstallPath);
    }

    public void Abort()
    {
        this.updater.Abort();
    }

    /// <summary>
    /// Empty string when no version has been detected.
    /// </summary>
    public string GetFormattedVersion() => this.NewVersion?.GetFormattedVersion() ?? string.Empty;

    /// <summary>
    /// Releases only the token source; repeated calls are ignored through the disposed flag.
    /// </summary>
    protected virtual void Dispose(bool disposing)
    {
        if (!this.disposed)
        {
            if (disposing)
            {
                this.AutoUpdateCancellation?.Dispose();
                this.AutoUpdateCancellation = null;
            }

            this.disposed = true;
        }
    }

    public void Dispose()
    {
        // Do not change this code. Put cleanup code in 'Dispose(bool disposing)' method
        this.Dispose(disposing: true);
        GC.SuppressFinalize(this);
    }
}
