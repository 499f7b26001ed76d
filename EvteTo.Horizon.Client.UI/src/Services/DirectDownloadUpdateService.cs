/*
 * Runs the client update flow for direct-download packages, triggered by DirectDownloadUpdateEvent
 * rather than by automatic checks. Construction calls Startup, which hooks the updater's
 * checksum-mismatch and server-unreachable errors, drops the base CheckForAutoUpdateEvent
 * subscription and subscribes Update on the UI thread. Update copies the package URL and checksum
 * into the shared updater, shows the update view and starts a check. Shutdown detaches the
 * handlers and the subscription, and it runs when the update view closes or the secondary button
 * is chosen on the confirm dialog; after that, requests are not handled until Startup runs again.
 */
using System;
using System.Linq;
using System.Windows;
using Prism.Events;
using EvteTo.Horizon.Client.Contracts;
using EvteTo.Horizon.Client.Events;
using EvteTo.Horizon.Client.Infra;
using EvteTo.Horizon.Client.Infra.ServiceLocator;
using EvteTo.Horizon.Client.SDK;
using EvteTo.Horizon.Client.UI.Enums;
using EvteTo.Horizon.Client.UI.Properties;
using EvteTo.Horizon.Client.UI.Views;
using ModernWpf.Controls;

namespace EvteTo.Horizon.Client.UI.Services
{
    public class DirectDownloadUpdateService : AutoUpdateService, IDirectDownloadUpdateService
    {
        #region Private Member Variables

        /// <summary>
        /// Cached updater, created on first access to Updater and shared by Startup, Shutdown and
        /// Update.
        /// </summary>
        private HorizonClientUpdater mUpdater;
        /// <summary>
        /// Holds the DirectDownloadUpdateEvent subscription; it is null while the service is not
        /// subscribed.
        /// </summary>
        private SubscriptionToken checkForUpdateCancellationToken;
        /// <summary>
        /// True except while OnNewVersionDownloaded runs the base handler, so a view close during
        /// that call does not shut the service down.
        /// </summary>
        private bool shouldShutDownServiceOnViewClose;
        #endregion

        protected override bool ShouldSkipInitializationOfService => false;

        public override bool AutoCheckForUpdate => false;

        /// <summary>
        /// Constructor
        /// </summary>
        public DirectDownloadUpdateService(IApplication app,
                                 IContentDialogService contentDialogService,
                                 IEventAggregator eventAggregator,
                                 IClientService clientService,
                                 IServerService serverService)
                                 : base(app, contentDialogService, eventAggregator, clientService, serverService)

        {
            shouldShutDownServiceOnViewClose = true;
            // Startup runs in the constructor, so the service listens for update requests as soon
            // as it is created.
            Startup(null);
        }

        /// <summary>
        /// User initiated update of the client binaries for Direct Download Service
        /// </summary>
        private void Update(DirectDownloadUpdateEventArgs args)
        {
            // A visible update view means a flow is already running, so that view is brought
            // forward and the new args are ignored.
            var existingView = app.Current.Windows.OfType<AutoUpdateView>().FirstOrDefault(w => w.IsVisible);
            if (existingView != null)
            {
                existingView.Activate();
                return;
            }

            // The settings go onto the shared updater before the view is shown and the check
            // starts, so the check uses this package's URL and checksum.
            var directDownloadUpdater = Updater as HorizonDirectDownloadClientUpdater;
            directDownloadUpdater.UpdateUrl = args.ClientUpdateInfo.UpdateURL;
            directDownloadUpdater.PackageChecksum = args.ClientUpdateInfo.PackageChecksum;
            directDownloadUpdater.PackageChecksumType = args.ClientUpdateInfo.ChecksumType;
            ShowAutoUpdateView();
            CheckForUpdates();
        }

        public override void CheckForUpdates()
        {
            // Any pending automatic-update cancellation is cancelled and cleared first.
            autoUpdateCancellation?.Cancel();
            autoUpdateCancellation = null;
            // The check runs on the UI thread and this call waits for it, so the start event is
            // published only after Updater.CheckForUpdates returns.
            app.RunOnUIThread(() => Updater.CheckForUpdates(), waitForCompletion: true);
            eventAggregator.GetEvent<CheckForUpdatesStartEvent>().Publish();
        }

        protected override HorizonClientUpdater Updater
        {
            get
            {
                // On first access, the factory call is made, and then
                // HorizonClientUpdater.Current() is read and cached. The rest of the class casts
                // that result to HorizonDirectDownloadClientUpdater.
                if (mUpdater == null)
                {
                    // Create HorizonDirectDownloadClientUpdater
                    HorizonDirectDownloadClientUpdater.CreateHorizonDirectDownloadClientUpdaterInstance();
                    mUpdater = HorizonClientUpdater.Current();
                }
                return mUpdater;
            }
        }

