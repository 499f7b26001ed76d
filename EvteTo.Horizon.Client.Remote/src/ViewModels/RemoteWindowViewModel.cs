using Avalonia.Controls;
using CommunityToolkit.Mvvm.Input;
using DelegateCommand = CommunityToolkit.Mvvm.Input.RelayCommand;
using Prism.Events;
using Prism.Mvvm;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using Avalonia;
using Avalonia.Media.Imaging;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using Avalonia.Threading;
using System.Windows.Input;
using Horizon.Client.UI;
using Horizon.Client.Contracts;
using Horizon.Client.Assets;
using CommunityToolkit.Mvvm.ComponentModel;
using Horizon.Client.Essentials;
using Horizon.Client.Events;
using Horizon.Client.Extensions;
using Horizon.Client.Models.Contracts;
using Horizon.Client.Remote.Services;
using Horizon.Client.SDK;
using Horizon.Client.ViewModels.Authentications;
using Microsoft.Extensions.Localization;
using Microsoft.Extensions.Logging;
using Size = Avalonia.Size;
using Rect = Avalonia.Rect;
using ILogger = Microsoft.Extensions.Logging.ILogger;

namespace Horizon.Client.ViewModels.Remote
{
    public class RemoteWindowViewModel : BindableBase, ISessionConnection,
                                         IFileCopyService
                                         

