/*
 * Shows the keylogger-blocking status page and keeps it in step with the blocking service.
 * OnNavigatedTo stores the journal and "startupInfo" parameters, refreshes the cached state, and
 * subscribes to the service's StateChanged event. Every refresh turns blocking on if it is Off,
 * then re-raises Title, Detail and IsRestartButtonVisible. In User parametric mode, arriving
 * pauses navigation of "MainRegion" and publishes ClientShowEvent, and GoBack resumes that region
 * before stepping back through the journal. OnNavigatedFrom unsubscribes and clears the journal
 * and startupInfo.
 */
using Horizon.Client.Assets;
using Microsoft.Extensions.Localization;
using Prism.Common;
using System;
using CommunityToolkit.Mvvm.Input;
using Microsoft.Extensions.Logging;
using Prism.Events;
using Prism.Mvvm;
using Prism.Regions;
using Horizon.Client.Contracts;
using Horizon.Client.Events;
using Microsoft.Win32;

namespace Horizon.Client.ViewModels
{
    public partial class KeyloggerBlockingHelperViewModel : BindableBase, INavigationAware, IErrorFooterViewModel
    {
        private readonly IEventAggregator eventAggregator;
        private readonly IKeyloggerBlockingService keyloggerBlockingService;
        private readonly ILogger logger;
        private readonly IGroupPolicies groupPolicies;
        /// <summary>
        /// Taken from the navigation service in OnNavigatedTo and set to null in OnNavigatedFrom;
        /// GoBack does nothing with it when it is null.
        /// </summary>
        private IRegionNavigationJournal journal;
        private readonly IRegionService regionService;
        /// <summary>
        /// Title, Detail and IsRestartButtonVisible read this cached copy rather than the service,
        /// so the view only sees a new state once OnKeyloggerBlockingStateChanged has copied it
        /// here and raised the notifications.
        /// </summary>
        private KeyloggerBlockingState keyloggerBlockingState;
        /// <summary>
        /// Set from the navigation parameters in OnNavigatedTo and cleared in OnNavigatedFrom;
        /// IsRestartButtonVisible and GoBack dereference it, so they need the page to be navigated
        /// to first.
        /// </summary>
        internal IClientApplicationStartupMode startupInfo;


        public KeyloggerBlockingHelperViewModel(IEventAggregator eventAggregator, IKeyloggerBlockingService keyloggerBlockingService, Microsoft.Extensions.Logging.ILoggerFactory loggerFactory, IGroupPolicies groupPolicies, IRegionService regionService)
        {
            this.eventAggregator = eventAggregator;
            this.keyloggerBlockingService = keyloggerBlockingService;
            this.logger = loggerFactory.CreateLogger<KeyloggerBlockingHelperViewModel>();
            this.groupPolicies = groupPolicies;
            this.regionService = regionService;
        }

        /// <summary>
        /// Runs both as the StateChanged handler and once directly from OnNavigatedTo. An Off state
        /// triggers TurnOn, and the state is then read again, so the page shows whatever state
        /// TurnOn leaves rather than Off.
        /// </summary>
        internal void OnKeyloggerBlockingStateChanged(object sender, EventArgs e)
        {
            this.keyloggerBlockingState = keyloggerBlockingService.State;

            if (this.keyloggerBlockingState == KeyloggerBlockingState.Off)
            {
                keyloggerBlockingService.TurnOn();
                this.keyloggerBlockingState = keyloggerBlockingService.State;
            }

            // All three properties are derived from the cached state, so each must be re-raised
            // after any change to it.
            RaisePropertyChanged(nameof(Title));
            RaisePropertyChanged(nameof(Detail));
            RaisePropertyChanged(nameof(IsRestartButtonVisible));
        }

        public string Title
        {
            get
            {
                // Off, TurningOn and TurningOff share the Starting title; On,
                // TurningOffAndRestartNeeded and Error share the Error title; OnButRestartNeeded
                // gives Started. An enum value outside these eight makes the switch expression
                // throw at run time.
                var result = keyloggerBlockingState switch
                {
                    KeyloggerBlockingState.Unsupported => Horizon.Client.Assets.Resources.KeyloggerBlockingHelperTitleUnsupported_Text,
                    KeyloggerBlockingState.On => Horizon.Client.Assets.Resources.KeyloggerBlockingHelperTitleError_Text,
                    KeyloggerBlockingState.Off => Horizon.Client.Assets.Resources.KeyloggerBlockingHelperTitleStarting_Text,
                    KeyloggerBlockingState.TurningOn => Horizon.Client.Assets.Resources.KeyloggerBlockingHelperTitleStarting_Text,
                    KeyloggerBlockingState.TurningOff => Horizon.Client.Assets.Resources.KeyloggerBlockingHelperTitleStarting_Text,
                    KeyloggerBlockingState.OnButRestartNeeded => Horizon.Client.Assets.Resources.KeyloggerBlockingHelperTitleStarted_Text,
                    KeyloggerBlockingState.TurningOffAndRestartNeeded => Horizon.Client.Assets.Resources.KeyloggerBlockingHelperTitleError_Text,
                    KeyloggerBlockingState.Error => Horizon.Client.Assets.Resources.KeyloggerBlockingHelperTitleError_Text,
                };
                return result;
            }
        }

