/*
 * Drives the client's update checks and update UI by bridging an updater object to Prism events
 * and WPF windows. Startup subscribes the updater callbacks and the UI-thread events, picks the
 * update URL and locale, and may schedule a first check after a delay; Shutdown detaches the
 * updater handlers and closes the update window. The updater's results are republished as events:
 * a detected version fills NewVersion, may pop up the update window, and a finished download leads
 * to a confirmation dialog that can install the update and shut down the server service. Group
 * policies take precedence over user preferences when deciding whether checks run and whether the
 * update window pops up.
 */
#nullable disable

using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using Microsoft.Extensions.Logging;
using ModernWpf.Controls;
using Prism.Events;
using EvteTo.Horizon.Client.Contracts;
using EvteTo.Horizon.Client.Contracts.Preferences;
using EvteTo.Horizon.Client.Events;
using EvteTo.Horizon.Client.Extensions;
using EvteTo.Horizon.Client.Infra;
using EvteTo.Horizon.Client.SDK;
using EvteTo.Horizon.Client.SdkExtensions;
using EvteTo.Horizon.Client.UI.Properties;
using EvteTo.Horizon.Client.UI.Views;

namespace EvteTo.Horizon.Client.UI.Services;

public class AutoUpdateService : IAutoUpdateService, IDisposable
{
    /// <summary>
    /// Delay between Startup and the first automatic check; 30000 ms is logged as 30 seconds.
    /// </summary>
    protected const int AutoCheckDelayMS = 30000; // 30 seconds

    // We use some internal fields rather than public properties.
    protected readonly IApplication app;
    protected readonly IEventAggregator eventAggregator;
    private readonly IClientService clientService;
    private readonly IServerService serverService;
    protected readonly IContentDialogService contentDialogService;
    protected ILogger logger;
    private IGroupPolicies groupPolicies;
    private IPreference preference;
    /// <summary>
    /// Cancels the delayed first check; CheckForUpdates cancels it, so a check started earlier
    /// replaces the scheduled one.
    /// </summary>
    protected CancellationTokenSource autoUpdateCancellation;
    protected SubscriptionToken checkForAutoUpdateToken;
    protected AutoUpdateView autoUpdateView;
    protected bool disposed;
    /// <summary>
    /// Set by Startup and cleared by Shutdown; CheckForUpdates does nothing while it is false,
    /// including when a delayed check fires after shutdown.
    /// </summary>
    private bool isRunning;
    /// <summary>
    /// One-shot flag: the next CheckForUpdates call clears it and returns without checking.
    /// </summary>
    private bool shouldSkipCurrentCheckForUpdates;

    public AutoUpdateService(
        IApplication app,
        IContentDialogService contentDialogService,
        IEventAggregator eventAggregator,
        IClientService clientService,
        IServerService serverService)
    {
        this.app = app;
        this.logger = app.GetLogger<AutoUpdateService>();
        this.groupPolicies = app.Policies;
        this.preference = app.Preference;
        this.contentDialogService = contentDialogService;
        this.eventAggregator = eventAggregator;
        this.clientService = clientService;
        this.serverService = serverService;
        this.shouldSkipCurrentCheckForUpdates = false;
    }

    public virtual bool AutoCheckForUpdate
    {
        // A policy AutoUpdateAllowed of false disables the check; otherwise the policy
        // AutoCheckForUpdate setting wins, then the preference, then true. With no policies set
        // and the preference false, the result is false.
        get => (groupPolicies.AutoUpdateAllowed ?? true) && (groupPolicies?.AutoCheckForUpdate ?? preference?.AutoCheckForUpdate ?? true);
    }

    public bool AutoUpdateMessagePopUp
    {
        // A policy value of true or false decides the result outright; only when the policy is
        // unset does the preference count, and an unset preference gives false.
        get => (groupPolicies?.AutoUpdateMessagePopUp ?? false) || (!groupPolicies?.AutoUpdateMessagePopUp.HasValue ?? true) && (preference?.AutoUpdateMessagePopUp ?? false);
    }

    public string ProductBuild
    {
        // Turns a build such as "8.6.0(12345)" into "8.6.0-12345", the dash-separated form
        // NewVersionInfo.CompareTo splits on.
        get => this.clientService.ProductBuild.Replace("(", "-").Replace(")", "");
    }

    public INewVersionInfo NewVersion { get; set; }

