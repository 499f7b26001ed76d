using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Media;
using System.Windows.Threading;

using Microsoft.Extensions.Logging;

using Prism.Commands;
using Prism.Events;
using Prism.Mvvm;
using Prism.Services.Dialogs;

using EvteTo.Horizon.Client.Contracts;
using EvteTo.Horizon.Client.Controls.Extensions;
using EvteTo.Horizon.Client.Events;
using EvteTo.Horizon.Client.Infra;
using EvteTo.Horizon.Client.UI.Contracts;

using Resources = EvteTo.Horizon.Client.UI.Properties.Resources;

namespace EvteTo.Horizon.Client.UI.ViewModels
{
    /// <summary>
    /// Presentation logic for the Process Manager panel.
    ///
    /// Builds its model from the connected views in two layers: an outer list of
    /// session groups (one per connected view — desktops / published apps), each holding
    /// its running application rows. The panel shows a description of the applications
    /// running in each session, the session id, and actions to disconnect or log off.
    /// </summary>
    public class ProcessManagerViewModel : BindableBase, IDialogAware
    {
        private const int RemoteApplicationsTimeoutSeconds = 30;

        /// <summary>How long to wait for the broker's <c>RemoteApplicationsLoaded</c> event before
        /// rendering whatever the client already has cached.</summary>
        private static readonly TimeSpan RemoteApplicationsTimeout = TimeSpan.FromSeconds(RemoteApplicationsTimeoutSeconds);

        private readonly IApplicationResources applicationResources;
        private readonly IEventAggregator eventAggregator;
        private readonly IProcessManagerViewService processManagerViewService;
        private readonly ILogger logger;

        private readonly Geometry appIcon;
        private readonly Geometry desktopIcon;

        private SubscriptionToken sessionConnectedToken;
        private SubscriptionToken sessionDisconnectedToken;

        private IServer server;
        private string lastRefreshed;
        private bool isRefreshing;
        private bool isConfirmationVisible;
        private string confirmationPrompt;
        private string confirmationActionText;
        private string errorMessage;
        private bool isErrorVisible;
        private Action pendingAction;
        private ProcessManagerSessionItem confirmationTarget;
        private ProcessManagerSessionItem lastActionTarget;
        private ProcessManagerSessionItem noticeTarget;
        private bool noticeIsActivationWarning;

        /// <summary>
        /// Currently selected session group, or <c>null</c>.
        /// </summary>
        private ProcessManagerSessionItem selectedSession;

        /// <summary>
        /// Currently selected application row, or <c>null</c>.
        /// </summary>
        private ProcessManagerAppItem selectedApp;

        /// <summary>
        /// Handler registered with the view service so broker warnings can be shown inline here.
        /// </summary>
        private Func<IServer, ErrorTypes, string, bool> actionWarningHandler;

        private DelegateCommand refreshCommand;
        private DelegateCommand closeCommand;
        private DelegateCommand confirmActionCommand;
        private DelegateCommand cancelActionCommand;
        private DelegateCommand dismissErrorCommand;
        private DelegateCommand dismissNoticeCommand;
        private DelegateCommand<ProcessManagerSessionItem> copySessionIdCommand;
        private DelegateCommand<ProcessManagerSessionItem> disconnectSessionCommand;
        private DelegateCommand<ProcessManagerSessionItem> logoffSessionCommand;
        private DelegateCommand<ProcessManagerSessionItem> selectSessionCommand;
        private DelegateCommand<ProcessManagerSessionItem> activateSessionCommand;
        private DelegateCommand<ProcessManagerAppItem> selectAppCommand;
        private DelegateCommand<ProcessManagerAppItem> activateAppCommand;

        /// <inheritdoc />
        public event Action<IDialogResult> RequestClose;

        /// <summary>
        /// Raised when a session is about to be brought to the foreground, so the
        /// Process Manager can step out of the way.
        /// </summary>
        public event Action WindowActivationRequested;

        /// <summary>
        /// Raised when a session or application window could not be brought to the foreground.
        /// </summary>
        public event Action WindowActivationFailed;

        public string Title
        {
            get { return Resources.ProcessManagerTitle_Text; }
        }

        /// <summary>
        /// Flat, root-level collection of session groups bound to the panel.
        ///
        /// Each entry corresponds to one connected view (one row per session group). Entries
        /// appear once per <see cref="IServer.Sessions"/> entry and are dropped when their
        /// session ends.
        /// </summary>
        public ObservableCollection<ProcessManagerSessionItem> Sessions { get; }
            = new ObservableCollection<ProcessManagerSessionItem>();

        /// <summary>True when no connected sessions exist (no views are open).</summary>
        public bool IsEmpty
        {
            get { return Sessions.Count == 0; }
        }

        /// <summary>True while a refresh is in progress; disables the refresh command.</summary>
        public bool IsRefreshing
        {
            get { return isRefreshing; }
            private set
            {
                if (SetProperty(ref isRefreshing, value))
                {
                    RefreshCommand.RaiseCanExecuteChanged();
                }
            }
        }

