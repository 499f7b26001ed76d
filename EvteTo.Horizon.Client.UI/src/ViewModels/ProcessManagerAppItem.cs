using System.Windows.Media.Imaging;

namespace EvteTo.Horizon.Client.UI.ViewModels
{
    using System.Collections.Generic;
    using System.Linq;
    using System.Windows.Media;
    using Prism.Mvvm;
    using EvteTo.Horizon.Client.UI.Properties;

    /// <summary>
    /// Human-readable application row shown below a session row.
    /// </summary>
    public class ProcessManagerAppItem : BindableBase
    {
        private const int DesiredIconPixelSize = 32;

        private readonly Geometry icon;

        private readonly ImageSource iconImage;

        private ProcessManagerItemStatus status;

        private bool isSelected = false;

        /// <summary>
        /// Gets the display name defined in the HCOP launch item schema.
        /// </summary>
        public string Name { get; }

        /// <summary>
        /// Gets the application portion of the displayed name.
        /// </summary>
        public string ApplicationName { get; }

        /// <summary>
        /// Gets the window portion of the displayed name.
        /// </summary>
        public string WindowName { get; }

        /// <summary>
        /// Gets a value indicating whether the logical name contains a window portion.
        /// </summary>
        public bool HasWindowName => !string.IsNullOrEmpty(WindowName);

        /// <summary>
        /// Gets the name shown in the row: the application portion, followed by the window portion when present.
        /// </summary>
        public string DisplayName => !HasWindowName ?
            ApplicationName : ApplicationName + " - " + WindowName;

        /// <summary>
        /// Gets a value indicating whether this is the session's desktop item.
        /// </summary>
        public bool IsDesktop { get; }

        /// <summary>
        /// Gets a value indicating whether the backend snapshot contained no runnable
        /// HCOP launch item (empty snapshot fabricated by the caller so the session
        /// row can be rendered). Distinct from <see cref="IsDesktop"/>, which is a
        /// valid state for a session hosting exactly one desktop/kiosk item.
        /// </summary>
        public bool IsEmptySession { get; }

        /// <summary>
        /// Gets top-level equivalent windows currently associated with an application item.
        /// </summary>
        public IReadOnlyList<uint> AppWindowIds { get; }

        /// <summary>
        /// Gets a value indicating whether this item can move keyboard focus to its window.
        /// </summary>
        public bool IsFocusable => !IsDesktop && AppWindowIds.Count > 0;

        /// <summary>
        /// Gets the geometry fallback for this application item.
        /// </summary>
        public Geometry Icon => icon;

        /// <summary>
        /// Gets a live application icon loaded from the file named by the launch
        /// item. Null when no path was resolved or its icon could not be
        /// loaded, in which case the row falls back to <see cref="Icon"/> geometry.
        /// </summary>
        public ImageSource IconImage => iconImage;

        /// <summary>
        /// Gets a value indicating whether a live icon was loaded for this row.
        /// False when the icon could not be loaded.
        /// </summary>
        public bool HasIconImage => iconImage != null;

        /// <summary>
        /// Gets or sets a value indicating whether this application row is selected.
        /// </summary>
        public bool IsSelected
        {
            get => isSelected;
            set => SetProperty(ref isSelected, value);
        }

        /// <summary>
        /// Gets or sets the current window health status shown for this application item.
        /// </summary>
        public ProcessManagerItemStatus Status
        {
            get => status;
            set
            {
                // Only a real change re-raises the derived properties; the three that read the
                // status field must be notified here, since bindings cannot see that they depend
                // on it.
                if (SetProperty(ref status, value))
                {
                    // IsHealthy, StatusText and AccessibleName are computed from status, so
                    // leaving any of these out leaves that binding showing the previous status.
                    RaisePropertyChanged(nameof(IsHealthy));
                    RaisePropertyChanged(nameof(StatusText));
                    RaisePropertyChanged(nameof(AccessibleName));
                }
            }
        }

        /// <summary>
        /// Gets a value indicating whether this item is healthy, i.e. there is no status to show for it.
        /// </summary>
        public bool IsHealthy => status == ProcessManagerItemStatus.Running;

        /// <summary>
        /// Gets the display and accessibility text for the current status.
        /// </summary>
        public string StatusText => status switch
        {
            ProcessManagerItemStatus.Running =>
                Resources.ProcessManagerStatusRunning_Text,
            ProcessManagerItemStatus.NotResponding =>
                Resources.ProcessManagerStatusNotResponding_Text,
            _ => Resources.ProcessManagerStatusUnknown_Text
        };

        /// <summary>
        /// Gets the UIA name exposed by the live status indicator.
        /// Empty-session items have no status to announce, so their live text equals Name.
        /// </summary>
        public string AccessibleName => IsEmptySession ?
            Name : string.Format(Resources.ProcessManagerAppAccessibleName_Format, Name, StatusText);