    /// <summary>
    /// Updater handlers are added in Startup and removed in Shutdown on the object returned here.
    /// </summary>
    protected virtual HorizonClientUpdater Updater => HorizonClientUpdater.Current();

    protected virtual bool ShouldSkipInitializationOfService
    {
        get
        {
            // Only an explicit false blocks startup; an unset policy lets the service start.
            return this.groupPolicies.AutoUpdateAllowed == false; // Do not call the NewVersion at all
        }
    }

    /// <summary>
    /// When startup is skipped, no handlers or events are wired and isRunning stays false, so
    /// CheckForUpdates returns early.
    /// </summary>
    public virtual void Startup(string updateUrl = null)
    {
        if (this.ShouldSkipInitializationOfService)
        {
            return;
        }

        this.isRunning = true;

        this.Updater.NewVersionDetected.Handler += NewVersionDetectedHandler;
        this.Updater.NewVersionNotFound.Handler += NewVersionNotFoundHandler;
        this.Updater.UpdateProgress.Handler += UpdateProgressHandler;
        this.Updater.DownloadResult.Handler += DownloadResultHandler;

        this.checkForAutoUpdateToken = this.eventAggregator.GetEvent<CheckForAutoUpdateEvent>().Subscribe(this.OnCheckForUpdates, ThreadOption.UIThread);

        this.eventAggregator.GetEvent<NewVersionAvailableEvent>().Subscribe(this.OnNewVersionAvailable, ThreadOption.UIThread);
        this.eventAggregator.GetEvent<NewVersionDownloadedEvent>().Subscribe(this.OnNewVersionDownloaded, ThreadOption.UIThread);

        // Only a secure URL replaces the updater's URL; a null URL is left out quietly, while any
        // other rejected URL is logged.
        if (updateUrl.IsSecureUrl())
        {
            this.Updater.UpdateUrl = updateUrl;
        }
        else if (updateUrl != null)
        {
            this.logger.For().Error("Invalid updating url: {Url}", updateUrl);
        }

        // The purpose of calling |Init| is to decide the locale which will be used to query the New Version.
        this.Updater.Init(this.ToUpdaterLocale(this.app.LanguageName));

        if (this.AutoCheckForUpdate)
        {
            this.logger.For().Info("Scheduled a task to check update that will run in {delay} seconds.", AutoCheckDelayMS / 1000);
            this.autoUpdateCancellation = new CancellationTokenSource();
            // OnlyOnRanToCompletion means the check runs only if the delay completes without being
            // cancelled; CheckForUpdates cancelling the source stops a pending scheduled check.
            Task.Delay(AutoCheckDelayMS, this.autoUpdateCancellation.Token)
                        .ContinueWith(task => this.CheckForUpdates(), TaskContinuationOptions.OnlyOnRanToCompletion);
        }
    }

    /// <summary>
    /// Shutdown disposes the cancellation source without cancelling it, so a pending delayed check
    /// may still fire, but it then returns because isRunning is false.
    /// </summary>
    public virtual void Shutdown()
    {
        this.isRunning = false;
        this.logger.For().Info("The auto update is about to shutdown...");

        this.autoUpdateCancellation?.Dispose();
        this.autoUpdateCancellation = null;

        this.checkForAutoUpdateToken?.Dispose();
        this.checkForAutoUpdateToken = null;

        this.Updater.NewVersionDetected.Handler -= NewVersionDetectedHandler;
        this.Updater.NewVersionNotFound.Handler -= NewVersionNotFoundHandler;
        this.Updater.UpdateProgress.Handler -= UpdateProgressHandler;
        this.Updater.DownloadResult.Handler -= DownloadResultHandler;

        this.Updater?.Abort();
        this.Updater?.Exit();

        this.autoUpdateView?.Close();
        this.autoUpdateView = null;
    }

    /// <summary>
    /// A single window is created and reused; its Closed handler clears the field, so the next call
    /// builds a new window.
    /// </summary>
    protected void ShowAutoUpdateView()
    {
        if (this.autoUpdateView == null)
        {
            this.autoUpdateView = new AutoUpdateView
            {
                Owner = this.app.MainWindow,
            };
            this.autoUpdateView.Closed += this.OnAutoUpdateViewClosed;
        }

        if (this.autoUpdateView != null)
        {
            this.autoUpdateView.ShowActivated = true;
            this.autoUpdateView.Show();
        }
    }

    protected virtual void OnAutoUpdateViewClosed(object sender, EventArgs e)
    {
        this.autoUpdateView = null;
    }