        /// <summary>Timestamp text for the "last refreshed" line.</summary>
        public string LastRefreshed
        {
            get { return lastRefreshed; }
            private set
            {
                if (SetProperty(ref lastRefreshed, value))
                {
                    RaisePropertyChanged(nameof(LastRefreshedDisplay));
                }
            }
        }

        /// <summary>Localized "last refreshed" line combining the prefix and timestamp.</summary>
        public string LastRefreshedDisplay
        {
            get { return string.Format(Resources.ProcessManagerLastRefreshed_Format, LastRefreshed); }
        }

        /// <summary>True while the panel shows the inline confirmation bar.</summary>
        public bool IsConfirmationVisible
        {
            get { return isConfirmationVisible; }
            private set { SetProperty(ref isConfirmationVisible, value); }
        }

        /// <summary>Prompt text shown in the confirmation bar (the verb text).</summary>
        public string ConfirmationPrompt
        {
            get { return confirmationPrompt; }
            private set { SetProperty(ref confirmationPrompt, value); }
        }

        /// <summary>Text of the destructive action button in the confirmation bar.</summary>
        public string ConfirmationActionText
        {
            get { return confirmationActionText; }
            private set { SetProperty(ref confirmationActionText, value); }
        }

        /// <summary>True while the error bar is visible.</summary>
        public bool IsErrorVisible
        {
            get { return isErrorVisible; }
            private set { SetProperty(ref isErrorVisible, value); }
        }

        /// <summary>Text shown in the error bar.</summary>
        public string ErrorMessage
        {
            get { return errorMessage; }
            private set { SetProperty(ref errorMessage, value); }
        }

        /// <summary>Toolbar refresh button — re-reads the connected views and rebuilds the list.</summary>
        public DelegateCommand RefreshCommand
        {
            get
            {
                return refreshCommand ?? (refreshCommand = new DelegateCommand(
                    ExecuteRefreshCommand,
                    CanExecuteRefreshCommand));
            }
        }

        private void ExecuteRefreshCommand()
        {
            _ = RefreshAsync();
        }

        private bool CanExecuteRefreshCommand()
        {
            return !IsRefreshing;
        }

        /// <summary><c>Close</c> toolbar command — requests the dialog closes.</summary>
        public DelegateCommand CloseCommand
        {
            get
            {
                return closeCommand ?? (closeCommand = new DelegateCommand(ExecuteCloseCommand));
            }
        }

        private void ExecuteCloseCommand()
        {
            RequestClose?.Invoke(new DialogResult(ButtonResult.OK));
        }

        /// <summary>Commits the inline confirmation bar, running the pending action.</summary>
        public DelegateCommand ConfirmActionCommand
        {
            get
            {
                return confirmActionCommand ?? (confirmActionCommand = new DelegateCommand(ExecuteConfirmActionCommand));
            }
        }

        private void ExecuteConfirmActionCommand()
        {
            ConfirmPendingAction();
        }

        /// <summary>Cancels the inline confirmation bar without running anything.</summary>
        public DelegateCommand CancelActionCommand
        {
            get
            {
                return cancelActionCommand ?? (cancelActionCommand = new DelegateCommand(ExecuteCancelActionCommand));
            }
        }

        private void ExecuteCancelActionCommand()
        {
            ClearConfirmation();
        }

        /// <summary>Dismisses the error bar.</summary>
        public DelegateCommand DismissErrorCommand
        {
            get
            {
                return dismissErrorCommand ?? (dismissErrorCommand = new DelegateCommand(ExecuteDismissErrorCommand));
            }
        }

        private void ExecuteDismissErrorCommand()
        {
            ClearError();
        }

        /// <summary>Dismisses the per-card inline notice.</summary>
        public DelegateCommand DismissNoticeCommand
        {
            get
            {
                return dismissNoticeCommand ?? (dismissNoticeCommand = new DelegateCommand(ExecuteDismissNoticeCommand));
            }
        }

        private void ExecuteDismissNoticeCommand()
        {
            ClearNotice();
        }

        /// <summary>"Copy" action on a session group's id row — copies the session id to the clipboard.</summary>
        public DelegateCommand<ProcessManagerSessionItem> CopySessionIdCommand
        {
            get
            {
                return copySessionIdCommand
                    ?? (copySessionIdCommand = new DelegateCommand<ProcessManagerSessionItem>(ExecuteCopySessionIdCommand));
            }
        }

        private void ExecuteCopySessionIdCommand(ProcessManagerSessionItem item)
        {
            CopySessionId(item);
        }

        /// <summary>"Disconnect" session action — opens an inline confirmation before disconnecting.</summary>
        public DelegateCommand<ProcessManagerSessionItem> DisconnectSessionCommand
        {
            get
            {
                return disconnectSessionCommand ?? (disconnectSessionCommand = new DelegateCommand<ProcessManagerSessionItem>(
                    ExecuteDisconnectSessionCommand));
            }
        }

