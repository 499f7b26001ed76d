namespace EvteTo.Horizon.Client.UI.ViewModels
{
    using System;
    using System.Collections.ObjectModel;
    using Prism.Mvvm;
    using EvteTo.Horizon.Client.Contracts;
    using EvteTo.Horizon.Client.UI.Properties;

    /// <summary>
    /// Human-readable Process Manager session row with its child application rows.
    /// </summary>
    public class ProcessManagerSessionItem : BindableBase
    {
        /// <summary>
        /// Number of characters retained for the human-readable portion of a session ID.
        /// </summary>
        public const int ShortIdLength = 8;

        /// <summary>
        /// Session rows start expanded, so their application rows are visible from the first
        /// render.
        /// </summary>
        private bool isExpanded = true;
        private bool isSelected;
        private bool isConfirmationVisible;
        private string confirmationPrompt;
        private string confirmationActionText;
        private bool isNoticeVisible;
        private string noticeMessage;
        private readonly string fallbackDisplay;

        /// <summary>
        /// The backend launch session represented by this row's header, or null for
        /// synthetic placeholder sessions.
        /// </summary>
        public ISession Session { get; }

        /// <summary>
        /// Gets the canonical backend session identifier, for example
        /// /UUID@TUNNELSERVER. Prefer FullSessionId/ShortSessionId for display.
        /// </summary>
        public string SessionId { get; }

        /// <summary>
        /// Gets the globally unique session identifier, taken from the session's SessionGuid
        /// or extracted from SessionId, e.g. f2034017-3417-42e2-806c-af13bde98794;
        /// empty when neither carries one.
        /// </summary>
        public string SessionGuid { get; }

        /// <summary>
        /// Gets a value indicating whether a true session GUID is available to display.
        /// </summary>
        public bool HasSessionGuid => !string.IsNullOrEmpty(SessionGuid);

        /// <summary>
        /// Gets the full session identifier as shown by the Session ID copy control:
        /// the session GUID when one is available, otherwise the fallback display label.
        /// </summary>
        public string FullSessionId => HasSessionGuid ? SessionGuid : fallbackDisplay;

        /// <summary>
        /// Gets the abbreviated identifier shown in the session header.
        /// </summary>
        public string ShortSessionId { get; }

        /// <summary>
        /// Gets the collapsed-header label, "Session ID: {short-id}" (resourced
        /// format, English "Session ID: {0}").
        /// </summary>
        public string SessionIdLabel =>
            string.Format(Resources.ProcessManagerSessionIdLabel_Format, ShortSessionId);

        /// <summary>
        /// Gets the UIA name for live session/window cascade announcements.
        /// </summary>
        public string AccessibleName =>
            string.Format(Resources.ProcessManagerSessionAccessibleName_Format, ShortSessionId);

        /// <summary>
        /// Gets a value indicating whether this header represents a shared collaboration session.
        /// Taken at construction from the wrapped session.
        /// </summary>
        public bool IsCollaboration { get; }

        /// <summary>
        /// Gets a value indicating whether the wrapped session is a multi-launch session.
        /// Taken at construction from the wrapped session.
        /// </summary>
        public bool IsMultiSession { get; }

        /// <summary>
        /// Gets a value indicating whether the wrapped session is a desktop session.
        /// Taken at construction from the wrapped session.
        /// </summary>
        public bool IsDesktopSession { get; }

        /// <summary>
        /// Gets a value indicating whether this row is permanently blank: the backend
        /// snapshot contained no runnable HCOP launch item, so the caller fabricated a
        /// single placeholder item purely to keep the row rendered. Distinguishes
        /// this from a legitimate desktop/kiosk session, which also has exactly one
        /// item but does not carry the <see cref="ProcessManagerAppItem.IsEmptySession"/>
        /// flag.
        /// </summary>
        public bool IsEmptySession =>
            Items != null && Items.Count == 1 && Items[0].IsEmptySession;

        /// <summary>
        /// Gets the observable application items displayed below this session.
        /// </summary>
        public ObservableCollection<ProcessManagerAppItem> Items { get; }

        /// <summary>
        /// Gets or sets a value indicating whether the session row is expanded.
        /// </summary>
        public bool IsExpanded
        {
            get => isExpanded;
            set => SetProperty(ref isExpanded, value);
        }

        /// <summary>
        /// Gets or sets a value indicating whether this session row is selected.
        /// </summary>
        public bool IsSelected
        {
            get => isSelected;
            set => SetProperty(ref isSelected, value);
        }

        /// <summary>
        /// Gets a value indicating whether a confirmation chip is currently shown for this header.
        /// </summary>
        public bool IsConfirmationVisible
        {
            get => isConfirmationVisible;
            private set => SetProperty(ref isConfirmationVisible, value);
        }

        /// <summary>
        /// Gets the inline confirmation prompt, e.g. "Switch client?". Null when no confirmation is pending.
        /// </summary>
        public string ConfirmationPrompt
        {
            get => confirmationPrompt;
            private set => SetProperty(ref confirmationPrompt, value);
        }

        /// <summary>
        /// Gets the action label for the confirmation prompt, e.g. "Switch".
        /// Null when no confirmation is pending.
        /// </summary>
        public string ConfirmationActionText
        {
            get => confirmationActionText;
            private set => SetProperty(ref confirmationActionText, value);
        }

        /// <summary>
        /// Shows the inline confirmation chip on this header with the given prompt and action label.
        /// </summary>
        /// <param name="prompt">The confirmation question, e.g. "Switch client?" or
        /// "Terminate this shared session?".</param>
        /// <param name="actionText">The confirming action's label, e.g. "Switch".</param>
        public void ShowConfirmation(string prompt, string actionText)
        {
            // Prompt and action text are set before the visibility flag, so the chip never appears
            // with stale or null text.
            ConfirmationPrompt = prompt;
            ConfirmationActionText = actionText;
            IsConfirmationVisible = true;
        }

        /// <summary>
        /// Hides the inline confirmation chip and clears the pending prompt/action text, e.g. on
        /// Cancel, after the confirmed action has been initiated, or when focus leaves the header.
        /// </summary>
        public void ClearConfirmation()
        {
            // Hidden first, so the visible chip is never bound to null text while it is being
            // cleared.
            IsConfirmationVisible = false;
            ConfirmationPrompt = null;
            ConfirmationActionText = null;
        }

        /// <summary>
        /// Gets a value indicating whether this header's own inline message (separate
        /// from <see cref="ConfirmationPrompt"/>) is currently shown.
        /// </summary>
        public bool IsNoticeVisible
        {
            get => isNoticeVisible;
            private set => SetProperty(ref isNoticeVisible, value);
        }

        /// <summary>
        /// Gets the local inline message shown on this header, e.g. why terminating this
        /// header failed. Null when no local message is pending.
        /// </summary>
        public string NoticeMessage
        {
            get => noticeMessage;
            private set => SetProperty(ref noticeMessage, value);
        }

        /// <summary>
        /// Shows a local inline message on this header (e.g. why terminating it failed),
        /// independent of the confirmation chip.
        /// </summary>
        /// <param name="message">The message to show on this header.</param>
        public void ShowNotice(string message)
        {
            // The message is set before the visibility flag for the same reason as in
            // ShowConfirmation; the notice is independent of the confirmation chip.
            NoticeMessage = message;
            IsNoticeVisible = true;
        }

        /// <summary>
        /// Clears this header's own local inline message.
        /// </summary>
        public void ClearNotice()
        {
            // Hidden before the message is cleared, so a visible notice never shows empty text.
            IsNoticeVisible = false;
            NoticeMessage = null;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ProcessManagerSessionItem"/> class.
        /// </summary>
        /// <param name="session">Backend session this row represents, if available.</param>
        /// <param name="items">Application rows displayed below the session row.</param>
        public ProcessManagerSessionItem(ISession session,
            ObservableCollection<ProcessManagerAppItem> items)
        {
            Session = session;
            // A null session (a synthetic placeholder) gives an empty SessionId and false flags,
            // so the rest of the constructor has no null checks.
            SessionId = session?.Id ?? string.Empty;
            IsDesktopSession = session?.IsDesktop ?? false;
            IsCollaboration = session?.IsCollaboration ?? false;
            IsMultiSession = session?.IsMultiLaunchMode ?? false;

            // Prefer the session's own GUID; otherwise extract one from SessionId.
            var rawGuid = session?.SessionGuid;
            // A GUID that fails strict "D" parsing is ignored in favour of extracting one from
            // SessionId. The parse round trip normalises the text to lowercase hyphenated form, so
            // an uppercase GUID shows in lowercase.
            SessionGuid = !string.IsNullOrEmpty(rawGuid) &&
                Guid.TryParseExact(rawGuid, "D", out var parsedGuid) ? parsedGuid.ToString("D") : ExtractSessionGuid(SessionId);

            // Display-only fallback when no GUID is available: the desktop's display name
            // for desktop sessions, otherwise the session ID.
            var sessionName = session?.Name ?? string.Empty;
            // The desktop name is used only when it is non-empty; otherwise FullSessionId falls
            // back to the raw SessionId, which may itself be empty.
            fallbackDisplay = IsDesktopSession && !string.IsNullOrEmpty(sessionName)
                ? sessionName
                : SessionId;

            // Abbreviated identifier shown in the header.
            if (HasSessionGuid)
            {
                // A "D" GUID is 36 characters, so the header shows its first 8, e.g. "f2034017"
                // from f2034017-3417-42e2-806c-af13bde98794.
                ShortSessionId = SessionGuid.Length > ShortIdLength ?
                    SessionGuid[..ShortIdLength] : SessionGuid;
            }
            else if (IsDesktopSession && !string.IsNullOrEmpty(sessionName))
            {
                // Desktop fallback (no GUID): show the desktop's display name rather
                // than its backend id.
                ShortSessionId = sessionName;
            }
            else
            {
                // The raw id is truncated the same way. For "/f2034017-...@TUNNELSERVER" with an
                // unparsable GUID part, this gives "/f203401", including the leading slash.
                ShortSessionId = SessionId.Length > ShortIdLength ?
                    SessionId[..ShortIdLength] : SessionId;
            }
            // A null collection becomes empty, so IsEmptySession and bindings always see a list;
            // IsEmptySession holds only while that list has exactly one placeholder item.
            Items = items ?? new ObservableCollection<ProcessManagerAppItem>();
        }

        /// <summary>
        /// Extracts the session GUID embedded in a canonical session ID as
        /// <c>/{GUID}@{tunnel}</c>, e.g.
        /// <c>/f2034017-3417-42e2-806c-af13bde98794@TUNNELSERVER</c>. Returns an
        /// empty string when the ID carries no recognizable GUID segment.
        /// </summary>
        private static string ExtractSessionGuid(string sessionId)
        {
            if (string.IsNullOrEmpty(sessionId))
            {
                return string.Empty;
            }

            // Format: "/{GUID}@{tunnel}".
            var guidStart = sessionId.IndexOf('/');
            // A missing '/' or one in the last position leaves no room for a GUID, so the result
            // is empty.
            if (guidStart < 0 || guidStart + 1 >= sessionId.Length)
            {
                return string.Empty;
            }

            // The '@' search starts after the slash, so an '@' before the slash is never taken as
            // the end. If none is found, IndexOf returns -1, which the next check rejects.
            var guidEnd = sessionId.IndexOf('@', guidStart + 1);
            if (guidEnd <= guidStart)
            {
                return string.Empty;
            }

            // For "/f2034017-3417-42e2-806c-af13bde98794@TUNNELSERVER", guidStart is 0 and guidEnd
            // is 37, which takes the 36 characters between them.
            var candidate = sessionId.Substring(guidStart + 1, guidEnd - guidStart - 1);
            // Only a strict hyphenated GUID is accepted; any other segment yields an empty string,
            // so HasSessionGuid is false.
            return Guid.TryParseExact(candidate, "D", out var guid) ?
                guid.ToString("D") : string.Empty;
        }
    }
}
