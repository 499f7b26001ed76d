/*
 * Drives a helper page that shows the state of the keylogger blocking service. OnNavigatedTo takes
 * the application, region and server from the navigation parameters. When the app has no
 * parametric type, it also pauses that region's navigation and shows the client. It then reads the
 * state once and subscribes to StateChanged. Each state maps to a title, a detail text, a
 * notification title and the visibility of the progress bar and the restart button. Back resumes
 * navigation and returns to the server home, and Restart asks the client to restart. On leaving,
 * the page unsubscribes, and for parametric launches it sends the state as a notification instead.
 */
using Prism.Commands;
using Prism.Events;
using Prism.Mvvm;
using Prism.Regions;
using EvteTo.Horizon.Client.Contracts;
using EvteTo.Horizon.Client.Contracts.Preferences;
using EvteTo.Horizon.Client.Events;
using EvteTo.Horizon.Client.UI.Contracts;
using EvteTo.Horizon.Client.UI.Properties;

namespace EvteTo.Horizon.Client.UI.ViewModels
{
    internal class KeyloggerBlockingHelperViewModel : BindableBase, INavigationAware
    {
        private readonly IEventAggregator eventAggregator;
        private readonly IGroupPolicies groupPolicies;
        private readonly IKeyloggerBlockingService keyloggerBlockingService;
        private readonly Microsoft.Extensions.Logging.ILogger logger;
        private readonly INotificationService notificationService;
        private readonly IRegionService regionService;

        private DelegateCommand backCommand;
        private DelegateCommand restartCommand;
        /// <summary>
        /// Cached copy of the service state; every display property reads this field rather than
        /// the service.
        /// </summary>
        private KeyloggerBlockingState keyloggerBlockingState;

        /// <summary>
        /// Set in OnNavigatedTo; the visibility properties and both navigation handlers dereference
        /// it, so navigation must come first.
        /// </summary>
        internal IApplication app;
        internal string region;
        internal IServer server;

        public KeyloggerBlockingHelperViewModel(IEventAggregator eventAggregator,
                                                IGroupPolicies groupPolicies,
                                                IKeyloggerBlockingService keyloggerBlockingService,
                                                INotificationService notificationService,
                                                IRegionService regionService)
        {
            this.eventAggregator = eventAggregator;
            this.groupPolicies = groupPolicies;
            this.keyloggerBlockingService = keyloggerBlockingService;
            this.notificationService = notificationService;
            this.regionService = regionService;
        }

        /// <summary>
        /// Reads the state and, for REQUIRE_RESTART, calls TurnOn and reads the state again so the
        /// page shows where TurnOn left it. NotificationTitle is not raised because it is read only
        /// when leaving the page.
        /// </summary>
        internal void OnKeyloggerBlockingStateChanged(object sender, System.EventArgs e)
        {
            keyloggerBlockingState = keyloggerBlockingService.State;

            if (keyloggerBlockingState == KeyloggerBlockingState.REQUIRE_RESTART)
            {
                keyloggerBlockingService.TurnOn();
                keyloggerBlockingState = keyloggerBlockingService.State;
            }
            
            RaisePropertyChanged(nameof(Title));
            RaisePropertyChanged(nameof(Detail));
            RaisePropertyChanged(nameof(IsProgressBarVisible));
            RaisePropertyChanged(nameof(IsRestartButtonVisible));
        }

        public string Title
        {
            get
            {
                // Both named-pipe states are shown as errors, and REQUIRE_RESTART, UNINSTALL and
                // INSTALL all read as starting.
                string title = keyloggerBlockingState switch
                {
                    KeyloggerBlockingState.STOP => Resources.KeyloggerBlockingHelperTitleUnsupported_Text,
                    KeyloggerBlockingState.ERROR => Resources.KeyloggerBlockingHelperTitleError_Text,
                    KeyloggerBlockingState.REQUIRE_RESTART => Resources.KeyloggerBlockingHelperTitleStarting_Text,
                    KeyloggerBlockingState.UNINSTALL => Resources.KeyloggerBlockingHelperTitleStarting_Text,
                    KeyloggerBlockingState.INSTALL => Resources.KeyloggerBlockingHelperTitleStarting_Text,
                    KeyloggerBlockingState.RUNNING => Resources.KeyloggerBlockingHelperTitleStarted_Text,
                    KeyloggerBlockingState.CONNECTING_NAMED_PIPE => Resources.KeyloggerBlockingHelperTitleError_Text,
                    KeyloggerBlockingState.RETRY_CONNECTING_NAMED_PIPE => Resources.KeyloggerBlockingHelperTitleError_Text,
                };
                return title;
            }
        }