        private void ExecuteDisconnectSessionCommand(ProcessManagerSessionItem item)
        {
            // The prompt names the short id, while copy uses the full id. With a null item the
            // confirmation request returns early, so no prompt is shown.
            RequestConfirmation(item, string.Format(Resources.ProcessManagerDisconnectConfirm_Format, item?.ShortSessionId),
                Resources.ProcessManagerDisconnect_Text, () => item?.Session?.Disconnect());
        }

        /// <summary>"Log Off" session action — opens an inline confirmation before logging off.</summary>
        public DelegateCommand<ProcessManagerSessionItem> LogoffSessionCommand
        {
            get
            {
                return logoffSessionCommand ?? (logoffSessionCommand = new DelegateCommand<ProcessManagerSessionItem>(
                    ExecuteLogoffSessionCommand, CanExecuteLogoffSessionCommand));
            }
        }

        private void ExecuteLogoffSessionCommand(ProcessManagerSessionItem item)
        {
            RequestConfirmation(item, string.Format(Resources.ProcessManagerLogoffConfirm_Format, item?.ShortSessionId),
                Resources.ProcessManagerLogoff_Text, () => item?.Session?.Logoff());
        }

        private bool CanExecuteLogoffSessionCommand(ProcessManagerSessionItem item)
        {
            // Log off is hidden for collaboration and multi-session groups; disconnect has no such
            // rule and is always offered.
            return item?.Session != null && !item.IsCollaboration && !item.IsMultiSession;
        }

        /// <summary>Selects a session group row.</summary>
        public DelegateCommand<ProcessManagerSessionItem> SelectSessionCommand
        {
            get
            {
                return selectSessionCommand
                    ?? (selectSessionCommand = new DelegateCommand<ProcessManagerSessionItem>(ExecuteSelectSessionCommand));
            }
        }

        private void ExecuteSelectSessionCommand(ProcessManagerSessionItem item)
        {
            SelectSession(item);
        }

        /// <summary>Focuses a session group's window.</summary>
        public DelegateCommand<ProcessManagerSessionItem> ActivateSessionCommand
        {
            get
            {
                return activateSessionCommand
                    ?? (activateSessionCommand = new DelegateCommand<ProcessManagerSessionItem>(ExecuteActivateSessionCommand));
            }
        }

        private void ExecuteActivateSessionCommand(ProcessManagerSessionItem item)
        {
            ActivateSession(item);
        }

        /// <summary>Focuses one application row's window.</summary>
        public DelegateCommand<ProcessManagerAppItem> ActivateAppCommand
        {
            get
            {
                return activateAppCommand
                    ?? (activateAppCommand = new DelegateCommand<ProcessManagerAppItem>(ExecuteActivateAppCommand));
            }
        }

        private void ExecuteActivateAppCommand(ProcessManagerAppItem item)
        {
            ActivateApp(item);
        }

        /// <summary>Selects an application row.</summary>
        public DelegateCommand<ProcessManagerAppItem> SelectAppCommand
        {
            get
            {
                return selectAppCommand
                    ?? (selectAppCommand = new DelegateCommand<ProcessManagerAppItem>(ExecuteSelectAppCommand));
            }
        }

        private void ExecuteSelectAppCommand(ProcessManagerAppItem item)
        {
            SelectApp(item);
        }

        /// <summary>
        /// Creates the Process Manager view-model and resolves the UI resources it shows.
        /// </summary>
        public ProcessManagerViewModel(
            IApplication app,
            IApplicationResources applicationResources,
            IEventAggregator eventAggregator,
            IProcessManagerViewService processManagerViewService)
        {
            this.applicationResources = applicationResources;
            this.eventAggregator = eventAggregator;
            this.processManagerViewService = processManagerViewService;
            this.logger = app.GetLogger<ProcessManagerViewModel>();

            this.appIcon = applicationResources.Lookup<Geometry>("AppsIcon/2px");
            this.desktopIcon = applicationResources.Lookup<Geometry>("DesktopIcon/2px");
        }

        /// <summary>
        /// Clears any pending confirmation and error, rebuilds the group list and
        /// refreshes the timestamp.
        /// </summary>
        private async Task RefreshAsync()
        {
            // A second refresh started while one is awaiting the broker returns at once. The
            // command is also disabled, but OnDialogOpened and Refresh call in directly.
            if (IsRefreshing)
            {
                return;
            }

            // Staged confirmations point at items that the rebuild will discard; clearing them
            // first means a later commit cannot act on a row that is no longer shown.
            ClearConfirmation();
            ClearError();

            IsRefreshing = true;
            logger.For().Info("ProcessManager: refresh triggered.");

            try
            {
                // Pull from the broker before the snapshot. Without this the rendered
                // view lags reality (sessions that ended on another process stay listed).
                // LoadSessionsAsync awaits the broker's RemoteApplicationsLoaded event
                // (bounded by RemoteApplicationsTimeout) before it builds the snapshot.
                IReadOnlyList<ProcessManagerSessionItem> sessions = await LoadSessionsAsync().ConfigureAwait(true);
                ApplySessions(sessions);
            }
            catch (Exception ex)
            {
                // Keep the panel usable if the refresh fails.
                logger.For().Exception(ex, "ProcessManager: refresh failed.");
                // Only a generic text is shown; the exception details go to the log.
                ShowError(Resources.ProcessManagerRefreshError_Text);
            }
            finally
            {
                IsRefreshing = false;
            }
        }