    {
        private readonly ILogger logger;
        private readonly IPreference preference;
        private readonly IGroupPolicies groupPolicies;
        private IServerService serverService => this.Container.Resolve<IServerService>();
        private readonly IMonitorService monitorService;
        private ILauncherService launcherService => this.Container.Resolve<ILauncherService>();
        private IInfoBarService infobarService => this.Container.Resolve<IInfoBarService>();
        private IApplicationService applicationService => this.Container.Resolve<IApplicationService>();
        private readonly IEventAggregator eventAggregator;
        private ISessionViewFactory sessionViewFactory => this.Container.Resolve<ISessionViewFactory>();
        private IAboutViewService aboutViewService => this.Container.Resolve<IAboutViewService>();
        private IViewsService serverSettingsViewService => this.Container.Resolve<IViewsService>();
        private IDialogService dialogService => this.Container.Resolve<IDialogService>();
        private IClientApplicationStartupMode app => this.Container.Resolve<IClientApplicationStartupMode>();

        private ISession session;
        // The smallest display size the main line offers (ISystemParameters.GetWindowSmallDisplaySize).
        private static readonly Size SmallestDesktopSize = new(640, 480);
        private IRemoteWindowService remoteWindowService;
        private DelegateCommand remoteWindowAttachedCommand;

        // Fullscreen
        private HorizonDesktopLayout originLayout;
        private ObservableCollection<IMonitor> selectedScreens;
        private IList<IMonitor> initialScreens;
        private IEnumerable<IMonitor> appliedMonitors;
        private bool isClosing;

        public ISession Session
        {
            get => this.session;
            set
            {
                this.session = value;
                this.Title = this.session?.Name;
                this.logger.For().Info("Created remote window for {session}.", this.session?.Id ?? "(null)");
            }
        }

        public IContainerExtension Container { get; init; }

        /// <summary>
        /// A window with no session still has an Id, taken from its hash code.
        /// </summary>
        public string Id => this.Session?.Id ?? this.GetHashCode().ToString();

        private string title = nameof(RemoteWindowViewModel);

        public string Title
        {
            get => this.title;
            set => this.SetProperty(ref this.title, value);
        }

        public bool IsApplication => this.Session.IsApplication;
        public bool IsCollaboration => this.Session.IsCollaboration;

        /// <summary>
        /// The window service is resolved on first use, once the container holds it.
        /// </summary>
        public IRemoteWindowService RemoteWindow => this.remoteWindowService ??= this.Container.Resolve<IRemoteWindowService>();
#if EVTETO_REMOTE
        public bool TabletMode => this.groupPolicies.TabletMode;
#endif


        public DelegateCommand RemoteWindowAttachedCommand => this.remoteWindowAttachedCommand ??= new DelegateCommand(this.OnRemoteWindowAttached);

        public RemoteWindowViewModel(ISession session, IContainerExtension serviceContainer,
                                     IEventAggregator eventAggregator,
                                     ILoggerFactory loggerFactory, IGroupPolicies groupPolicies,
                                     IPreference preference, IMonitorService monitorService)
        {
            // The hash code is added to the logger name to tell apart log lines from several
            // remote windows of the same type.
            this.logger = loggerFactory.CreateLogger($"{this.GetType().Name}:{this.GetHashCode()}");
            this.groupPolicies = groupPolicies;
            this.preference = preference;
            this.Container = serviceContainer;
            this.Session = session;

            // This instance is registered as the handler for the sharing, copy and capture service
            // interfaces, so consumers that resolve them reach this window.
            this.RegisterServices(serviceContainer);

            this.eventAggregator = eventAggregator;
            this.monitorService = monitorService;
        }

        /// <summary>
        /// Opens the remote window, follows the remote context's events and starts its connect;
        /// false when the connect could not be started. The session reports the outcome later.
        /// </summary>
        public bool Connect()
        {
            var remoteContext = this.Session.RemoteContext;
            remoteContext.VisibilityChanged += this.OnVisibilityChanged;
            remoteContext.GrabStateChanged += this.OnGrabStateChanged;
            remoteContext.ScreenCaptureReady += _ => this.OnScreenCaptureReady();
            remoteContext.FileCopyPaste += state => this.OnFileCopyProgress(FileCopyType.File, state);
            remoteContext.FileDragDrop += state => this.OnFileCopyProgress(FileCopyType.DragAndDrop, state);
            remoteContext.FolderRedirectionReady += this.OnFolderRedirectionReady;
            remoteContext.GeolocationRedirectionRequested += this.OnGeolocationRedirectionRequested;
            remoteContext.NetworkQualityUpdated += this.OnNetworkQualityUpdated;
            remoteContext.Reconnecting += this.OnReconnecting;
            remoteContext.Reconnected += this.OnReconnected;
            remoteContext.ShowAppSignInWindow += request => this.OnShowAppSignInWindow(request, remoteContext.AppSignInWindowTimeout);
            var fido2Service = new Fido2MessageService(remoteContext);
            remoteContext.Fido2GetPinCode += message => this.ShowFido2Dialog<Fido2GetPinCodeViewModel>(fido2Service, message, vm => vm.CancelCommand);
            remoteContext.Fido2SetPinCode += message => this.ShowFido2Dialog<Fido2SetPinCodeViewModel>(fido2Service, message, vm => vm.CloseCommand);
            remoteContext.Fido2SetPinSuccess += message => this.ShowFido2Dialog<Fido2SetPinSuccessViewModel>(fido2Service, message, vm => vm.DoneCommand);
            remoteContext.Fido2OperateSecurityKey += message => this.ShowFido2Dialog<Fido2OperateSecurityKeyViewModel>(fido2Service, message, vm => vm.CancelCommand);
            remoteContext.Fido2SelectCredential += message => this.ShowFido2Dialog<Fido2SelectCredentialViewModel>(fido2Service, message, vm => vm.CancelCommand);
            remoteContext.Fido2CancelOperation += _ => this.OnFido2Completed();
            this.OnRemoteWindowAttached();
            this.RemoteWindow.Open(this, remoteContext);
            return remoteContext.Connect();
        }

        private void RegisterServices(IContainerExtension container)
        {
            container.RegisterInstance<IFileCopyService>(this);
        }

        public void OnRemoteWindowAttached()
        {
            if (this.groupPolicies.AlwaysOnTop ?? false)
            {
                this.RemoteWindow.Topmost = true;
            }

            // The policy wins when it is set. Otherwise the shade bar is allowed for every client
            // except an unattended one.
            this.RemoteWindow.AllowShadeBar = this.groupPolicies.EnableShade.HasValue ? this.groupPolicies.EnableShade.Value : !this.app.Unattended;

            this.RemoteWindow.Initialized += (_, _) => this.OnWindowInitialized();
            this.RemoteWindow.Loaded += (_, _) => this.OnRemoteWindowLoaded();
            this.RemoteWindow.Closed += (_, _) => this.OnRemoteWindowClosed();
            // This handler is added before the confirmation handler, so the monitor is saved on
            // every close attempt, including cancelled ones.
            this.RemoteWindow.Closing += (_, _) => this.SetLastMonitor(this.RemoteWindow.Monitor);
            this.RemoteWindow.Closing += this.OnConfirmDisconnection;
            this.RemoteWindow.Activated += (_, _) =>
            {
                this.logger.For().Trace("The remote window is activated.");
                this.session?.SetActivated(true);
                if (this.groupPolicies.AutomaticInputFocus ?? false)
                {
                    this.logger.For().Trace("Requesting grab with 300ms delay.");
                    this.session?.RemoteContext.RequestGrab(300);
                }
            };
            this.RemoteWindow.Deactivated += (_, _) => { this.logger.For().Trace("The remote window is deactivated."); this.session?.SetActivated(false); };
            this.RemoteWindow.DpiChanged += (_, _) => { this.logger.For().Debug("The Dpi has been changed."); this.session?.RemoteContext.DisplayChanged(); };
            this.RemoteWindow.WorkareaChanged += (_, _) => this.OnWorkareaChanged();
        }

        private void OnWindowInitialized()
        {
            this.logger.For().Debug("The remote window has been initialized.");

            this.monitorService.DisplayChanged += this.OnDisplaySettingsChanged;

            // Application sessions always start pinned. Desktops follow the policy, which defaults
            // to pinned.
            this.RemoteWindow.InitialPinState = this.IsApplication || (this.groupPolicies.PinTheShade ?? true);

            var layout = this.Session.RemoteContext.DesktopLayout;
            Rect windowBounds;
            // Custom layouts start on the last used monitor. InitialViewSize is already in device
            // pixels, so it is not converted again.
            if (layout == HorizonDesktopLayout.Windowed || layout == HorizonDesktopLayout.WindowSmall)
            {
                // Stateful - show with the last used monitor.
                windowBounds = this.CalcWindowedBounds(this.Session.RemoteContext.InitialViewSize.ToSize(),
                                                       this.GetLastMonitor(), false);
            }
            else
            {
                // Initialize the window bounds so that it is not empty when selecting multiple monitors.
                // NOTE: Explicitly set the window position as well so that it shows on the last monitor.
                windowBounds = this.CalcDefaultBounds();
                // The position is set directly as well as the windowed bounds. Otherwise the
                // window could appear on the wrong monitor, or with empty bounds when
                // multi-monitor is chosen.
                this.RemoteWindow.WindowedBounds = windowBounds;
                this.RemoteWindow.SetWindowPos(windowBounds);
            }

            // NOTE: Do UI initialization asynchronously to avoid a race condition.
            this.RemoteWindow.Async(() =>
            {
                if (this.RemoteWindow.IsDisposed)
                {
                    this.logger.For().Debug("The remote window has been disposed.");
                    return;
                }

                this.UpdateDesktopLayout(layout, windowBounds, this.Session.RemoteContext.Monitors);
                this.RemoteWindow.SetRemoteHostReady();
            });
        }

        public void OnRemoteWindowLoaded()
        {
            this.logger.For().Debug("The remote window has been loaded.");

            if (!this.IsApplication)
            {
                this.RemoteWindow.MinWidth = SmallestDesktopSize.Width;
                this.RemoteWindow.MinHeight = SmallestDesktopSize.Height;
            }
        }

        private void OnRemoteWindowClosed()
        {
            this.monitorService.DisplayChanged -= this.OnDisplaySettingsChanged;

            if (this.session != null)
            {
                this.Session.Disconnect();
                this.logger.For().Info("The remote window {Title} has been closed.", this.Title);
            }
            else
            {
                this.logger.For().Info("The remote window {Title} for has been closed.", this.Title);
            }
        }

        public void OnSwitchTo()
        {
            var remoteWindow = this.RemoteWindow;
            // A hidden window, or one that cannot be resolved, is not brought forward.
            if (remoteWindow?.IsVisible != true)
            {
                return;
            }

            if (this.RemoteWindow.WindowState == WindowState.Minimized)
            {
                this.RemoteWindow.Restore();
            }
            // Bringing the window to the foreground is deferred until after the restore has been
            // processed.
            this.RemoteWindow.Async(() => this.RemoteWindow.SetForeground());
        }

        public void OnMinimize()
        {
            this.MinimizeCommand.Execute(null);
        }

        public void OnDisplayLayoutChanged(HorizonDesktopLayout layout, int width, int height, IList<int>? monitors)
        {
            IMonitor monitor;
            // In multi-monitor mode the window's current monitor has no single meaning, so the
            // saved monitor is used instead.
            if (this.IsMultimon)
            {
                monitor = this.GetLastMonitor();
            }
            else
            {
                // If the window has been moved to the other monitor, save the last monitor.
                monitor = this.RemoteWindow.Monitor;
                this.SetLastMonitor(monitor);
            }

            // Only the Custom layouts get windowed bounds. For the others the size stays empty and
            // default(Rect) is passed on.
            Size logicalMinimalClientAreaSize = default(Size);
            switch (layout)
            {
                case HorizonDesktopLayout.Windowed:
                    // Custom uses the smallest desktop size as its minimum instead of the size the
                    // server sent.
                    logicalMinimalClientAreaSize = new(SmallestDesktopSize.Width, SmallestDesktopSize.Height);
                    break;

                case HorizonDesktopLayout.WindowSmall:
                    logicalMinimalClientAreaSize = new(width, height);
                    break;
            }

            Rect windowBounds = default(Rect);
            if (logicalMinimalClientAreaSize != default)
            {
                windowBounds = this.CalcWindowedBounds(logicalMinimalClientAreaSize, monitor);
            }
            this.UpdateDesktopLayout(layout, windowBounds);
        }

        public void OnConnected()
        {
            // A connection ends the sign-in timeout. Without this cancel, the delayed task started
            // in ShowAppSignInWindow would still disconnect a session that is now connected.
            this.appSignInToken.Cancel();
            if (!this.IsApplication)
            {
                this.RemoteWindow.IsVisible = true;
                if (this.groupPolicies.EnableRelativeMouse ?? false)
                {
                    this.Session.RemoteContext.RelativeMouseEnabled = true;
                }
            }
        }

        public void OnDisconnected(string error)
        {
            this.logger.For().Info("The session has been disconnected: {Message}.", error ?? "(empty)");
            // The confirmation handler is detached first, so this close is not cancelled by
            // OnConfirmDisconnection. isClosing is set as well, so a Closing event already queued
            // returns early instead of prompting.
            this.RemoteWindow.Closing -= this.OnConfirmDisconnection;
            this.isClosing = true;
            // isClosing is cleared only once the close has been carried out.
            this.RemoteWindow.CloseAsync(() => this.isClosing = false);
        }

        public void OnVisibilityChanged(bool visible)
        {
            this.logger.For().Info("The remote window is changed to {Visibility}.", visible ? "visible" : "hidden");

            // While the sign-in window is shown, the session's visibility requests are ignored, so
            // the sign-in window controls its own visibility.
            if (this.SignInWindowMode)
            {
                this.logger.For().Debug("Ignore visibility changing to {Visible} in app sign-in mode.", visible);
                return;
            }

            this.RemoteWindow.Async(() =>
            {
                this.logger.For().Debug("The visibility of the remote session is changing to {Visible}.", visible);
                this.RemoteWindow.IsVisible = visible;
            });
        }

        public void OnGrabStateChanged(bool grabbed)
        {
            this.RemoteWindow.IsGrabbed = grabbed;
        }

        private DispatcherTimer appSignInWindowDelayShowTimer;
        private string monitorSelectionErrorMessage;
        private bool signInWindowMode;
        private bool isCommandbarFlyoutOpen;
        private CancellationTokenSource appSignInToken = new();

        // For sign-in experiment
        public bool SignInWindowMode
        {
            get => this.signInWindowMode;
            // The command bar is hidden while in sign-in mode, so its visibility is raised
            // together with this value.
            private set
            {
                this.SetProperty(ref this.signInWindowMode, value);
                this.RaisePropertyChanged(nameof(this.RemoteCommandBarVisible));
            }
        }

        internal Size CalculateAppSignInRemoteSize(double width, double height, IMonitor monitor)
        {
            // The frame here counts the title bar and resize border but not the toolbar, matching
            // the bounds computed in ShowAppSignInWindow.
            var frameSize = this.CalcWindowFrameSize(monitor, true, true, false);
            var remoteSize = new Vector(width, height) * monitor.Scaling;
            var windowSize = Vector.Add(remoteSize, new Vector(frameSize.Width, frameSize.Height));
            var workarea = new Vector(monitor.WorkingArea.Width, monitor.WorkingArea.Height);
            // If the window would not fit the work area, the remote size is scaled down evenly.
            // For example, 800x600 at scale 1.5 gives 1200x900. With a 16x40 frame in a 1280x720
            // work area, the room left is 1264x680, the scale is min(1.053, 0.756) = 0.756, and
            // the result is about 907x680.
            if (windowSize.X > workarea.X || windowSize.Y > workarea.Y)
            {
                var maxSize = Vector.Subtract(workarea, new Vector(frameSize.Width, frameSize.Height));
                var scale = Math.Min(maxSize.X / remoteSize.X, maxSize.Y / remoteSize.Y);
                remoteSize = Vector.Multiply(remoteSize, scale);
            }
            // The result is rounded to whole device pixels, because the remote host is resized
            // with integer sizes.
            return new Size(Math.Round(remoteSize.X), Math.Round(remoteSize.Y));
        }

        public void OnShowAppSignInWindow(HorizonAppSignInRequest request, int timeoutInSeconds)
        {
            this.logger.For().Info("Receive {isShow} app sign-in window[W,H] = ({width},{height}).",
                request.Show ? "show" : "hide", request.Width, request.Height);
            this.SignInWindowMode = request.Show;
            if (request.Show)
            {
                // Showing is put off by one second on a background-priority timer. If a hide
                // request arrives within that second, the timer is just stopped and the window
                // never appears.
                this.appSignInWindowDelayShowTimer = new DispatcherTimer(DispatcherPriority.Background);
                this.appSignInWindowDelayShowTimer.Interval = TimeSpan.FromSeconds(1);
                this.appSignInWindowDelayShowTimer.Tick += (object sender, EventArgs args) =>
                {
                    this.appSignInWindowDelayShowTimer.IsEnabled = false;
                    // The field is cleared so that a later hide request sees no pending show and
                    // really hides the window.
                    this.appSignInWindowDelayShowTimer = null;
                    this.ShowAppSignInWindow(request, timeoutInSeconds);
                };
                this.appSignInWindowDelayShowTimer.IsEnabled = true;
            }
            else
            {
                // A pending timer means the window was never shown, so there is nothing to hide.
                // Only a hide with no pending show changes the window.
                if (this.appSignInWindowDelayShowTimer != null)
                {
                    this.appSignInWindowDelayShowTimer.IsEnabled = false;
                    this.appSignInWindowDelayShowTimer = null;
                }
                else
                {
                    this.ShowAppSignInWindow(request, timeoutInSeconds);
                }
            }
        }

        private void ShowAppSignInWindow(HorizonAppSignInRequest req, int timeoutInSeconds)
        {
            this.logger.For().Info("Start to {isShow} app sign-in window[W,H] = ({width},{height}).",
                req.Show ? "show" : "hide", req.Width, req.Height);
            // The request may arrive after the window has closed, for example when the delayed
            // timer fires.
            if (!this.RemoteWindow.IsWindow)
            {
                this.logger.For().Debug("The window has been closed.");
                return;
            }

            if (req.Show)
            {
                this.Title = Resources.AppSignInWindow_Title;
                this.RemoteWindow.CanResize = false;

                var monitor = this.GetLastMonitor();

                var windowSize = this.CalculateAppSignInRemoteSize(req.Width, req.Height, monitor);
                this.RemoteWindow.ResizeRemoteHost(windowSize.Width.ToInt32(), windowSize.Height.ToInt32());
                this.logger.For().Debug("The app sign-in window size: {Size}, scale: {Scale}.", windowSize, monitor.Scaling);

                var bounds = this.CalcWindowedBounds(windowSize, monitor, false, true, true, false);
                this.UpdateDesktopLayout(HorizonDesktopLayout.WindowSmall, bounds);

                this.RemoteWindow.IsVisible = true;

                // The timeout is given in seconds. For example, 90 seconds becomes a 90000 ms wait
                // before the session is dropped.
                int milliseconds = timeoutInSeconds * 1000;
                // This captures the UI context before Task.Run, because the delayed work runs on a
                // pool thread and has to post Disconnect back to the UI thread.
                var context = SynchronizationContext.Current;
                Task.Run(async () =>
                {
                    await Task.Delay(milliseconds).ConfigureAwait(true);
                    // The token is checked again after the delay. Cancelling only stops the task
                    // from starting or the wait inside Run; a delay that is already running still
                    // finishes.
                    if (!this.appSignInToken.IsCancellationRequested)
                    {
                        context.Post(_ => this.session?.Disconnect(), null);
                    }
                }, this.appSignInToken.Token);
            }
            else
            {
                // The hide branch puts back the session name and resizing, and lets
                // UpdateDesktopLayout choose the layout again from Unset.
                this.Title = this.session.Name;
                this.RemoteWindow.IsVisible = false;
                this.RemoteWindow.CanResize = true;

                this.UpdateDesktopLayout(default(HorizonDesktopLayout), default(Rect));
            }
        }

        public string MonitorSelectionErrorMessage
        {
            get => this.monitorSelectionErrorMessage;
            set
            {
                this.SetProperty(ref this.monitorSelectionErrorMessage, value);
                this.FullscreenApplyCommand.NotifyCanExecuteChanged();
            }
        }

        public bool SuppressSharingPrompt => this.app.NonInteractive || this.app.Unattended;
        public bool ShadowSessionFitToViewer
        {
            get => this.Session.Server?.ServerPreference.ShadowSessionFitToViewer ?? false;
            set
            {
                var server = this.Session.Server;
                if (server != null)
                {
                    server.ServerPreference.ShadowSessionFitToViewer = value;
                }

                this.Session.RemoteContext.SetFitToViewer(value);
                this.RaisePropertyChanged();
            }
        }
        public bool CanReset => this.Session.CanReset;
        public bool CanRestart => this.Session.CanRestart;

        public bool IsFullscreen
        {
            get => this.session?.RemoteContext.IsFullscreen ?? false;
            set
            {
                this.logger.For().Debug("IsFullscreen is changing to {Fullscreen}", value);
                this.Session.RemoteContext.IsFullscreen = value;
                this.RaisePropertyChanged();
                this.RaisePropertyChanged(nameof(this.RemoteCommandBarVisible));
            }
        }

        public bool IsMultimon
        {
            get => this.Session?.RemoteContext.IsMultimon ?? false;
            set
            {
                this.logger.For().Debug("IsMultimon is changed to {Multimon}.", value);
                // Change notifications, including both screen capture visibilities, are raised
                // only on a real change.
                if (this.Session.RemoteContext.IsMultimon != value)
                {
                    this.Session.RemoteContext.IsMultimon = value;
                    this.RaisePropertyChanged();
                    this.RaisePropertyChanged(nameof(this.ScreenCaptureVisibility));
                    this.RaisePropertyChanged(nameof(this.ScreenCaptureMonitorSelectionVisibility));
                }
            }
        }

        public ObservableCollection<IMonitor> SelectedScreens
        {
            get => this.selectedScreens ??= new ObservableCollection<IMonitor>();
            set => this.SetProperty(ref this.selectedScreens, value);
        }

        public IEnumerable<IMonitor> AppliedMonitors
        {
            get => this.appliedMonitors.OrEmpty();
            set => this.SetProperty(ref this.appliedMonitors, value);
        }

        public IList<IMonitor> Screens => this.monitorService.AllMonitors;

        public IList<int> PreferenceSelectedMonitors
        {
            get
            {
                if (!this.IsApplication)
                {
                    return this.session?.Preference.SelectedMonitors;
                }

                return this.preference.AppSelectedMonitors;
            }
        }

        private void EnterFullscreen()
        {
            this.logger.For().Debug("The remote window is going to enter fullscreen.");

            // A single-monitor fullscreen is used only when no layout came from the session
            // (Unset) and either one screen is selected or only one monitor exists.
            bool singleMonitor = this.originLayout == default(HorizonDesktopLayout) && (this.SelectedScreens.Count == 1 || this.monitorService.AllMonitors.Count() == 1);
            // A session layout other than Unset stays single-monitor unless the user picked more
            // than one screen.
            this.IsMultimon = !singleMonitor && (this.SelectedScreens.Count > 1 || this.originLayout == default(HorizonDesktopLayout));
            this.IsFullscreen = true;
            // AppliedMonitors stays null for single-monitor fullscreen with no selection, which
            // lets the window choose its own monitor.
            this.AppliedMonitors = this.IsMultimon || this.SelectedScreens.Any() ? this.GetEffectiveMonitors() : null;
            this.RemoteWindow.EnterFullscreen(this.AppliedMonitors);
            this.session?.RemoteContext.DisplayChanged();
            this.RemoteWindow.ShowShadeBar(true);
        }

        private void ExitFullscreen()
        {
            this.logger.For().Debug("The remote window is going to exit fullscreen.");
            this.IsMultimon = false;
            this.IsFullscreen = false;

            if (this.RemoteWindow?.IsWindow != true)
            {
                return;
            }

            this.RemoteWindow.ShowShadeBar(false);
            this.AppliedMonitors = null;
            this.RemoteWindow.ExitFullscreen();
        }

        private IMonitor GetLastMonitor()
        {
            int monitorIndex = this.Session.Preference.LastMonitorIndex;
            // Application sessions take the first preferred monitor instead of the saved index. An
            // index that does not exist falls back to the primary monitor.
            if (this.Session.IsApplication && this.PreferenceSelectedMonitors.Count > 0)
            {
                monitorIndex = this.PreferenceSelectedMonitors[0];
            }

            return this.monitorService.AtOrPrimary(monitorIndex);
        }

        private void SetLastMonitor(IMonitor monitor)
        {
            // Application and fullscreen placements are not saved as the last monitor, so they do
            // not change where a windowed desktop reopens.
            if (monitor == null || this.IsApplication || this.IsFullscreen)
            {
                return;
            }

            if (this.Session.Preference.LastMonitorIndex != monitor.Index)
            {
                this.Session.Preference.LastMonitorIndex = monitor.Index;
                this.logger.For().Info("The last monitor index is changed to {LastMonitorIndex}", this.session.Preference.LastMonitorIndex);
            }
        }

        private void UpdateDesktopLayout(HorizonDesktopLayout layout, Rect windowBounds, IList<int> monitors = null)
        {
            this.logger.For().Info("The desktop layout is changing to {HorizonDesktopLayout}: {Bounds}, ({Monitors}).",
                layout, windowBounds, string.Join(",", monitors.OrEmpty()));

            // originLayout is recorded even when the window is gone, because EnterFullscreen reads
            // it later to decide single versus multi-monitor.
            this.originLayout = layout;
            if (!this.RemoteWindow.IsWindow)
            {
                return;
            }

            // The user's selection is dropped on every layout change. initialScreens keeps only
            // the indexes passed in that exist locally, or null when none were passed.
            this.SelectedScreens.Clear();
            this.initialScreens = monitors == null
                ? null
                : this.monitorService.AllMonitors.Where(s => monitors.Any(m => m == s.Index)).ToList();

            // A minimized window is restored first, so the placement changes below are applied to
            // a normal window.
            if (this.RemoteWindow.WindowState == WindowState.Minimized)
            {
                this.RemoteWindow.Restore();
            }

            if (layout == HorizonDesktopLayout.Windowed || layout == HorizonDesktopLayout.WindowSmall)
            {
                // While in fullscreen, the bounds are stored as the windowed bounds and take
                // effect when fullscreen is exited.
                if (this.IsFullscreen)
                {
                    this.RemoteWindow.WindowedState = WindowState.Normal;
                    this.RemoteWindow.WindowedBounds = windowBounds;
                    this.ExitFullscreen();
                }
                else if (this.RemoteWindow.WindowState == WindowState.Maximized)
                {
                    // A maximized window gets its restore placement set before leaving maximized,
                    // so it returns to these bounds rather than the old ones.
                    this.RemoteWindow.SetWindowPlacement(windowBounds);
                    this.RemoteWindow.WindowState = WindowState.Normal;
                }
                else
                {
                    this.RemoteWindow.SetWindowPos(windowBounds);
                }
            }
            else if (layout == HorizonDesktopLayout.Maximized)
            {
                if (this.IsFullscreen)
                {
                    this.RemoteWindow.WindowedState = WindowState.Maximized;
                    this.ExitFullscreen();
                }
                else
                {
                    this.RemoteWindow.WindowState = WindowState.Maximized;
                }
            }
            else if (layout == HorizonDesktopLayout.Fullscreen)
            {
                this.IsMultimon = false;
                this.EnterFullscreen();
            }
            else
            {
                this.IsMultimon = true;
                this.EnterFullscreen();
            }

            if (this.RemoteWindow.IsVisible)
            {
                this.RemoteWindow.SetActive();
            }
        }

        /// <summary>
        /// The monitor source is chosen in order: the user's current selection, then the monitors
        /// the session started with, then the stored preference.
        /// </summary>
        private IEnumerable<IMonitor> GetEffectiveMonitors()
        {
            IEnumerable<int> monitors = this.SelectedScreens.Select(m => m.Index);
            if (monitors.Any())
            {
                this.logger.For().Trace("The user selected monitors ({Monitors}).", string.Join(",", monitors));
            }
            else if (this.initialScreens?.Any() ?? false)
            {
                monitors = this.initialScreens.Select(m => m.Index);
                this.logger.For().Trace("The session initial monitors ({Monitors}).", string.Join(", ", monitors));
            }
            else
            {
                monitors = this.PreferenceSelectedMonitors;
                this.logger.For().Trace("The user preferred monitors ({Monitors}).", string.Join(", ", monitors));
            }

            // The list is validated against the monitors that exist now. The result is written
            // back to the session, so the remote side gets the same set.
            monitors = this.monitorService.ValidateMonitors(monitors.ToList());
            this.Session.RemoteContext.Monitors = monitors.ToArray();
            this.logger.For().Debug("The available monitors ({Monitors}).", string.Join(", ", monitors));

            // An empty validated list falls back to every monitor, not to none.
            IEnumerable<IMonitor> effectiveMonitors = monitors.Any()
                ? monitors.Select(i => this.monitorService.At(i))
                : this.monitorService.AllMonitors;
            this.logger.For().Info("The effective monitors ({Monitors}).", string.Join(", ", effectiveMonitors.Select(m => m.Bounds)));
            return effectiveMonitors;
        }

        private Rect CalcDefaultBounds()
        {
            var bounds = this.GetLastMonitor().Bounds;
            // The default window is the last monitor's bounds shrunk to 75% and kept centered.
            bounds.CenterScale(0.75, 0.75);
            return bounds;
        }

        internal Rect CalcWindowedBounds(Size remoteSize, IMonitor monitor, bool logicalSizeForRemote = true,
                                         bool withTitlebar = true, bool withResizeBorder = true, bool withToolbar = true)
        {
            // The frame and the remote size are added in device pixels. A logical remote size is
            // converted first using the monitor's DPI scale.
            var frameSize = this.CalcWindowFrameSize(monitor, withTitlebar, withResizeBorder, withToolbar);
            if (logicalSizeForRemote)
            {
                remoteSize = remoteSize.LogicalToDeviceUnits(monitor.Scaling);
            }

            var windowSize = new Vector(remoteSize.Width + frameSize.Width, remoteSize.Height + frameSize.Height);
            var workarea = new Vector(monitor.WorkingArea.Width, monitor.WorkingArea.Height);
            // Each side is clamped to the work area, then the window is centered in it. For
            // example, 1920x1080 logical at scale 1.25 gives 2400x1350 plus the frame, which is
            // clamped to a 2560x1400 work area: the width fits, and the height becomes min(1400,
            // 1350 + frame).
            windowSize = new Vector(Math.Min(workarea.X, windowSize.X.ToInt32()), Math.Min(workarea.Y, windowSize.Y.ToInt32()));
            return monitor.WorkingArea.Center(windowSize.X, windowSize.Y);
        }

        private Size CalcWindowFrameSize(IMonitor monitor, bool withTitleBar, bool withResizeBorder, bool withToolbar)
        {
            // An Avalonia window is sized by its client area, so no frame is added to it.
#if EVTETO_REMOTE
            Size frameSize = default;
            if (withTitleBar)
            {
                frameSize.Height += this.monitorService.GetWindowTitleBarHeightForMonitor(monitor.Index);
            }

            if (withResizeBorder)
            {
                var resizeBorder = ModernChromeWindow.LogicalResizeBorder;
                // The resize border is counted on both sides horizontally, but only once
                // vertically plus one extra logical pixel, all scaled to device pixels. For
                // example, a border of 4 at scale 1.5 adds 12 to the width and 7.5 to the height.
                frameSize.Width += 2 * resizeBorder.Width * monitor.Scaling;
                frameSize.Height += (resizeBorder.Height + 1) * monitor.Scaling;
            }

            if (withToolbar)
            {
                frameSize.Height += this.monitorService.GetWindowCommandBarHeightForMonitor(monitor.Index);
            }

            return frameSize;
#else
            return default;
#endif
        }

        private void OnDisplaySettingsChanged(object sender, EventArgs e)
        {
            // Indexes are read before the collection is refreshed. A selection that is no longer
            // valid after the display change is discarded instead of re-added.
            var selectedMonitors = this.SelectedScreens.Select(s => s.Index).ToList();
            if (selectedMonitors.Any() && !this.monitorService.IsValidateMonitors(selectedMonitors, out _))
            {
                this.logger.For().Info("The selected screens are reset due to invalid selection: ({SelectedScreens})",
                    string.Join(",", selectedMonitors));
                selectedMonitors.Clear();
            }

            this.MonitorSelectionErrorMessage = string.Empty;
            this.FullscreenResetCommand.NotifyCanExecuteChanged();
            this.RaisePropertyChanged(nameof(this.Screens));
            this.RaisePropertyChanged(nameof(this.IsFullscreenVisible));
            this.RaisePropertyChanged(nameof(this.IsSelectiveMonitorVisible));
            this.RaisePropertyChanged(nameof(this.SelectedScreens));
            // Monitors are looked up again by index, so the collection holds the current monitor
            // objects after the display change.
            selectedMonitors.ForEach(i => this.SelectedScreens.Add(this.monitorService.At(i)));

            // A fullscreen window is rebuilt on the dispatcher with the new monitor set. The
            // windowed bounds are reset to the default for the last monitor, which may have
            // changed.
            if (this.IsFullscreen)
            {
                this.RemoteWindow.Async(() =>
                {
                    if (this.RemoteWindow.IsDisposed)
                    {
                        this.logger.For().Debug("The remote window has been disposed.");
                        return;
                    }

                    this.SetLastMonitor(this.GetLastMonitor());
                    // The windowed bounds are reset so that leaving fullscreen later lands on the
                    // current last monitor.
                    this.RemoteWindow.WindowedBounds = this.CalcDefaultBounds();
                    this.EnterFullscreen();
                    if (this.RemoteWindow.IsVisible)
                    {
                        this.RemoteWindow.Async(() => this.RemoteWindow.SetActive());
                    }
                });
            }
        }

        private void OnWorkareaChanged()
        {
            this.logger.For().Info("The workarea has changed.");
            this.RemoteWindow.Async(() =>
            {
                if (this.RemoteWindow.IsDisposed)
                {
                    this.logger.For().Debug("The remote window has been disposed.");
                    return;
                }

                if (this.IsFullscreen)
                {
                    this.EnterFullscreen();
                }

                if (this.IsApplication)
                {
                    this.Session.RemoteContext.WorkAreaChanged();
                }
            });
        }

        private async void OnConfirmDisconnection(object sender, CancelEventArgs e)
        {
            // Every close request is cancelled here, including the second one while the dialog is
            // open. The window only goes away after the user confirms: it is hidden and the
            // session is disconnected. isClosing stops a second confirmation dialog from stacking
            // on top of the first.
            e.Cancel = true;
            if (this.isClosing)
            {
                this.logger.For().Trace("The confirmation dialog is already showing.");
                return;
            }

            this.isClosing = true;
            this.logger.For().Info("Show a dialog to confirm if the user wants to disconnect session.");

            var dialogTitle = this.session.IsDesktop
                ? Resources.DisconnectFromDesktop_Title
                : Resources.DisconnectFromApplication_Title;
            string dialogContent = this.session.IsDesktop
                ? this.session.LogoffAfterDisconnectMins.GetDisconnectPrompt(false)
                : string.Format(Resources.DisconnectFromSession_Format, Resources.ApplicationSession_Text);

            if (await this.ShowContentDialogAsync(dialogTitle, dialogContent, Resources.OK_Text,
                Resources.Cancel_Text, DialogButton.Primary).ConfigureAwait(true) == DialogResult.Primary)
            {
                this.logger.For().Info("The user has conformed closing remote window.");
                if (this.RemoteWindow != null)
                {
                    this.RemoteWindow.HideAsync(() => this.session?.Disconnect());
                }
                else
                {
                    this.session?.Disconnect();
                }
            }

            // This is reached on both OK and Cancel, so a later close attempt shows the dialog
            // again.
            this.isClosing = false;
        }

        ///////////////////////////////////////////////////////////////////////
        // Fullscreen commands
        ///////////////////////////////////////////////////////////////////////
        private DelegateCommand minimizeCommand;
        private DelegateCommand fullscreenCommand;
        private RelayCommand<SplitButton> fullscreenApplyCommand;
        private RelayCommand<SplitButton> fullscreenResetCommand;
        private DelegateCommand selectiveMonitorsChangedCommand;
        private DelegateCommand disconnectCommand;
        private DelegateCommand logoffCommand;
        private DelegateCommand resetCommand;
        private DelegateCommand restartCommand;
        private DelegateCommand sendCADCommand;
        private DelegateCommand settingsCommand;
        private DelegateCommand aboutCommand;
        private DelegateCommand tabletModeKeyboardCommand;
        private DelegateCommand switchToOtherDesktopCommand;
        private ISessionView usbSettings;
        private DelegateCommand bluetoothCommand;
        private FileCopyViewModel fileCopyProgress;
        private DateTime lastInfoBarTime;
        private bool displayedInfoBar;
        private TimeSpan remainingTime;
        private DispatcherTimer reconnectingTimer;
        private bool screenCaptureReady;
        private DelegateCommand sendScreenCaptureCommand;
        private IDialog aboutDialog;
        private IDialog settingsDialog;
        private MonitorDisplayItem selectedDisplay;
        private Button printScreenButtonRef;
        private RelayCommand<Button> commandToStoreButtonRef;
        private ICommand loadingMonitorsCommand;

        public DelegateCommand FullscreenCommand => this.fullscreenCommand
            ??= new DelegateCommand(() =>
            {
                if (this.IsFullscreen)
                {
                    this.ExitFullscreen();
                }
                else
                {
                    this.EnterFullscreen();
                }
            });

        public RelayCommand<SplitButton> FullscreenApplyCommand => this.fullscreenApplyCommand
            ??= new RelayCommand<SplitButton>(fullscreenButton =>
            {
                fullscreenButton?.Flyout?.Hide();
                this.EnterFullscreen();
            }, _ => string.IsNullOrEmpty(this.MonitorSelectionErrorMessage));

        public RelayCommand<SplitButton> FullscreenResetCommand => this.fullscreenResetCommand
            ??= new RelayCommand<SplitButton>(fullscreenButton =>
            {
                fullscreenButton?.Flyout?.Hide();
                this.SelectedScreens.Clear();
                if (this.IsFullscreen)
                {
                    this.EnterFullscreen();
                }
                this.FullscreenResetCommand.NotifyCanExecuteChanged();
            }, _ => this.SelectedScreens?.Any() ?? false);

        public DelegateCommand SelectiveMonitorsChangedCommand => this.selectiveMonitorsChangedCommand
            ??= new DelegateCommand(() =>
            {
                this.monitorService.IsValidateMonitors(this.SelectedScreens.Select(s => s.Index).ToList(), out var error);
                this.logger.For().Debug("Selected screens is changed to ({SelectedScreen}): {Error}",
                    string.Join(",", this.SelectedScreens.Select(s => s.Index)), error);
                this.MonitorSelectionErrorMessage = error;
                this.FullscreenResetCommand.NotifyCanExecuteChanged();
            });

        public DelegateCommand MinimizeCommand => this.minimizeCommand
            ??= new DelegateCommand(() =>
            {
                this.logger.For().Info("User clicked 'Minimize' button.");
                this.RemoteWindow.WindowState = WindowState.Minimized;
            });

        public DelegateCommand SettingsCommand => this.settingsCommand ??= new DelegateCommand(this.OnSettingsClicked);

        private void OnSettingsClicked()
        {
            this.logger.For().Info("User clicked 'Settings' button.");
#if EVTETO_REMOTE
            if (this.settingsDialog?.IsWindow ?? false)
            {
                this.settingsDialog.Activate();
            }
            else
            {
                this.settingsDialog = this.serverSettingsViewService.ShowDialog(this.session.Server);
            }
#endif
        }

        public bool IsCommandbarFlyoutOpen
        {
            get => this.isCommandbarFlyoutOpen;
            set
            {
                this.isCommandbarFlyoutOpen = value;
                this.RemoteWindow.EvaluateShadeBarAutoHideStatus(value);
            }
        }

        public bool RemoteCommandBarVisible => !this.IsFullscreen && !this.SignInWindowMode;
        public bool OverflowButtonVisibility => !this.IsApplication;

        /// <summary>
        /// Only one of the plain fullscreen button and the monitor picker is shown, based on the
        /// monitor count, and neither is shown for applications.
        /// </summary>
        public bool IsFullscreenVisible => !this.IsApplication && this.monitorService.AllMonitors.Length == 1;
        public bool IsSelectiveMonitorVisible => !this.IsApplication && this.monitorService.AllMonitors.Length > 1;
        public bool CanShowSettings => !this.groupPolicies.HideSettingsInDesktopToolbarMenu.GetValueOrDefault() && !this.IsCollaboration;

        public DelegateCommand AboutCommand => this.aboutCommand ??= new DelegateCommand(() =>
        {
            this.logger.For().Info("User clicked 'About' button.");
#if EVTETO_REMOTE
            if (this.aboutDialog?.IsWindow ?? false)
            {
                this.aboutDialog.Activate();
            }
            else
            {
                this.aboutDialog = this.aboutViewService?.ShowDialog();
            }
#endif
        });

        public DelegateCommand TabletModeKeyboardCommand => this.tabletModeKeyboardCommand ??= new DelegateCommand(() =>
        {
            this.logger.For().Info("User clicked 'Keyboard' button.");
#if EVTETO_REMOTE
            this.keyboardService?.ToggleTouchKeyboard();
#endif
            // Input is grabbed again after a 300 ms delay, so the touch keyboard toggle does not
            // keep focus.
            this.Session.RemoteContext.RequestGrab(300);
        });

        public DelegateCommand DisconnectCommand => this.disconnectCommand ??= new DelegateCommand(() =>
        {
            this.logger.For().Info("User clicked 'Close' or 'Disconnect' button.");
            this.RemoteWindow.Close();
        });

        public DelegateCommand SendCADCommand => this.sendCADCommand ??= new DelegateCommand(() => this.Session.RemoteContext.SendCAD());

        public DelegateCommand LogoffCommand => this.logoffCommand
            ??= new DelegateCommand(async () =>
            {
                if (await this.ShowContentDialogAsync(Resources.LogoffFromDesktop_Title,
                    Resources.LogoffFromDesktop_Text, Resources.OK_Text,
                    Resources.Cancel_Text).ConfigureAwait(true) == DialogResult.Primary)
                {
                    this.Session.Logoff();
                }
            });

        public DelegateCommand ResetCommand => this.resetCommand
            ??= new DelegateCommand(async () =>
            {
                if (await this.ShowContentDialogAsync(Resources.ResetDesktopConfirm_Text,
                    Resources.ResetDesktopDescription_Text, Resources.OK_Text,
                    Resources.Cancel_Text).ConfigureAwait(true) == DialogResult.Primary)
                {
                    this.Session.Reset();
                }
            });

        public bool ResetVisibility => !this.groupPolicies.HideResetDesktopInDesktopToolbarMenu.GetValueOrDefault() && this.CanReset;
        public DelegateCommand RestartCommand => this.restartCommand
            ??= new DelegateCommand(async () =>
            {
                if (await this.ShowContentDialogAsync(Resources.RestartDesktopConfirm_Text,
                    Resources.RestartDesktopDescription_Text, Resources.OK_Text,
                    Resources.Cancel_Text).ConfigureAwait(true) == DialogResult.Primary)
                {
                    this.session?.Restart();
                }
            });

        public bool CanShowSwitchToOtherDesktop => this.applicationService.CanShowMainWindow;
        public DelegateCommand SwitchToOtherDesktopCommand => this.switchToOtherDesktopCommand ??= new DelegateCommand(() =>
        {
            this.logger.For().Info("The user clicked 'Switch to Other Desktop'.");
            this.serverService.IsBackground = false;
            this.eventAggregator.GetEvent<ClientShowEvent>().Publish();
        }, () => this.CanShowSwitchToOtherDesktop);

        public bool RestartVisibility => !this.groupPolicies.HideRestartDesktopInDesktopToolbarMenu.GetValueOrDefault() && this.CanRestart;
        public bool HelpCommandVisibility => !this.groupPolicies.HideHelpInDesktopToolbarMenu.GetValueOrDefault();

        private async Task<DialogResult> ShowContentDialogAsync(string title, string content,
            string primaryButton, string secondaryButton,
            DialogButton defaultButton = DialogButton.Primary)
        {
            // Close informational dialogs so that it does not overlaid.
#if EVTETO_REMOTE
            if (this.aboutDialog?.IsWindow ?? false)
            {
                this.aboutDialog.Close();
            }
            if (this.settingsDialog?.IsWindow ?? false)
            {
                this.settingsDialog.Close();
            }
#endif

            // Input to the session is blocked while the modal dialog is open and unblocked once it
            // returns, whatever the answer was.
            this.Session.RemoteContext.IsEnabled = false;
            var result = await this.RemoteWindow.ShowContentDialogAsync(title, content, primaryButton,
                secondaryButton, defaultButton);
            this.Session.RemoteContext.IsEnabled = true;
            return result;
        }

#if EVTETO_REMOTE
        public ISessionView UsbSettings => this.usbSettings ??= this.sessionViewFactory.CreateSessionUsbView(this.session);
#endif
        public bool BluetoothVisibility => this.groupPolicies.ShowBluetoothIcon ?? this.preference.ShowBluetoothIcon;
        public DelegateCommand BluetoothCommand => this.bluetoothCommand ??= new DelegateCommand(() =>
        {
            this.launcherService.Launch("ms-settings:bluetooth");
        });

        ///////////////////////////////////////////////////////////////////////
        // IDriveSharingService
        ///////////////////////////////////////////////////////////////////////
        public static bool DriveSharingPrompted { get; private set; }

        public void UpdateDriveSharing(bool autoAccessRemovable, IList<string> sharingFolders)
        {
            this.logger.For().Info("Updating folder redirection settings: {count} folders, removable: {enabled}.",
                sharingFolders.Count, autoAccessRemovable);

            DriveSharingPrompted = true;
            this.Session.RemoteContext.SetFolderRedirection(autoAccessRemovable, sharingFolders);
        }

        public void OnFolderRedirectionReady(HorizonFolderRedirectionMode mode)
        {
#if EVTETO_REMOTE
            if (this.groupPolicies.DisableSharing ?? false)
            {
                this.logger.For().Info("Folder redirection is disabled by policy.");
            }
            else if (mode == HorizonFolderRedirectionMode.Prompt
                     && !this.SuppressSharingPrompt
                     && !DriveSharingPrompted
                     && !this.preference.SharingPromptSuppressed)
            {
                var vm = this.Container.Resolve<DriveSharingPromptDialogViewModel>();
                this.RemoteWindow.ShowDialog<DriveSharingPromptDialogView>(vm, false, true);
            }
            else
#endif
            {
                this.UpdateDriveSharing(this.preference.SharingAccessRemovable, this.preference.SharingDirectories.ToList());
            }
        }

        ///////////////////////////////////////////////////////////////////////
        // IFileCopyService
        ///////////////////////////////////////////////////////////////////////
        public event Action<HorizonOperationState> FileCopyStateChanged;

        public void CloseFileCopyProgressDialog()
        {
            this.fileCopyProgress?.CancelCommand.Execute(null);
        }

        /// <summary>
        /// The first state of a copy opens the progress dialog; the dialog follows later states
        /// through FileCopyStateChanged and closes itself when done or cancelled.
        /// </summary>
        public void OnFileCopyProgress(FileCopyType type, HorizonOperationState state)
        {
            this.logger.For().Debug("File copy for {FileCopyType}: {State} {Progress}.", type, state.State, state.Progress);
            if (this.fileCopyProgress == null)
            {
                this.fileCopyProgress = this.Container.Resolve<FileCopyViewModel>();
                var parameters = new DialogParameters
                {
                    { "FileCopyService", this },
                    { "FileCopyType", type },
                    { "FileCopyState", state },
                };
                this.RemoteWindow.ShowDialog(this.fileCopyProgress, parameters);
            }
            else
            {
                this.FileCopyStateChanged?.Invoke(state);
            }
        }

        public void FinishOperation()
        {
            this.logger.For().Debug("Progress window for the file copy is closed.");
            this.fileCopyProgress = null;
        }

        public void CancelFileCopy(FileCopyType type)
        {
            this.logger.For().Info("File copy for {FileCopyType} is canceled.", type);

            if (type == FileCopyType.File)
            {
                this.Session.RemoteContext.CancelFileCopyPaste();
            }
            else
            {
                this.Session.RemoteContext.CancelFileDragDrop();
            }
        }

        ///////////////////////////////////////////////////////////////////////
        // Security keys
        ///////////////////////////////////////////////////////////////////////
        private readonly List<System.Windows.Input.ICommand> fido2Dismissals = new();

        /// <summary>
        /// Each step of a security-key request opens its dialog over the remote area, from the UI thread: the
        /// PIN prompts come on the engine's thread.
        /// </summary>
        private void ShowFido2Dialog<T>(IFido2MessageService service, IHorizonFido2Message message, Func<T, System.Windows.Input.ICommand> dismiss)
        {
            this.Async(() =>
            {
                this.logger.For().Info("Security key request: {dialog} for {relyingParty}.", typeof(T).Name, message.RpIdentifier);
                var vm = this.Container.Resolve<T>();
                var dismissal = dismiss(vm);
                this.fido2Dismissals.Add(dismissal);
                var parameters = new DialogParameters
                {
                    { "Fido2MessageService", service },
                    { "Fido2Message", message },
                };
                this.RemoteWindow.ShowDialog(vm, parameters, _ => this.fido2Dismissals.Remove(dismissal));
            });
        }

        /// <summary>
        /// The request is over: the dialogs of its steps still open are dismissed, the last shown first, each by
        /// its own Cancel (Close, Done), which finds nothing left to cancel.
        /// </summary>
        private void OnFido2Completed()
        {
            this.Async(() =>
            {
                this.logger.For().Info("Security key request completed.");
                foreach (var dismissal in Enumerable.Reverse(this.fido2Dismissals.ToList()))
                {
                    dismissal.Execute(null);
                }
            });
        }

        ///////////////////////////////////////////////////////////////////////
        // IGeolocationSharingService
        ///////////////////////////////////////////////////////////////////////
        public static bool GeolocationSharingPrompted { get; private set; }

        public void UpdateGeolocationRedirection(bool allowed)
        {
            this.logger.For().Info("Accessing to geolocation is {allowed} by user.",
                allowed ? "allowed" : "denied");

            GeolocationSharingPrompted = true;
            this.Session.RemoteContext.SetGeolocationRedirectionEnabled(allowed);
        }

        public void OnGeolocationRedirectionRequested()
        {
            this.logger.For().Info("Requesting to access to geolocation.");

            // If the prompt is not shown and the preference does not allow access, nothing is sent
            // to the session, leaving redirection at its current state.
#if EVTETO_REMOTE
            if (this.preference.GeoSharingPrompt && !this.SuppressSharingPrompt && !GeolocationSharingPrompted)
            {
                var vm = this.Container.Resolve<GeolocationSharingPromptViewModel>();
                this.RemoteWindow.ShowDialog<GeolocationSharingPromptWindow>(vm, false, true);
            }
            else
#endif
            if (this.preference.GeoSharingAllowed)
            {
                this.logger.For().Info("Accessing to geolocation is allowed automatically.");
                this.Session.RemoteContext.SetGeolocationRedirectionEnabled(true);
            }
        }

        public void OnNetworkQualitySettingEnableDisplayUpdate(bool enableDisplay)
        {
            // The server's display setting is ignored when the user has set it manually.
            if (!this.preference.DisableDisplayNetworkStateManually)
            {
                this.preference.DisableDisplayNetworkState = !enableDisplay;
            }
        }

        public void OnNetworkQualitySettingIntervalUpdate(uint interval)
        {
            this.preference.DisplayNetworkStateInterval = interval;
        }

        public void OnNetworkQualityUpdated(IHorizonNetworkQualityState networkQuality)
        {
            if (this.preference.DisableDisplayNetworkState)
            {
                return;
            }

            // Notices go only to the session that is active, so other windows do not all show the
            // same warning.
            if (!(this.session?.IsActivated ?? false))
            {
                this.logger.For().Trace("Ignored the network quality state due to the session is not activated.");
                return;
            }

            // The interval defaults to 5 minutes. A stored interval of 0, or a manually disabled
            // state, keeps that default.
            uint intervalInMinutes = 5;
            if (!this.preference.DisableDisplayNetworkStateManually && this.preference.DisplayNetworkStateInterval != 0)
            {
                intervalInMinutes = this.preference.DisplayNetworkStateInterval;
            }

            var windowHandle = this.RemoteWindow.GetFocusedWindow();
            var networkQualityState = networkQuality.QualityState;
            // Once the user has dismissed the info bar for the focused window, no more notices are
            // shown there.
#if EVTETO_REMOTE
            if (this.infobarService.GetDismissed(windowHandle))
            {
                return;
            }
#endif

            if (networkQualityState >= HorizonNetworkQuality.Ok
                && networkQualityState == HorizonNetworkQuality.Bad)
            {
                // On the first notice, the flag is set and the start time is recorded, so the
                // elapsed time is zero and the notice is shown. Later notices use the current
                // time.
                var currentTime = this.displayedInfoBar ? DateTime.Now : (this.displayedInfoBar = true, this.lastInfoBarTime = DateTime.Now).Item2;
                var elapsedMinutes = currentTime - this.lastInfoBarTime;
                // A notice is suppressed while less than the interval has passed since the last
                // one. A zero elapsed time (the first notice) is let through.
                if (elapsedMinutes.TotalMinutes > 0 && elapsedMinutes.TotalMinutes < intervalInMinutes)
                {
                    return;
                }

                this.lastInfoBarTime = currentTime;
                this.infobarService.Show(windowHandle, Resources.RemoteDesktopNetworkUnstable_Text);
            }
        }

        private void Async(Action action)
        {
            if (action == null) return;

            try
            {
                var dispatcher = Dispatcher.UIThread;
                // Work is queued at ContextIdle, after pending input and rendering. If there is no
                // WPF application, the calling thread's dispatcher is used.
                dispatcher.Post(action, DispatcherPriority.ContextIdle);
            }
            catch (Exception ex)
            {
                this.logger.For().Exception(ex, "Failed to queue UI action in RemoteWindowViewModel.Async");
            }
        }

        public TimeSpan RemainingTime
        {
            get => this.remainingTime;
            set => this.SetProperty(ref this.remainingTime, value);
        }

        public void OnReconnecting()
        {
            // Post to UI thread to avoid cross-thread exceptions
            this.Async(() =>
            {
                try
                {
                    this.Session.RemoteContext.IsEnabled = false;
                    this.RemoteWindow.IsRemoteEnabled = false;
                }
                catch (Exception ex)
                {
                    // The overlay and countdown are still shown even if disabling input fails.
                    this.logger.For().Exception(ex, "Failed to disable session during reconnection - continuing anyway");
                    // Continue with reconnection overlay even if disable failed
                }

                // The countdown starts at 120 seconds and goes down by one each second. The timer
                // stops when it reaches zero.
                this.RemainingTime = TimeSpan.FromSeconds(120);
                
                // Store timer reference so we can stop it when reconnection completes
                this.reconnectingTimer = new DispatcherTimer(DispatcherPriority.Background);
                this.reconnectingTimer.Interval = TimeSpan.FromSeconds(1);
                this.reconnectingTimer.Tick += (_, _) =>
                {
                    this.RemainingTime -= TimeSpan.FromSeconds(1);
                    if (this.RemainingTime.TotalSeconds == 0)
                        this.reconnectingTimer.IsEnabled = false;                
                };

                this.RemoteWindow.ShowOverlaidContent(this);
                this.reconnectingTimer.IsEnabled = true;
            });
        }

        public void OnReconnected()
        {
            // Ensure overlay removal happens on UI thread
            this.Async(() =>
            {
                this.OnReconnectedImpl();
            });
        }

        private void OnReconnectedImpl()
        {
            // Stop the reconnecting countdown timer
            if (this.reconnectingTimer != null)
            {
                this.reconnectingTimer.IsEnabled = false;
                this.reconnectingTimer = null;
            }

            this.RemoteWindow.HideOverlaidContent();
            this.Session.RemoteContext.IsEnabled = true;
            this.RemoteWindow.IsRemoteEnabled = true;
        }

        ///////////////////////////////////////////////////////////////////////
        // IScreenCaptureService
        ///////////////////////////////////////////////////////////////////////
        private Point _shiftPoint = new Point(0, 0);

        public ObservableCollection<MonitorDisplayItem> Displays { get; set; } = new ObservableCollection<MonitorDisplayItem>();

        private bool isScreenCaptureFlyoutOpen;

        public bool IsScreenCaptureFlyoutOpen
        {
            get => this.isScreenCaptureFlyoutOpen;
            set => this.SetProperty(ref this.isScreenCaptureFlyoutOpen, value);
        }

        /// <summary>
        /// The print-screen flyout serves both the single-monitor button and the monitor picker.
        /// </summary>
        public bool IsScreenCaptureFlyoutEnabled => this.ScreenCaptureVisibility || this.ScreenCaptureMonitorSelectionVisibility;

        public void PopulateDisplays() => this.LoadingMonitorsCommand.Execute(null);

        public void HandleSingleMonitorCapture() => this.HandleScreenCaptureRequest();

        public void SelectMonitorFromFlyout(MonitorDisplayItem item)
        {
            this.IsScreenCaptureFlyoutOpen = false;
            this.SelectedDisplay = item;
        }

        /// <summary>
        /// ScreenCaptureVisibility and ScreenCaptureMonitorSelectionVisibility are mutually
        /// exclusive: the single button is for one monitor, and the picker is for multi-monitor.
        /// </summary>
        public bool ScreenCaptureVisibility => !this.IsApplication && this.session.RemoteContext.ScreenCaptureEnabled && !this.IsMultimon;

        public bool ScreenCaptureReady
        {
            get => this.screenCaptureReady;
            private set => this.SetProperty(ref this.screenCaptureReady, value);
        }

        public DelegateCommand SendScreenCaptureCommand => this.sendScreenCaptureCommand
            ??= new DelegateCommand(() =>
            {
                this.HandleScreenCaptureRequest();
            });

        public void HandleScreenCaptureRequest()
        {
            bool suppressed = this.preference.ScreenCapturePromptSuppressed;
            this.logger.For().Info("User is requesting to capture a screenshot. The prompt is {suppressed}.",
                suppressed ? "suppressed" : "not suppressed");
            // ScreenCaptureReady stays false until the session reports the capture is ready or the
            // request is cancelled.
            this.ScreenCaptureReady = false;
            if (suppressed)
            {
                this.SendScreenCapture();
            }
            else
            {
                var vm = this.Container.Resolve<ScreenCaptureConfirmViewModel>();
                this.RemoteWindow.ShowDialog(vm, null, result =>
                {
                    if (result == DialogResult.Primary)
                    {
                        this.SendScreenCapture();
                    }
                    else
                    {
                        this.CancelScreenCapture();
                    }
                });
            }
        }

        public void SendScreenCapture()
        {
            this.logger.For().Debug("Sending request to capture a screenshot.");
            this.session?.RemoteContext.SendScreenCapture();
        }

        public void CancelScreenCapture()
        {
            this.logger.For().Info("The request is canceled.");
            this.ScreenCaptureReady = true;
        }

        public void OnScreenCaptureReady()
        {
            this.logger.For().Debug("Screen capture is ready.");
            this.RaisePropertyChanged(nameof(this.ScreenCaptureVisibility));
            this.RaisePropertyChanged(nameof(this.ScreenCaptureMonitorSelectionVisibility));
            this.RaisePropertyChanged(nameof(this.IsScreenCaptureFlyoutEnabled));
            this.ScreenCaptureReady = true;
        }

        public bool ScreenCaptureMonitorSelectionVisibility => !this.IsApplication && this.session.RemoteContext.ScreenCaptureEnabled && this.IsMultimon;

        public MonitorDisplayItem SelectedDisplay
        {
            get => this.selectedDisplay;
            set
            {
                this.SetProperty(ref this.selectedDisplay, value);
                // Choosing a display closes the picker flyout and captures that monitor's bounds,
                // moved into the shifted space.
                if (this.selectedDisplay != null)
                {
                    this.printScreenButtonRef?.Flyout?.Hide();
                    Rect shiftedBounds = this.GetShiftedBounds(this.SelectedDisplay.Monitor.Bounds, this._shiftPoint);
                    this.logger.For().Info("Selected display bounds: {bounds}, Shifted bounds: {shiftedBounds}", this.SelectedDisplay.Monitor.Bounds, shiftedBounds);
                    this.HandleScreenCaptureRequest(shiftedBounds);
                }
            }
        }

        public RelayCommand<Button> CommandToStoreButtonRef => this.commandToStoreButtonRef
            ??= new RelayCommand<Button>(printScreenButton => this.printScreenButtonRef = printScreenButton);

        public System.Windows.Input.ICommand LoadingMonitorsCommand => this.loadingMonitorsCommand ??= new DelegateCommand(() =>
        {
            this.Displays.Clear();
            // The shift is computed once from the virtual screen and reused for every monitor
            // selected from this list.
            this._shiftPoint = this.GetCoordinatesForShift(this.monitorService.VirtualScreen);
            foreach (var monitor in this.monitorService.AllMonitors)
            {
                var display = new MonitorDisplayItem
                {
                    Monitor = monitor,
                    Label = (monitor.Index + 1).ToString(),
                    ShiftedBounds = this.GetShiftedBounds(monitor.Bounds, this._shiftPoint),
                };
#if EVTETO_REMOTE

                // before we transform this bitmap to a WPF catered image format, we scale it down to 30%
                // so that it is cheaper to transform, which is important especially when there are a lot of monitors
                if (ConvertBitmapToBitmapImage(GetBitmapScaled(monitor.Bounds, 0.3f), out var bitmapImage))
                {
                    display.CurrentScreen = bitmapImage;
                }
#endif

                this.Displays.Add(display);
            }
        });

        public void HandleScreenCaptureRequest(Rect selectedDisplayBounds)
        {
            bool suppressed = this.preference.ScreenCapturePromptSuppressed;
            this.logger.For().Info("User is requesting to capture a screenshot. The prompt is {suppressed}.",
                suppressed ? "suppressed" : "not suppressed");
            this.ScreenCaptureReady = false;
            if (suppressed)
            {
                this.SendScreenCapture(selectedDisplayBounds);
            }
            else
            {
                var vm = this.Container.Resolve<ScreenCaptureConfirmViewModel>();
                this.RemoteWindow.ShowDialog(vm, null, result =>
                {
                    if (result == DialogResult.Primary)
                    {
                        this.SendScreenCapture(selectedDisplayBounds);
                    }
                    else
                    {
                        this.CancelScreenCapture();
                    }
                });
            }
        }

        public void SendScreenCapture(Rect selectedDisplayBounds)
        {
            this.logger.For().Debug("Sending request to capture a screenshot.");
            // The bounds are truncated to integers, so fractional DPI-scaled edges round toward
            // zero.
            this.session?.RemoteContext.SendScreenCapture((int)selectedDisplayBounds.Left, (int)selectedDisplayBounds.Top, (int)selectedDisplayBounds.Width, (int)selectedDisplayBounds.Height);
        }

#if EVTETO_REMOTE
        // This function returns scaled down bitmap version of a specified screen
        public Bitmap GetBitmapScaled(Rect screenRect, float scaleFactor)
        {
            // put the screenRect Rect values into variables of the datatype expected below (avoid a bunch of casting)
            var screenRectangle = new System.Drawing.Rectangle((int)screenRect.X, (int)screenRect.Y, (int)screenRect.Width, (int)screenRect.Height);

            // A scale factor outside (0, 1] is replaced with 0.5. With 0.3, a 1920x1080 screen
            // becomes 576x324.
            if (scaleFactor <= 0 || scaleFactor > 1)
            {
                scaleFactor = 0.5F;
            }

            int width = (int)(screenRectangle.Width * scaleFactor);
            int height = (int)(screenRectangle.Height * scaleFactor);

            // create the new empty bitmap
            Bitmap originalBitmap = new Bitmap(screenRectangle.Width, screenRectangle.Height);

            // only within the using will occur the editable change to graphics
            using (Graphics graphics = Graphics.FromImage(originalBitmap))
            {
                // this function does the actual capturing of the screenshot
                graphics.CopyFromScreen(screenRectangle.Location, new System.Drawing.Point(0, 0), screenRectangle.Size);

                // return the caputured screenshot and calls the rescale functionality and returns it at the same time
                return new Bitmap(originalBitmap, new System.Drawing.Size(width, height));
            }

        }

        public bool ConvertBitmapToBitmapImage(Bitmap bitmap, out Bitmap? bitmapImage)
        {
            bitmapImage = null;
            if (bitmap is null)
            {
                return false;
            }

            try
            {
                using (MemoryStream memoryStream = new MemoryStream())
                {
                    // memory stream needed because saving the image to a file is too slow
                    bitmap.Save(memoryStream, ImageFormat.Png);

                    // stream setup after the bitmap saving
                    memoryStream.Seek(0, SeekOrigin.Begin);
                    bitmapImage = new Bitmap();
                    bitmapImage.BeginInit();
                    bitmapImage.StreamSource = memoryStream;
                    // OnLoad reads the whole stream during EndInit, so the image stays usable
                    // after the using block disposes the stream.
                    bitmapImage.CacheOption = BitmapCacheOption.OnLoad;
                    bitmapImage.EndInit();
                }

                return true;
            }
            catch
            {
                bitmapImage = null;
                return false;
            }
        }

#endif

        public Rect GetShiftedBounds(Rect screenRect, Point shift)
        {
            // The shift is truncated to whole pixels before it is added, so the bounds sent to the
            // session are in the same origin-shifted space.
            var shiftedRect = new Rect(screenRect.X + (int)shift.X, screenRect.Y + (int)shift.Y, screenRect.Width, screenRect.Height);

            return shiftedRect;
        }

        // this function is used to handle negative values which could be if monitor's position on Y axis is upside over the primary monitor
        
        public Point GetCoordinatesForShift(Rect screenRect)
        {

            // return 0, absolute value of Y coordinate
            if (screenRect.Y < 0)
            {
                return new Point(0, (int)Math.Abs(screenRect.Y));
            }

            // return  absolute value of X coordinate, 0
            if (screenRect.X < 0)
            {
                return new Point((int)Math.Abs(screenRect.X), 0);
            }

            return new Point(0, 0);

        }

        ///////////////////////////////////////////////////////////////////////
        // IWebrtcSharingService
        ///////////////////////////////////////////////////////////////////////
#if EVTETO_REMOTE
        
        public void PermitWebrtcSharing(IHorizonWebrtcSharing response)
        {
            // A silent request can only reuse a stored answer when the prompt is suppressed.
            // Otherwise it gets Invalid rather than Allow or Block.
            if (response.Silent)
            {
                if (this.preference.WebrctSuppressSharingPrompt)
                {
                    response.WebrtcSharingPermission = this.preference.WebrtcSharingAllowed ? HorizonWebrtcSharingPerm.Allow : HorizonWebrtcSharingPerm.Block;
                }
                else
                {
                    response.WebrtcSharingPermission = HorizonWebrtcSharingPerm.Invalid;
                }
            }
            else
            {
                response.WebrtcSharingPermission = this.preference.WebrtcSharingAllowed ? HorizonWebrtcSharingPerm.Allow : HorizonWebrtcSharingPerm.Block;
            }
            
            this.logger.For().Info("Permit webrtc sharing: {Perm}.", response.WebrtcSharingPermission);
            
            response.SetWebrtcSharingPerm();
            
        }

        public void OnWebrtcSharingPermRequested(IHorizonWebrtcSharing response)
        {
            this.logger.For().Info("Requesting to access to webrtc sharing: Silent: {Silent}.", response.Silent);
            
            // A silent request, an unattended or non-interactive client, or a suppressed prompt
            // all answer without showing the consent dialog.
            if (response.Silent || this.SuppressSharingPrompt || this.preference.WebrctSuppressSharingPrompt)
            {
                this.PermitWebrtcSharing(response);
            }
            else
            {
                var vm = this.Container.Resolve<WebrtcSharingConsentDialogViewModel>((typeof(IHorizonWebrtcSharing), response));
                this.RemoteWindow.ShowDialog<WebrtcSharingConsentDialog>(vm, false, true);
            }
        }
#endif
    }
}