    protected void OnCheckForUpdates()
    {
        // Check if an AutoUpdate window is opened.
        AutoUpdateView autoUpdateViewExisted = this.app.Current.Windows.OfType<AutoUpdateView>().FirstOrDefault(w => w.IsVisible == true);
        if (autoUpdateViewExisted != null)
        {
            autoUpdateViewExisted.Activate();
        }
        else
        {
            if (this.autoUpdateView == null)
            {
                this.ShowAutoUpdateView();
                // Opening the window starts a check only when automatic checks are allowed and no
                // version has been found yet.
                if (this.AutoCheckForUpdate && this.NewVersion == null)
                {
                    // The first check is to detect if new version available
                    this.CheckForUpdates();
                }
            }
        }
    }

    /// <summary>
    /// Works from the stored NewVersion rather than the argument; both refer to the same object
    /// when the event comes from NewVersionDetectedHandler.
    /// </summary>
    protected void OnNewVersionAvailable(INewVersionInfo version)
    {
        if (this.AutoUpdateMessagePopUp)
        {
            // The window pops up only when pop-ups are allowed, the version is not the one the
            // user skipped, it is newer than ProductBuild, and the parametric type is None. With a
            // null NewVersion the null comparison is not greater than zero, so nothing is shown.
            if (this.NewVersion?.CompareTo(this.preference.SkippedVersion) != 0)
            {
                if (this.NewVersion?.CompareTo(this.ProductBuild) > 0)
                {
                    var paramType = this.app.ParametricType;
                    if (paramType == ParametricType.None)
                    {
                        this.ShowAutoUpdateView();
                    }
                }
            }
        }
    }

    /// <summary>
    /// The update window is closed before the install confirmation dialog is shown over the main
    /// window.
    /// </summary>
    protected virtual async void OnNewVersionDownloaded()
    {
        this.autoUpdateView?.Close();
        var result = await this.contentDialogService.ShowAsync(
            new AutoUpdateConfirmView(),
            this.app.MainWindow,
            this.app.MainWindow,
            false,
            true).ConfigureAwait(true);

        this.ProcessAutoUpdateConfirmViewResult(result);
    }

    protected virtual void ProcessAutoUpdateConfirmViewResult(ContentDialogResult result)
    {
        // Only the primary button installs; the installer is started before the server service is
        // shut down.
        if (result == ContentDialogResult.Primary)
        {
            // OnNewVersionShutdown
            this.Install();
            this.serverService.Shutdown(true);
        }
    }

    protected string ToUpdaterLocale(string locale)
    {
        // Supported regional locales map to their two-letter language, so "fr-FR" gives "fr";
        // Chinese keeps its region with an underscore, as "zh_cn", and any other locale falls back
        // to "en".
        if (new[] { "en-us", "de-de", "es-es", "fr-fr", "ja-jp", "ko-kr", "pt-br" }.Any(s => s.CompareNoCase(locale) == 0))
        {
            return locale[..2];
        }

        if (locale.CompareNoCase("zh-cn") == 0)
        {
            return "zh_cn";
        }

        if (locale.CompareNoCase("zh-tw") == 0)
        {
            return "zh_tw";
        }

        return "en";
    }

    protected void NewVersionDetectedHandler(HorizonClientNewVersion version)
    {
        // The updater's version data is copied into NewVersion, which is then published for
        // OnNewVersionAvailable and other subscribers.
        this.NewVersion = new NewVersionInfo
        {
            ProductName = version.ProductName,
            MarketVersion = version.MarketVersion,
            BuildVersion = version.BuildVersion,
            BuildNumber = version.BuildNumber,
            WhatIsNew = version.WhatIsNew,
            LearnMoreLink = version.LearnMoreLink,
        };
        this.eventAggregator.GetEvent<NewVersionAvailableEvent>().Publish(this.NewVersion);
    }

    protected virtual void NewVersionNotFoundHandler(bool result)
    {
       this.eventAggregator.GetEvent<NewVersionNotFoundEvent>().Publish();
    }

    protected void UpdateProgressHandler(HorizonClientUpdateTask progress)
    {
        this.eventAggregator.GetEvent<AutoUpdateProgressEvent>()
            .Publish(new AutoUpdateProgressEventArgs
            {
                Action = progress.Action.ToAutoUpdateAction(), Percent = progress.Progress,
            });
    }

    protected void DownloadResultHandler(bool result)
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