        private async Task<IReadOnlyList<ProcessManagerSessionItem>> LoadSessionsAsync()
        {
            if (server == null)
            {
                return Array.Empty<ProcessManagerSessionItem>();
            }

            await RequestBrokerApplicationsAsync().ConfigureAwait(true);
            return BuildSessionItems();
        }

        private async Task RequestBrokerApplicationsAsync()
        {
            // Continuations run asynchronously so that completing the source from the broker's
            // event thread never runs the rest of the refresh inline on that thread.
            TaskCompletionSource<bool> completion = new TaskCompletionSource<bool>(
                TaskCreationOptions.RunContinuationsAsynchronously);

            void OnRemoteApplicationsLoaded()
            {
                completion.TrySetResult(true);
            }

            // The handler is attached before the request is sent, so a load event raised
            // synchronously inside RequestRemoteApplications still completes the wait instead of
            // being missed.
            server.RemoteApplicationsLoaded += OnRemoteApplicationsLoaded;
            try
            {
                server.RequestRemoteApplications();

                // A timeout is not an error: the refresh goes on and renders whatever sessions and
                // running applications the server already holds. Only an exception from the
                // request reaches the caller's error bar.
                if (await Task.WhenAny(completion.Task, Task.Delay(RemoteApplicationsTimeout)).ConfigureAwait(true) != completion.Task)
                {
                    logger.For().Warn(
                        "ProcessManager: broker remote applications refresh timed out; rendering the most recent data.");
                }
            }
            finally
            {
                // Detaching in finally keeps one handler per refresh; without it every refresh
                // would leave a handler on the server that captures a completed source.
                server.RemoteApplicationsLoaded -= OnRemoteApplicationsLoaded;
            }
        }

        private List<ProcessManagerSessionItem> BuildSessionItems()
        {
            List<ProcessManagerSessionItem> items = new List<ProcessManagerSessionItem>();

            if (server != null)
            {
                foreach (ISession session in server.Sessions)
                {
                    if (session.InPrelaunchMode)
                    {
                        // A pre-launched (non-active) application client; it owns no window and
                        // only lingers so a future connection can be served faster. Showing it
                        // would present a confusing, never-realised extra session.
                        logger.For().Trace(
                            "ProcessManager: skipping prelaunch session id={SessionId} name={Name}.",
                            session.Id,
                            session.Name);
                        continue;
                    }

                    // RunningApplications may be null; treating it as zero sends such sessions to
                    // the placeholder branch.
                    int appCount = session.RunningApplications?.Count ?? 0;
                    logger.For().Trace(
                        "ProcessManager: building session id={SessionId} name={Name} desktop={IsDesktop} application={IsApplication} runningApps={AppCount}.",
                        session.Id,
                        session.Name,
                        session.IsDesktop,
                        session.IsApplication,
                        appCount);

                    ObservableCollection<ProcessManagerAppItem> applications =
                        new ObservableCollection<ProcessManagerAppItem>();

                    // Desktops always get one row with the session name, regardless of running
                    // application count; their status comes from the connection state.
                    if (session.IsDesktop)
                    {
                        // A full-blown desktop: describe it, with the desktop glyph. A desktop
                        // stays present when its windows are closed, so always surface one row.
                        applications.Add(new ProcessManagerAppItem(
                            session.Name,
                            desktopIcon,
                            isDesktop: true,
                            GetDesktopStatus(session),
                            iconData: null,
                            appWindowIds: null,
                            isEmptySession: false));
                    }
                    else if (appCount == 0)
                    {
                        // A published application session with no running applications; show a placeholder row.
                        logger.For().Trace(
                            "ProcessManager: empty application session id={SessionId} name={Name}; showing placeholder.",
                            session.Id,
                            session.Name);
                        // The placeholder row lets an application session with nothing running
                        // still show its id and actions.
                        applications.Add(new ProcessManagerAppItem(
                            Resources.ProcessManagerEmptySession_Text,
                            appIcon,
                            isDesktop: false,
                            ProcessManagerItemStatus.Unknown,
                            iconData: null,
                            appWindowIds: null,
                            isEmptySession: true));
                    }
                    else
                    {
                        // One row per application the server reports in this session.
                        foreach (IRunningApplication app in session.RunningApplications)
                        {
                            logger.For().Trace(
                                "ProcessManager: session id={SessionId} running app name='{AppName}' hasIcon={HasIcon}.",
                                session.Id,
                                app.Name,
                                !string.IsNullOrEmpty(app.Icon));
                            applications.Add(new ProcessManagerAppItem(
                                app.Name,
                                appIcon,
                                isDesktop: false,
                                MapAppStatus(app.Status),
                                app.Icon,
                                app.AppWindowIds,
                                isEmptySession: false));
                        }
                    }

                    ProcessManagerSessionItem group = new ProcessManagerSessionItem(session, applications);
                    logger.For().Trace(
                        "ProcessManager: added session group shortId={ShortId} guid={SessionGuid} hasGuid={HasGuid} desktop={IsDesktop} fullId={FullId} entries={Count}.",
                        group.ShortSessionId,
                        group.SessionGuid,
                        group.HasSessionGuid,
                        group.IsDesktopSession,
                        group.FullSessionId,
                        applications.Count);
                    items.Add(group);
                }
            }

            return items;
        }