        /// <summary>
        /// Initializes a new instance of the <see cref="ProcessManagerAppItem"/> class.
        /// </summary>
        /// <param name="name">Name defined in the HCOP launch item schema.</param>
        /// <param name="icon">Fallback geometry shown in the row.</param>
        /// <param name="isDesktop">Indicates whether this is the session's desktop item.</param>
        /// <param name="status">Current health status of this application item.</param>
        /// <param name="iconPath">File path whose icon is shown as the live row icon.
        /// Null if the launch item has no resolved path or its icon could not be
        /// loaded, in which case the row uses <paramref name="icon"/> geometry.</param>
        /// <param name="appWindowIds">Top-level equivalent windows for this application item.</param>
        /// <param name="isEmptySession">True when the caller fabricated this single desktop item as
        /// a placeholder because the backend snapshot contained no runnable items. The row
        /// is still rendered so its session container is visible.</param>
        public ProcessManagerAppItem(
            string name,
            Geometry icon,
            bool isDesktop,
            ProcessManagerItemStatus status,
            string iconPath = null,
            IReadOnlyList<uint> appWindowIds = null,
            bool isEmptySession = false)
        {
            Name = name;
            this.icon = icon;
            IsDesktop = isDesktop;
            IsEmptySession = isEmptySession;
            // Assigned to the field directly so construction raises no change notifications before
            // any binding is attached.
            this.status = status;
            iconImage = LoadIconImage(iconPath);
            // A null list becomes empty so IsFocusable can read Count without a null check; such
            // an item is never focusable.
            AppWindowIds = appWindowIds ?? new List<uint>();
            // Empty-session placeholders are parsed like desktop items, so their whole name stays
            // in ApplicationName and WindowName stays empty.
            ParseName(name, isDesktop || isEmptySession, out var applicationName, out var windowName);
            ApplicationName = applicationName;
            WindowName = windowName;
        }

        private static void ParseName(string fullName, bool isDesktop, out string applicationName,
            out string windowName)
        {
            // A null name becomes an empty ApplicationName, so DisplayName never yields null.
            applicationName = fullName ?? string.Empty;
            windowName = string.Empty;

            if (isDesktop || string.IsNullOrEmpty(fullName))
            {
                return;
            }

            // The name has the form "window - application". Split on the last separator
            // so window titles containing the separator remain in the window portion.
            const string separator = " - ";
            var separatorIndex = fullName.LastIndexOf(separator, System.StringComparison.Ordinal);
            // No split when the separator is absent, starts the name (index 0 would leave an empty
            // window part), or ends it with nothing after. For "Report - Editor" the index is 6,
            // giving window "Report" and application "Editor"; "A - B - C" gives window "A - B"
            // and application "C".
            if (separatorIndex <= 0 || separatorIndex + separator.Length >= fullName.Length)
            {
                return;
            }

            // Both parts are trimmed, so extra spaces around the separator do not reach the
            // display.
            windowName = fullName.Substring(0, separatorIndex).Trim();
            applicationName = fullName.Substring(separatorIndex + separator.Length).Trim();
        }

        /// <summary>
        /// Loads the file's icon as an image for the row. Returns null when no path
        /// was supplied, the file does not exist, or no icon could be decoded, in which case
        /// the row falls back to its <see cref="Icon"/> geometry.
        /// </summary>
        private static ImageSource LoadIconImage(string iconPath)
        {
            // Returning early on a missing file avoids relying on an exception for the common case
            // of no resolved path.
            if (string.IsNullOrEmpty(iconPath) || !System.IO.File.Exists(iconPath))
            {
                return null;
            }

            try
            {
                // ReadWrite and Delete sharing let the open succeed while another process holds
                // the file open for writing or deletion.
                using var stream = new System.IO.FileStream(
                    iconPath,
                    System.IO.FileMode.Open,
                    System.IO.FileAccess.Read,
                    System.IO.FileShare.ReadWrite | System.IO.FileShare.Delete);

                // Pick the frame whose width is closest to the 32-pixel row square.
                // OnLoad caching lets the stream be closed right away, and the frame is
                // frozen so it can be used from any thread.
                var frame = System.Windows.Media.Imaging.BitmapDecoder
                    .Create(
                        stream,
                        System.Windows.Media.Imaging.BitmapCreateOptions.PreservePixelFormat,
                        System.Windows.Media.Imaging.BitmapCacheOption.OnLoad)
                    .Frames
                    .OrderBy(frame => System.Math.Abs(frame.PixelWidth - DesiredIconPixelSize))
                    .FirstOrDefault();
                // FirstOrDefault gives null when the decoder yields no frames, and the row then
                // falls back to geometry.
                if (frame is null)
                {
                    return null;
                }

                // Freezing makes the frame immutable and usable from threads other than the one
                // that decoded it.
                frame.Freeze();
                return frame;
            }
            catch (System.Exception)
            {
                // Any I/O or decode failure falls back to geometry rather than
                // leaving a blank row.
                return null;
            }
        }
    }
}