        protected override void OnAutoUpdateViewClosed(object sender, EventArgs e)
        {
            logger.For().Info($"AutoUpdate View Closed. Checking if Shutdown of service is required");
            base.OnAutoUpdateViewClosed(sender, e);

            if (shouldShutDownServiceOnViewClose)
            {
                Shutdown();
            }
            else
            {
                logger.For().Info($"Service Shutdown Not Required");
            }
        }

        protected override async void OnNewVersionDownloaded()
        {
            logger.For().Info($"New Version Downloaded Event Received");
            // The flag is off only for the duration of the base call and is turned back on right
            // after it.
            shouldShutDownServiceOnViewClose = false;
            base.OnNewVersionDownloaded();
            shouldShutDownServiceOnViewClose = true;
        }

        protected override void ProcessAutoUpdateConfirmViewResult(ContentDialogResult result)
        {
            // A secondary result ends the service instead of going to the base handling.
            if (result == ContentDialogResult.Secondary)
            {
                Shutdown();
            }
            else
            {
                base.ProcessAutoUpdateConfirmViewResult(result);
            }
        }

        public override void Startup(string updateUrl = null)
        {
            logger.For().Info($"Starting Up Direct Download Update Service");
            base.Startup(updateUrl);

            HorizonDirectDownloadClientUpdater dirDownloadUpdater = Updater as HorizonDirectDownloadClientUpdater;
            dirDownloadUpdater.ChecksumMismatchError.Handler += ChecksumMismatchErrorHandler;
            dirDownloadUpdater.ServerUnreachableError.Handler += ServerUnreachableErrorHandler;

            // With this base subscription removed, DirectDownloadUpdateEvent is the only request
            // that starts checks through this service.
            if (checkForAutoUpdateToken != null)
            {
                eventAggregator.GetEvent<CheckForAutoUpdateEvent>().Unsubscribe(checkForAutoUpdateToken);
                checkForAutoUpdateToken = null;
            }

            checkForUpdateCancellationToken = eventAggregator.GetEvent<DirectDownloadUpdateEvent>().
                                                            Subscribe(Update, ThreadOption.UIThread);
        }

        public override void Shutdown()
        {
            logger.For().Info($"Shutting Down Direct Download Update Service");

            // The handlers are removed from the same cached updater they were added to in Startup.
            HorizonDirectDownloadClientUpdater dirDownloadUpdater = Updater as HorizonDirectDownloadClientUpdater;
            dirDownloadUpdater.ChecksumMismatchError.Handler -= ChecksumMismatchErrorHandler;
            dirDownloadUpdater.ServerUnreachableError.Handler -= ServerUnreachableErrorHandler;

            if (checkForUpdateCancellationToken != null)
            {
                eventAggregator.GetEvent<DirectDownloadUpdateEvent>().Unsubscribe(checkForUpdateCancellationToken);
                checkForUpdateCancellationToken = null;
            }

            base.Shutdown();
        }

        protected virtual async void ChecksumMismatchErrorHandler(bool result)
        {
            logger.For().Info($"Received Checksum Mismatch Event");
            // Any open update view is closed before the failure dialog is shown over the main
            // window.
            autoUpdateView?.Close();

            var downloadFailedView = new UpdateFailedView();
            if (downloadFailedView.DataContext is ViewModels.UpdateFailedViewModel viewModel)
            {
                viewModel.ErrorMessage = Resources.UpdateChecksumMismatch_Text;
            }

            await contentDialogService.ShowAsync(downloadFailedView, app.MainWindow, app.MainWindow).ConfigureAwait(true);
        }

        protected virtual async void ServerUnreachableErrorHandler(bool result)
        {
            logger.For().Info($"Received Update Server Not Reachable Event");
            autoUpdateView?.Close();

            var downloadFailedView = new UpdateFailedView();
            if (downloadFailedView.DataContext is ViewModels.UpdateFailedViewModel viewModel)
            {
                viewModel.ErrorMessage = Resources.UpdateServerUnreachable_Text;
            }

            await contentDialogService.ShowAsync(downloadFailedView, app.MainWindow, app.MainWindow).ConfigureAwait(true);
        }

        protected override void Dispose(bool disposing)
        {
            // The token is disposed once and only on explicit disposal; base.Dispose runs in every
            // case.
            if (!this.disposed)
            {
                if (disposing)
                {
                    checkForUpdateCancellationToken?.Dispose();
                    checkForUpdateCancellationToken = null;
                }
            }
            base.Dispose(disposing);
        }
    }
}