        private void ApplySessions(IReadOnlyList<ProcessManagerSessionItem> sessions)
        {
            // The whole list is replaced, so selection state is reset along with it; the old
            // selected items are no longer in Sessions and could not be deselected later.
            Sessions.Clear();
            selectedSession = null;
            selectedApp = null;

            if (sessions != null)
            {
                foreach (ProcessManagerSessionItem item in sessions)
                {
                    Sessions.Add(item);
                    logger.For().Trace(
                        "ProcessManager: session id={ShortId} apps={AppCount} desktop={IsDesktop}.",
                        item.ShortSessionId,
                        item.Items.Count,
                        item.IsDesktopSession);
                }
            }

            // Re-bind any pending warning notice to the freshly-built item that refers to the same
            // session as before the rebuild. Otherwise the notice would be cleared or stranded.
            if (lastActionTarget != null)
            {
                // Items are matched by their ISession reference, not by id. When the session is
                // gone from the new list, the target becomes null and any later broker warning
                // falls back to the service's default popup.
                lastActionTarget = sessions?.FirstOrDefault(s => s.Session == lastActionTarget.Session);
            }

            RaisePropertyChanged(nameof(IsEmpty));
            // Local time with a fixed pattern; the format string is not culture specific.
            LastRefreshed = DateTime.Now.ToString("MMMM d, yyyy, HH:mm");

            logger.For().Info(
                "ProcessManager: rendered {Count} session group(s).",
                Sessions.Count);
        }

        private void OnSessionEnded(ISession session)
        {
            if (session == null)
            {
                return;
            }

            Dispatcher dispatcher = Application.Current?.Dispatcher;
            if (dispatcher != null && !dispatcher.CheckAccess())
            {
                // SessionEnded may be raised off the UI thread, and an ObservableCollection bound
                // to the view must be changed on the dispatcher thread. Invoke blocks the caller
                // until removal is done.
                dispatcher.Invoke(RemoveSessionGroup);
                return;
            }

            RemoveSessionGroup();

            void RemoveSessionGroup()
            {
                // Walking backwards keeps the remaining indexes valid after RemoveAt, and removes
                // every group sharing the id, not only the first.
                for (int index = Sessions.Count - 1; index >= 0; index--)
                {
                    if (string.Equals(Sessions[index].Session?.Id, session.Id, StringComparison.Ordinal))
                    {
                        logger.For().Info(
                            "ProcessManager: removing session id={ShortId} after it ended.",
                            Sessions[index].ShortSessionId);
                        Sessions.RemoveAt(index);
                    }
                }

                // Drop warning notice and remembered action if they were attached
                // to an item that just got removed from the panel.
                if (lastActionTarget != null && !Sessions.Contains(lastActionTarget))
                {
                    lastActionTarget = null;
                }

                if (noticeTarget != null && !Sessions.Contains(noticeTarget))
                {
                    noticeTarget = null;
                    noticeIsActivationWarning = false;
                }

                if (selectedSession != null && !Sessions.Contains(selectedSession))
                {
                    selectedSession = null;
                }

                // A selected row belongs to a removed group once no remaining group contains it.
                if (selectedApp != null && FindOwningSession(selectedApp) == null)
                {
                    selectedApp = null;
                }

                RaisePropertyChanged(nameof(IsEmpty));
            }
        }

        // Updates the status of a session's rows when it connects or disconnects.
        private void OnSessionConnected(ISession session)
        {
            UpdateSessionStatus(session?.Id, ProcessManagerItemStatus.Running);
        }

        private void OnSessionDisconnected(SessionDisconnectedEventArgs args)
        {
            UpdateSessionStatus(args?.Session?.Id, ProcessManagerItemStatus.NotResponding);
        }

        private void UpdateSessionStatus(string sessionId, ProcessManagerItemStatus status)
        {
            // Events without a session id are ignored instead of matching groups that have no id.
            if (string.IsNullOrEmpty(sessionId))
            {
                return;
            }

            foreach (ProcessManagerSessionItem group in Sessions)
            {
                // Matched by id with ordinal comparison; every row in the group gets the same
                // status, including a desktop row or a placeholder row.
                if (!string.Equals(group.SessionId, sessionId, StringComparison.Ordinal))
                {
                    continue;
                }

                foreach (ProcessManagerAppItem appItem in group.Items)
                {
                    appItem.Status = status;
                }

                logger.For().Trace(
                    "ProcessManager: session id={ShortId} status updated to {Status}.",
                    group.ShortSessionId,
                    status);
            }
        }