        public string NotificationTitle
        {
            get
            {
                // Unlike Title, RUNNING shares the start text with the transitional states here.
                string notificationTitle = keyloggerBlockingState switch
                {
                    KeyloggerBlockingState.STOP => Resources.KeyloggerBlockingHelperNotificationTitleUnsupported_Text,
                    KeyloggerBlockingState.ERROR => Resources.KeyloggerBlockingHelperNotificationTitleError_Text,
                    KeyloggerBlockingState.REQUIRE_RESTART => Resources.KeyloggerBlockingHelperNotificationTitleStart_Text,
                    KeyloggerBlockingState.UNINSTALL => Resources.KeyloggerBlockingHelperNotificationTitleStart_Text,
                    KeyloggerBlockingState.INSTALL => Resources.KeyloggerBlockingHelperNotificationTitleStart_Text,
                    KeyloggerBlockingState.RUNNING => Resources.KeyloggerBlockingHelperNotificationTitleStart_Text,
                    KeyloggerBlockingState.CONNECTING_NAMED_PIPE => Resources.KeyloggerBlockingHelperNotificationTitleError_Text,
                    KeyloggerBlockingState.RETRY_CONNECTING_NAMED_PIPE => Resources.KeyloggerBlockingHelperNotificationTitleError_Text,
                };
                return notificationTitle;
            }
        }

        public string Detail
        {
            get
            {
                var detail = keyloggerBlockingState switch
                {
                    KeyloggerBlockingState.STOP => Resources.KeyloggerBlockingHelperDetailUnsupported_Text,
                    KeyloggerBlockingState.ERROR => Resources.KeyloggerBlockingHelperDetailError_Text,
                    KeyloggerBlockingState.REQUIRE_RESTART => Resources.KeyloggerBlockingHelperDetailStarting_Text,
                    KeyloggerBlockingState.UNINSTALL => Resources.KeyloggerBlockingHelperDetailStarting_Text,
                    KeyloggerBlockingState.INSTALL => Resources.KeyloggerBlockingHelperDetailStarting_Text,
                    KeyloggerBlockingState.RUNNING => Resources.KeyloggerBlockingHelperDetailStarted_Text,
                    KeyloggerBlockingState.CONNECTING_NAMED_PIPE => Resources.KeyloggerBlockingHelperDetailError_Text,
                    KeyloggerBlockingState.RETRY_CONNECTING_NAMED_PIPE => Resources.KeyloggerBlockingHelperDetailError_Text,
                };
                return detail;
            }
        }

        public bool IsProgressBarVisible
        {
            get
            {
                // Transitional states show progress, but only for a non-parametric launch.
                // Example: INSTALL with ParametricType.None gives true, and INSTALL with any other
                // type gives false.
                var progressBarVisible = keyloggerBlockingState switch
                {
                    KeyloggerBlockingState.REQUIRE_RESTART => true,
                    KeyloggerBlockingState.UNINSTALL => true,
                    KeyloggerBlockingState.INSTALL => true,
                    _ => false,
                };
                return progressBarVisible && app.ParametricType == ParametricType.None;
            }
        }

        public bool IsRestartButtonVisible
        {
            get
            {
                // Restarting is offered only once the service runs and only on the interactive,
                // non-parametric page.
                return keyloggerBlockingState == KeyloggerBlockingState.RUNNING && app.ParametricType == ParametricType.None;
            }
        }

        public string ErrorFooterText
        {
            get { return groupPolicies.ErrorFooterText; }
        }

        public DelegateCommand BackCommand
        {
            get
            {
                return backCommand ?? (backCommand = new DelegateCommand(() =>
                {
                    // Same condition as the pause in OnNavigatedTo, so navigation is resumed only
                    // where it was paused.
                    if (app.ParametricType == ParametricType.None)
                    {
                        regionService.ResumeNavigation(region);
                    }

                    // Published on every launch type, carrying the server received at navigation.
                    eventAggregator.GetEvent<ShowServerHomeEvent>().Publish(server);
                }));
            }
        }

        public DelegateCommand RestartCommand
        {
            get
            {
                return restartCommand ?? (restartCommand = new DelegateCommand(() =>
                {
                    eventAggregator.GetEvent<ClientRestartEvent>().Publish();
                }));
            }
        }

        public bool IsNavigationTarget(NavigationContext navigationContext)
        {
            return true;
        }

        public void OnNavigatedFrom(NavigationContext navigationContext)
        {
            // Detaches the handler added in OnNavigatedTo so a page that has been left no longer
            // reacts to state changes.
            keyloggerBlockingService.StateChanged -= OnKeyloggerBlockingStateChanged;

            // Parametric launches never pause navigation or show the client, so the current state
            // is reported as a notification instead.
            if (app.ParametricType != ParametricType.None)
            {
                notificationService.SendNotification(NotificationTitle, Detail);
            }
        }

        public void OnNavigatedTo(NavigationContext navigationContext)
        {
            app = navigationContext.Parameters.GetValue<IApplication>("application");
            region = navigationContext.Parameters.GetValue<string>("region");
            server = navigationContext.Parameters.GetValue<IServer>("server");

            if (app.ParametricType == ParametricType.None)
            {
                // Navigation in the region stays paused until BackCommand resumes it.
                regionService.PauseNavigation(region);
                eventAggregator.GetEvent<ClientShowEvent>().Publish();
            }

            // The first sync runs before subscribing, so the page shows the current state even if
            // no change event follows.
            OnKeyloggerBlockingStateChanged(this, System.EventArgs.Empty);

            keyloggerBlockingService.StateChanged += OnKeyloggerBlockingStateChanged;
        }
    }
}
