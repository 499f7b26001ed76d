namespace EvteTo.Horizon.Client.UI.Services
{
    using EvteTo.Horizon.Client.Contracts;
    using EvteTo.Horizon.Client.Extensions;
    using EvteTo.Horizon.Client.Controls.Extensions;
    using EvteTo.Horizon.Client.Infra;
    using EvteTo.Horizon.Client.Models.Contracts;
    using EvteTo.Horizon.Client.SDK.Primitive;

    using Microsoft.Extensions.Localization;
    using Microsoft.Extensions.Logging;
    using System;
    using System.Linq;
    using System.Windows;
    using System.Collections.Generic;

    /// <summary>
    /// Provide multiple monitor related info.
    /// </summary>
    public class MonitorService : IMonitorService
    {
        private readonly ILogger logger;
        private IApplicationResources applicationResources;
        private IStringLocalizer localizer;

        private Models.Monitor[] monitors;

        private const uint MULTIMON_MAX_COUNT = 6; // The Max allowed monitors

        /// <summary>
        /// Initializes a new instance of the <see cref="MonitorService" /> class.
        /// </summary>
        public MonitorService(
            IApplicationResources applicationResources,
            IStringLocalizer localizer,
            IApplication app)
        {
            this.applicationResources = applicationResources;
            this.localizer = localizer;
            this.logger = app.GetLogger<MonitorService>();
        }

        /// <summary>
        /// Indicates the display configuration of a device, Invoke when display settings changed.
        /// </summary>
        public event EventHandler DisplayChanged;

        /// <summary>
        /// Gets the primary monitor.
        /// </summary>
        public IMonitor Primary => this.AllMonitors.FirstOrDefault(m => m.Primary);

        /// <summary>
        /// Gets all display monitors.
        /// </summary>
        public IMonitor[] AllMonitors
        {
            get
            {
                if (this.monitors == null)
                {
                    this.monitors = System.Windows.Forms.Screen.AllScreens
                        .Select((s, index) => new Models.Monitor(s, index))
                        .ToArray();

                    this.logger.For().Info($"The system have {this.monitors?.Length} monitors: {string.Join(", ", this.monitors.Select(m => m.Bounds.ToString()))}.");

                    Microsoft.Win32.SystemEvents.DisplaySettingsChanged += this.OnDisplaySettingsChanging;
                }

                return this.monitors;
            }
        }

        /// <summary>
        /// Gets virtual screen bounds with scale.
        /// </summary>
        public Rect VirtualScreen => System.Windows.Forms.SystemInformation.VirtualScreen.ToRect();

        /// <summary>
        /// To get one window title bar height.
        /// </summary>
        /// <param name="monitorIndex">indicate specific monitor to get title bar height.</param>
        /// <returns>title bar height.</returns>
        public double GetWindowTitleBarHeightForMonitor(int monitorIndex)
        {
            return this.applicationResources.Lookup<int>(nameof(this.applicationResources.RemoteWindowTitleBarHeight)) * this.AtOrPrimary(monitorIndex).Scale;
        }

        /// <summary>
        /// To get one window command bar height.
        /// </summary>
        /// <param name="monitorIndex">indicate specific monitor to get command bar height.</param>
        /// <returns>command bar height.</returns>
        public double GetWindowCommandBarHeightForMonitor(int monitorIndex)
        {
            return this.applicationResources.Lookup<int>(nameof(this.applicationResources.RemoteWindowCommandBarHeight)) * this.AtOrPrimary(monitorIndex).Scale;
        }

        /// <summary>
        /// Retrieves the index of the monitor that contains the window.
        /// </summary>
        /// <param name="handle">The window intended.</param>
        /// <returns>The index of the monitor.</returns>
        public int GetMonitorIndex(IntPtr handle)
        {
            return this.IndexOf(System.Windows.Forms.Screen.FromHandle(handle));
        }

        public IMonitor GetMonitor(IntPtr handle)
        {
            return this.AtOrPrimary(this.GetMonitorIndex(handle));
        }

        /// <summary>
        /// Retrieves the index of the monitor that contains the point.
        /// </summary>
        /// <param name="point">The target coordinate to check.</param>
        /// <returns>The monitor index.</returns>
        public int GetMonitorIndex(Point point)
        {
            return this.IndexOf(System.Windows.Forms.Screen.FromPoint(point.ToPoint()));
        }

        /// <summary>
        /// Get Monitor via index.
        /// </summary>
        /// <param name="point">The target coordinate to check.</param>
        /// <returns>The index monitor.</returns>
        public IMonitor GetMonitor(Point point)
        {
            return this.AtOrPrimary(this.GetMonitorIndex(point));
        }

        /// <summary>
        /// Retrieves the index of the monitor that have the largest are of intersection with the Rectangle.
        /// </summary>
        /// <param name="rect">The rectangle to valid.</param>
        /// <returns>The index of the monitor.</returns>
        public int GetMinitorIndex(Rect rect)
        {
            return this.IndexOf(System.Windows.Forms.Screen.FromRectangle(rect.ToRect()));
        }

        /// <summary>
        /// Get Monitor via index.
        /// </summary>
        /// <param name="rect">The rectangle to valid.</param>
        /// <returns>The index monitor.</returns>
        public IMonitor GetMinitor(Rect rect)
        {
            return this.AtOrPrimary(this.GetMinitorIndex(rect));
        }

        /// <summary>
        /// Get the desktop size scaled for the monitor.
        /// </summary>
        /// <param name="monitorIndex">The index of the monitor.</param>
        /// <param name="desktopSize">The desktop size to scale on the monitor.</param>
        /// <returns>The scaled window size.</returns>
        public DesktopSize GetWindowedDisplaySize(int monitorIndex, DesktopSize desktopSize)
        {
            var monitor = this.AtOrPrimary(monitorIndex);
            return new DesktopSize((int)(desktopSize.Width * monitor.Scale), (int)(desktopSize.Height * monitor.Scale));
        }

        /// <summary>
        ///  Gets the largest size the display can support.
        /// </summary>
        /// <param name="monitorIndex">The index of the monitor.</param>
        /// <returns>The largest size.</returns>
        public DesktopSize GetLargeDisplaySize(int monitorIndex)
        {
            var workingArea = this.AtOrPrimary(monitorIndex).WorkingArea;
            return new DesktopSize
            {
                Width = workingArea.Width.ToInt32(),
                Height = (workingArea.Height - this.GetWindowTitleBarHeightForMonitor(monitorIndex) - this.GetWindowCommandBarHeightForMonitor(monitorIndex)).ToInt32()
            };
        }

        /// <summary>
        /// Gets the smallest size the display can support.
        /// </summary>
        /// <param name="index">The index of the monitor.</param>
        /// <returns>The smallest size.</returns>
        public DesktopSize GetSmallDisplaySize(int index)
        {
            return this.GetWindowedDisplaySize(index, DesktopSize.Smallest);
        }

        /// <summary>
        /// Invoke when display settings changed.
        /// </summary>
        private void OnDisplaySettingsChanging(object sender, EventArgs e)
        {
            this.logger.For().Info($"The system display settings has been changed.");

            // invoke only once during one session.
            Microsoft.Win32.SystemEvents.DisplaySettingsChanged -= this.OnDisplaySettingsChanging;

            // trigger recalculate.
            this.monitors = null;

            // invoke event to consumer.
            this.DisplayChanged?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// At the specific monitor. If not exist, return null.
        /// </summary>
        /// <param name="index">The specific monitor index.</param>
        /// <returns>The monitor at the index, or null.</returns>
        public IMonitor At(int index)
        {
            if (index >= 0 && index < this.AllMonitors.Length)
            {
                return this.AllMonitors[index];
            }

            return null;
        }

        /// <summary>
        /// At the specific monitor. If not exist, return primary moniotor.
        /// </summary>
        /// <param name="index">The specific monitor index.</param>
        /// <returns>The monitor at the index, or the primary monitor.</returns>
        public IMonitor AtOrPrimary(int index)
        {
            return this.At(index) ?? this.Primary;
        }

        /// <summary>
        /// Find a monitor for a screen
        /// </summary>
        /// <param name="screen">Specific monitor.</param>
        /// <returns>The index obtained from the specific monitor, return -1 if the screen not exist.</returns>
        private int IndexOf(System.Windows.Forms.Screen screen)
        {
            var ix = System.Array.IndexOf(System.Windows.Forms.Screen.AllScreens, screen);
            return ix;
        }

        /// <summary>
        /// Run basic validate and remove invalid monitors. View should call this function before got back and send setting back to core.
        /// Since the plugin might save a monitor id which is no longer exist.
        /// </summary>
        /// <param name="monitors">The monitors setting to be valided.</param>
        /// <param name="validatedMonitors">Out parameter, if not validated, validatedMonitors would be empty list.</param>
        /// <returns>True for validation success, otherwise false. </returns>
        public bool ValidateMonitors(IList<int> monitors, out IList<int> validatedMonitors)
        {
            validatedMonitors = new List<int>();
            foreach (var index in monitors)
            {
                if (this.At(index) == null)
                {
                    validatedMonitors.Clear();
                    return false;
                }

                validatedMonitors.Add(index);
            }

            validatedMonitors = validatedMonitors.OrderBy(i => i).ToList();

            return true;
        }

        public bool IsValidateMonitors(IList<int> monitors, out string message)
        {
            message = string.Empty;

            // If any index doesn't exist in main monitors array, the entire array should be invalid.
            if (monitors != null && monitors.Any(s => this.At(s) == null))
            {
                return false;
            }

            // neither null nor non-existed index.
            return this.ValidateMonitors(this.AllMonitors.ToList(), monitors?.Select(s => this.At(s)).ToList(), out message);
        }

        public IList<int> ValidateMonitors(IList<int> monitors)
        {
            if (this.IsValidateMonitors(monitors, out var message))
            {
                return monitors;
            }

            if (this.Primary != null)
            {
                return new List<int>() { this.Primary.Index };
            }

            return new List<int>();
        }

        public int GetMonitorFromWindow(IntPtr handle)
        {
            return this.IndexOf(System.Windows.Forms.Screen.FromHandle(handle));
        }

        private bool ValidateMonitors(List<IMonitor> allMonitors, List<IMonitor> selectedMonitors, out string message)
        {
            message = string.Empty;

            // Skip this case as the default is the client window decide which monitor.
            if (!(selectedMonitors?.Count > 1))
            {
                return true;
            }

            if (selectedMonitors.Count > MULTIMON_MAX_COUNT)
            {
                message = this.localizer.GetString("MultiMonSelectionErrorExceedMaxCount.Text");
                return false;
            }

            if (!this.CheckAdjacent(allMonitors, selectedMonitors))
            {
                message = this.localizer.GetString("MultiMonSelectionErrorAdjacent.Text");
                return false;
            }

            return true;
        }

        /// <summary>
        /// Indicates whether the selected screens are lined up in a proper layout.
        /// Checks the following
        ///     1. No unselected monitor lies more than half in width and height inside the smallest enclosing rectangle of the selected monitors.
        ///     2. Every selected monitor has a neighbor among the selected monitors.
        /// </summary>
        /// <param name="allMonitors"> All monitors.</param>
        /// <param name="selectedMonitors">Monitors intended to be checked.</param>
        /// <returns>True if the layout is proper, otherwise false.</returns>
        private bool CheckAdjacent(List<IMonitor> allMonitors, List<IMonitor> selectedMonitors)
        {
            var selectedMonitorsRect = selectedMonitors.GetBounds();

            foreach (var monitor in allMonitors.Except(selectedMonitors))
            {
                var er = monitor.Bounds;
                er.Intersect(selectedMonitorsRect);
                if ((er.Width > (monitor.Bounds.Width / 2)) && (er.Height > (monitor.Bounds.Height / 2)))
                {
                    return false;
                }
            }

            return selectedMonitors.All(monitor => selectedMonitors.Any(s => monitor.IsNeighbor(s)));
        }
    }
}