        private static ProcessManagerItemStatus GetStatus(ISession session)
        {
            if (!session.IsConnected)
            {
                return ProcessManagerItemStatus.NotResponding;
            }

            return ProcessManagerItemStatus.Running;
        }

        /// <summary>Maps the broker's per-application status token to an item status.</summary>
        private static ProcessManagerItemStatus MapAppStatus(string status)
        {
            // Matching ignores case; any other token, including null, maps to Unknown.
            if (string.Equals(status, "RUNNING", StringComparison.OrdinalIgnoreCase))
            {
                return ProcessManagerItemStatus.Running;
            }

            if (string.Equals(status, "NOT_RESPONDING", StringComparison.OrdinalIgnoreCase))
            {
                return ProcessManagerItemStatus.NotResponding;
            }

            return ProcessManagerItemStatus.Unknown;
        }

        private static ProcessManagerItemStatus GetDesktopStatus(ISession session)
        {
            // Connecting maps to NotResponding, and any other state falls back to the plain
            // IsConnected check.
            return session.ConnectionState switch
            {
                EntitlementConnectionState.Connecting => ProcessManagerItemStatus.NotResponding,
                EntitlementConnectionState.Connected => ProcessManagerItemStatus.Running,
                _ => GetStatus(session)
            };
        }

        /// <summary>
        /// Rebuilds the session collection and refreshes the "last refreshed" timestamp.
        /// </summary>
        private void Refresh()
        {
            _ = RefreshAsync();
        }

        /// <summary>Selects a session group row. Does not raise the window.</summary>
        private void SelectSession(ProcessManagerSessionItem item)
        {
            if (item == null)
            {
                return;
            }

            // Selecting a session always drops the app row selection, even when the same session
            // is picked again, so a later app selection starts clean.
            if (selectedApp != null)
            {
                selectedApp.IsSelected = false;
                selectedApp = null;
            }

            if (ReferenceEquals(selectedSession, item))
            {
                return;
            }

            if (selectedSession != null)
            {
                selectedSession.IsSelected = false;
            }

            selectedSession = item;
            item.IsSelected = true;

            logger.For().Trace("ProcessManager: selected session id={ShortId}.", item.ShortSessionId);
        }

        /// <summary>Selects an application row. Does not raise the window.</summary>
        private void SelectApp(ProcessManagerAppItem item)
        {
            if (item == null || ReferenceEquals(selectedApp, item))
            {
                return;
            }

            // The owning group is selected first; that also clears the previous app row, so only
            // one app row is ever marked selected.
            ProcessManagerSessionItem owningSession = FindOwningSession(item);
            if (owningSession != null)
            {
                SelectSession(owningSession);
            }

            selectedApp = item;
            item.IsSelected = true;

            logger.For().Trace("ProcessManager: selected app '{AppName}'.", item.ApplicationName);
        }

        /// <summary>Brings a session's Horizon client window to the foreground.</summary>
        private void ActivateSession(ProcessManagerSessionItem item)
        {
            if (item?.Session == null)
            {
                return;
            }

            // ActivateSession only continues for items whose Session is set, so this return stops
            // the placeholder case before the panel steps aside.
            if (item.IsEmptySession)
            {
                // The empty-session placeholder owns no window; there is nothing to bring
                // to the foreground.
                logger.For().Trace(
                    "ProcessManager: empty session id={ShortId} has no window to activate.",
                    item.ShortSessionId);
                return;
            }

            SelectSession(item);

            logger.For().Info(
                "ProcessManager: bringing session id={ShortId} to front.",
                item.ShortSessionId);

            // Raised before SwitchTo so the panel can step aside first; otherwise it could end up
            // over the window just raised.
            WindowActivationRequested?.Invoke();

            try
            {
                // Success counts if any step raised a window. For application sessions the session
                // switch alone can report false, so the app front call is also tried and OR'd in.
                bool raised = item.Session.SwitchTo();
                if (item.Session.IsApplication)
                {
                    raised |= item.Session.BringAppSessionToFront();
                }

                NotifyActivationResult(item, raised);
            }
            catch (Exception ex)
            {
                logger.For().Exception(ex, "ProcessManager: failed to bring session to front.");
            }
        }