        public string Detail
        {
            get
            {
                // Uses the same grouping of states as Title, with the matching Detail resources.
                var result = keyloggerBlockingState switch
                {
                    KeyloggerBlockingState.Unsupported => Horizon.Client.Assets.Resources.KeyloggerBlockingHelperDetailUnsupported_Text,
                    KeyloggerBlockingState.On => Horizon.Client.Assets.Resources.KeyloggerBlockingHelperDetailError_Text,
                    KeyloggerBlockingState.Off => Horizon.Client.Assets.Resources.KeyloggerBlockingHelperDetailStarting_Text,
                    KeyloggerBlockingState.TurningOn => Horizon.Client.Assets.Resources.KeyloggerBlockingHelperDetailStarting_Text,
                    KeyloggerBlockingState.TurningOff => Horizon.Client.Assets.Resources.KeyloggerBlockingHelperDetailStarting_Text,
                    KeyloggerBlockingState.OnButRestartNeeded => Horizon.Client.Assets.Resources.KeyloggerBlockingHelperDetailStarted_Text,
                    KeyloggerBlockingState.TurningOffAndRestartNeeded => Horizon.Client.Assets.Resources.KeyloggerBlockingHelperDetailError_Text,
                    KeyloggerBlockingState.Error => Horizon.Client.Assets.Resources.KeyloggerBlockingHelperDetailError_Text,
                };
                return result;
            }
        }

        public bool IsRestartButtonVisible
        {
            get
            {
                var result = keyloggerBlockingState == KeyloggerBlockingState.OnButRestartNeeded;
                // Both conditions must hold; for example, OnButRestartNeeded with a non-User
                // parametric type keeps the button hidden.
                return result && startupInfo.ParametricType == ParametricType.User;
            }
        }

        /// <summary>
        /// Recomputed from group policies on every read.
        /// </summary>
        public string ErrorFooterText => ErrorFooterHelper.GetText(groupPolicies);

        [RelayCommand]
        public void GoBack()
        {
            // Same condition as the pause in OnNavigatedTo, so each pause of "MainRegion" is
            // matched by a resume.
            if (startupInfo.ParametricType == ParametricType.User)
            {
                regionService.ResumeNavigation("MainRegion");
            }
            journal?.GoBack();
        }

        [RelayCommand]
        public void RestartClient()
        {
            // Only publishes the restart request; this view model performs no restart itself.
            eventAggregator.GetEvent<ClientRestartEvent>().Publish();
        }
        public void OnNavigatedTo(NavigationContext navigationContext)
        {
            journal = navigationContext.NavigationService.Journal;

            // The "startupInfo" parameter is required; it is dereferenced without a null check.
            // It is read first, so the restart button's visibility raised below can use it.
            startupInfo = navigationContext.Parameters.GetValue<IClientApplicationStartupMode>("startupInfo");

            // Called before subscribing so the bound properties are correct as soon as the page
            // appears, even if no StateChanged event follows.
            OnKeyloggerBlockingStateChanged(this, EventArgs.Empty);
            keyloggerBlockingService.StateChanged += OnKeyloggerBlockingStateChanged;

            if (startupInfo.ParametricType == ParametricType.User)
            {
                // Keeps "MainRegion" from navigating away while this page is shown; GoBack resumes
                // it.
                regionService.PauseNavigation("MainRegion");
                eventAggregator.GetEvent<ClientShowEvent>().Publish();
            }
        }


        public bool IsNavigationTarget(NavigationContext navigationContext) => true;

        public void OnNavigatedFrom(NavigationContext navigationContext)
        {
            // Detaching here stops the service from calling this view model after the page is
            // left.
            keyloggerBlockingService.StateChanged -= OnKeyloggerBlockingStateChanged;
            this.journal = null;
            this.startupInfo = null;
        }
    }
}