    public virtual void CheckForUpdates()
    {
        // Clearing the flag here makes the skip apply to exactly one call, such as the delayed
        // scheduled check.
        if (this.shouldSkipCurrentCheckForUpdates)
        {
            this.shouldSkipCurrentCheckForUpdates = false;
            return; // skip this time
        }

        this.autoUpdateCancellation?.Cancel();
        this.autoUpdateCancellation = null;

        // Only a policy URL that is set and not secure stops the check; a null policy URL gives
        // null, which does not equal false, so the check goes on.
        if (this.groupPolicies.AutoUpdateURL?.IsSecureUrl() == false)
        {
            return; // nothing to update at all.
        }

        if (!this.isRunning)
        {
            // Once the service is shut down, it should not call the check any more.
            return;
        }

        // The updater call is run on the UI thread, and the start event is published after it has
        // been queued.
        this.app.RunOnUIThread(() => this.Updater.CheckForUpdates(), true);
        this.eventAggregator.GetEvent<CheckForUpdatesStartEvent>().Publish();
    }

    public void Download()
    {
        this.Updater?.Download();
    }

    public void Install()
    {
        this.Updater?.Install();
    }

    public void Abort()
    {
        this.Updater?.Abort();
    }

    public string GetFormattedVersion()
    {
        return this.Updater?.GetFormattedVersion();
    }

    /// <summary>
    /// Disposing releases only the cancellation source; it does not unsubscribe handlers or close
    /// the window, which is left to Shutdown.
    /// </summary>
    protected virtual void Dispose(bool disposing)
    {
        if (!this.disposed)
        {
            if (disposing)
            {
                this.autoUpdateCancellation?.Dispose();
                this.autoUpdateCancellation = null;
            }

            this.disposed = true;
        }
    }

    public void Dispose()
    {
        this.Dispose(true);
        GC.SuppressFinalize(this);
    }

    public void SkipCurrentAutoUpdateCheck()
    {
        this.shouldSkipCurrentCheckForUpdates = true;
    }

    public void CloseAutoUpdateWindow()
    {
        this.autoUpdateView?.Close();
        this.autoUpdateView = null;
    }
}

public class NewVersionInfo : INewVersionInfo
{
    public string ProductName { get; set; }

    public string MarketVersion { get; set; }

    public string BuildVersion { get; set; }

    public string BuildNumber { get; set; }

    public string WhatIsNew { get; set; }

    public string LearnMoreLink { get; set; }

    /**
     * @param   another   The filtered buildVersion extracted from view client product version string, e.g. 2203-8.6.0
     * @returns 0 same version, 1 more later version, -1 more earlier version
     */
    public int CompareTo(string another)
    {
        if (string.IsNullOrWhiteSpace(another))
        {
            return string.IsNullOrWhiteSpace(this.BuildVersion) && string.IsNullOrWhiteSpace(this.BuildNumber) ? 0 : 1;
        }

        if (string.IsNullOrWhiteSpace(this.BuildVersion) && string.IsNullOrWhiteSpace(this.BuildNumber))
        {
            return -1;
        }

        var seps = new[] { '-', '.', ' ' };
        // BuildVersion and BuildNumber are joined and split on '-', '.' and ' ', so "2203-8.6.0"
        // with "12345" becomes [2203, 8, 6, 0, 12345].
        var selfParts = (this.BuildVersion + "-" + this.BuildNumber).Split(seps, StringSplitOptions.RemoveEmptyEntries);
        var anotherParts = another.Split(seps, StringSplitOptions.RemoveEmptyEntries);
        // A different number of parts decides the result by length alone, before any values are
        // compared.
        if (selfParts.Length > anotherParts.Length)
        {
            return 1;
        }
        else if (selfParts.Length < anotherParts.Length)
        {
            return -1;
        }

        // Parts are compared numerically from left to right and the first difference decides;
        // against "2203-8.6.0-12000" the example above differs only in the last part, 12345 >
        // 12000, so the result is 1.
        for (var i = 0; i < selfParts.Length; i++)
        {
            // A part of this version that is not a number makes it compare as earlier; a
            // non-numeric part in the other version makes this one compare as later.
            if (!long.TryParse(selfParts[i], out var selfNumber))
            {
                return -1;
            }

            if (!long.TryParse(anotherParts[i], out var anotherNumber))
            {
                return 1;
            }

            if (selfNumber > anotherNumber)
            {
                return 1;
            }
            else if (selfNumber < anotherNumber)
            {
                return -1;
            }
        }

        return 0;
    }
}