        /// <summary>Brings a specific application row's window to the foreground.</summary>
        private void ActivateApp(ProcessManagerAppItem item)
        {
            // The empty-session placeholder row carries no window ids, so activating it would have
            // nothing to raise.
            if (item == null || item.IsEmptySession)
            {
                return;
            }

            ProcessManagerSessionItem owningSession = FindOwningSession(item);
            if (owningSession?.Session == null)
            {
                return;
            }

            SelectApp(item);

            WindowActivationRequested?.Invoke();

            try
            {
                bool raised;
                // Each ShowAppWindow result is OR'd in, so one raised window is enough to count
                // the activation as successful.
                if (item.IsFocusable)
                {
                    // Focus the parent toplevel, then every window of this app, so the app whose
                    // row was clicked comes to the front.
                    logger.For().Info(
                        "ProcessManager: focusing app '{AppName}' ({Count} window(s)) in session id={ShortId}.",
                        item.ApplicationName,
                        item.AppWindowIds.Count,
                        owningSession.ShortSessionId);

                    raised = owningSession.Session.SwitchTo();
                    foreach (uint windowId in item.AppWindowIds)
                    {
                        // Every window of the app is shown in turn; the last one shown ends up
                        // frontmost.
                        raised |= owningSession.Session.ShowAppWindow(windowId);
                    }
                }
                else
                {
                    // No per-app windows in the snapshot, so fall back to raising the whole
                    // session's window — the only available target.
                    logger.For().Trace(
                        "ProcessManager: row '{RowName}' has no per-app windows; bringing session id={ShortId} to front.",
                        item.ApplicationName,
                        owningSession.ShortSessionId);

                    raised = owningSession.Session.SwitchTo();
                    if (owningSession.Session.IsApplication)
                    {
                        raised |= owningSession.Session.BringAppSessionToFront();
                    }
                }

                NotifyActivationResult(owningSession, raised);
            }
            catch (Exception ex)
            {
                logger.For().Exception(ex, "ProcessManager: failed to focus application window.");
            }
        }

        /// <summary>
        /// Finds the session group whose rows include <paramref name="item"/>, or
        /// <c>null</c> when no such group exists.
        /// </summary>
        private ProcessManagerSessionItem FindOwningSession(ProcessManagerAppItem item)
        {
            foreach (ProcessManagerSessionItem group in Sessions)
            {
                if (group.Items != null && group.Items.Contains(item))
                {
                    return group;
                }
            }

            return null;
        }

        /// <summary>Copies a session group's full session id to the clipboard.</summary>
        private void CopySessionId(ProcessManagerSessionItem item)
        {
            string fullId = item?.FullSessionId;
            // Nothing is copied when the full id is empty.
            if (string.IsNullOrEmpty(fullId))
            {
                return;
            }

            try
            {
                // The clipboard can be held by another process, so a failure is logged and not
                // shown in the error bar.
                Clipboard.SetText(fullId);
                logger.For().Trace("ProcessManager: copied session id={ShortId} to clipboard.", item.ShortSessionId);
            }
            catch (Exception ex)
            {
                logger.For().Exception(ex, "ProcessManager: failed to copy session ID to clipboard.");
            }
        }

        /// <summary>
        /// Stages a destructive session verb and shows the prompt under its row, then waits
        /// for the explicit Disconnect / Log Off commit.
        /// </summary>
        private void RequestConfirmation(ProcessManagerSessionItem item, string prompt, string actionText, Action action)
        {
            // With no session there is nothing to act on, so no prompt is staged and any existing
            // prompt stays open.
            if (item?.Session == null)
            {
                return;
            }

            logger.For().Info(
                "ProcessManager: '{Action}' requested for session id={ShortId}; awaiting confirmation.",
                actionText,
                item.ShortSessionId);

            // Only one prompt can be open at a time; close any other that is still open.
            if (confirmationTarget != null && confirmationTarget != item)
            {
                // The previous row's prompt is closed so that only one row shows the bar;
                // pendingAction is overwritten just below.
                confirmationTarget.ClearConfirmation();
            }

            ConfirmationPrompt = prompt;
            ConfirmationActionText = actionText;
            pendingAction = action;
            confirmationTarget = item;
            item.ShowConfirmation(prompt, actionText);
            IsConfirmationVisible = true;
        }

        /// <summary>
        /// Commits the staged verb to the underlying session.
        /// </summary>
        private void ConfirmPendingAction()
        {
            // The action is read before ClearConfirmation, which sets pendingAction to null;
            // reading it after would always invoke nothing.
            Action action = pendingAction;

            ClearNotice();
            // The target is remembered before the confirmation is cleared, so a broker warning
            // raised by this action can be routed back to the same row.
            lastActionTarget = confirmationTarget;
            ClearConfirmation();

            logger.For().Info("ProcessManager: confirming pending session action.");

            try
            {
                action?.Invoke();
            }
            catch (Exception ex)
            {
                logger.For().Exception(ex, "ProcessManager: action failed.");
                ShowError(Resources.ProcessManagerActionError_Text);
            }
        }

        /// <summary>Shows the error bar with <paramref name="message"/>.</summary>
        private void ShowError(string message)
        {
            ErrorMessage = message;
            IsErrorVisible = true;
        }

        /// <summary>Hides the error bar and clears its text.</summary>
        private void ClearError()
        {
            IsErrorVisible = false;
            ErrorMessage = null;
        }

        /// <summary>
        /// Receives broker warnings through the handler registered with the view service.
        /// Routes them to the matching session row, or returns <c>false</c> so the service falls back to its default popup.
        /// </summary>
        private bool TryShowActionWarning(IServer warningServer, ErrorTypes kind, string message)
        {
            // Only this one warning kind is shown inline; every other kind returns false and keeps
            // the service's default handling.
            if (kind != ErrorTypes.CannonicalName)
            {
                return false;
            }

            // Only when this panel is the one that issued the action. Otherwise the service
            // shows the broker warning text itself.
            if (warningServer == null
                || !ReferenceEquals(warningServer, server))
            {
                return false;
            }

            // Set only by ConfirmPendingAction, so an inline warning requires that this panel
            // committed an action on a row still listed.
            ProcessManagerSessionItem target = lastActionTarget;
            if (target == null || !Sessions.Contains(target))
            {
                return false;
            }

            // Cleared so a single action shows at most one inline warning; later warnings go to
            // the default popup.
            lastActionTarget = null;
            ClearNotice();
            noticeTarget = target;
            target.ShowNotice(message);

            logger.For().Info("ProcessManager: showing broker warning inline for session id={ShortId}.", target.ShortSessionId);
            return true;
        }

        /// <summary>
        /// If activation fails, raises <see cref="WindowActivationFailed"/> and shows an inline
        /// "no longer running" notice on the session's row. A successful activation clears an
        /// earlier activation notice on the same row.
        /// </summary>
        private void NotifyActivationResult(ProcessManagerSessionItem target, bool raised)
        {
            if (target == null || !Sessions.Contains(target))
            {
                return;
            }

            if (raised)
            {
                // Only an activation notice on the same row is cleared on success; a broker
                // warning on that row, or a notice on another row, stays visible.
                if (noticeIsActivationWarning && ReferenceEquals(noticeTarget, target))
                {
                    ClearNotice();
                }

                return;
            }

            // Listeners hear of the failure before the notice is placed, matching the earlier
            // WindowActivationRequested raised before the attempt.
            WindowActivationFailed?.Invoke();

            ClearNotice();
            noticeTarget = target;
            noticeIsActivationWarning = true;
            target.ShowNotice(Resources.ProcessManagerNoLongerRunning_Text);

            logger.For().Info(
                "ProcessManager: session id={ShortId} could not be brought to front; showing 'no longer running' notice.",
                target.ShortSessionId);
        }

        /// <summary>Drops the per-row inline notice (if any) attached to the tracked target.</summary>
        private void ClearNotice()
        {
            if (noticeTarget != null)
            {
                noticeTarget.ClearNotice();
                noticeTarget = null;
            }

            noticeIsActivationWarning = false;
        }

        /// <summary>Resets the confirmation bar and closes any prompt still open on a row.</summary>
        private void ClearConfirmation()
        {
            IsConfirmationVisible = false;
            ConfirmationPrompt = null;
            ConfirmationActionText = null;
            pendingAction = null;

            if (confirmationTarget != null)
            {
                confirmationTarget.ClearConfirmation();
                confirmationTarget = null;
            }
        }

        /// <inheritdoc />
        public bool CanCloseDialog()
        {
            return true;
        }

        /// <inheritdoc />
        public void OnDialogClosed()
        {
            // Handlers are removed in the reverse order they were added in OnDialogOpened, so no
            // server, service or aggregator still calls into a closed panel.
            if (server != null)
            {
                server.SessionEnded -= OnSessionEnded;
            }

            if (actionWarningHandler != null)
            {
                processManagerViewService?.UnregisterActionWarningHandler(actionWarningHandler);
                actionWarningHandler = null;
            }

            eventAggregator?.GetEvent<SessionConnectedEvent>().Unsubscribe(sessionConnectedToken);
            eventAggregator?.GetEvent<SessionDisconnectedEvent>().Unsubscribe(sessionDisconnectedToken);
            sessionConnectedToken = null;
            sessionDisconnectedToken = null;

            ClearConfirmation();
            ClearNotice();
            ClearError();
            lastActionTarget = null;
            logger.For().Info("ProcessManager: panel closed.");
        }

        /// <inheritdoc />
        public void OnDialogOpened(IDialogParameters parameters)
        {
            // The server comes only from the dialog parameters; when it is missing the panel
            // renders an empty list.
            server = parameters.GetValue<IServer>("server");

            if (server != null)
            {
                server.SessionEnded += OnSessionEnded;
            }

            // The delegate is kept in a field so the same instance can be passed back on close to
            // unregister it.
            actionWarningHandler = TryShowActionWarning;
            processManagerViewService?.RegisterActionWarningHandler(actionWarningHandler);

            // Subscriptions request the UI thread because their handlers change item status that
            // the view binds to.
            sessionConnectedToken = eventAggregator?.GetEvent<SessionConnectedEvent>().Subscribe(
                OnSessionConnected, ThreadOption.UIThread);
            sessionDisconnectedToken = eventAggregator?.GetEvent<SessionDisconnectedEvent>().Subscribe(
                OnSessionDisconnected, ThreadOption.UIThread);

            logger.For().Info("ProcessManager: panel opened.");
            // The first refresh runs without being awaited; its failures are caught inside
            // RefreshAsync and shown in the error bar.
            _ = RefreshAsync();
        }
    }
}
