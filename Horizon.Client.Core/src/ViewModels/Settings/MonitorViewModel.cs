/*
 * Pairs a monitor with an observable Selected flag and passes the monitor's properties through
 * read-only, so a view can bind to both through one object.
 */
using Avalonia;
using CommunityToolkit.Mvvm.ComponentModel;
using Horizon.Client.Contracts;

namespace Horizon.Client.ViewModels.Settings
{
    /// <summary>
    ///     Wraps a monitor together with its selection state.
    /// </summary>
    public partial class MonitorViewModel : ObservableObject
    {
        [ObservableProperty]
        private bool selected;

        public IMonitor Monitor { get; }

        public MonitorViewModel(IMonitor monitor, bool isSelected = false)
        {
            Monitor = monitor;
            // Assigning the backing field directly sets the starting selection without raising
            // PropertyChanged.
            selected = isSelected;
        }

        public int Index => Monitor.Index;

        public Rect Bounds => Monitor.Bounds;

        public Rect WorkingArea => Monitor.WorkingArea;

        public bool IsPrimary => Monitor.IsPrimary;

        public string DeviceName => Monitor.DeviceName;

        public int BitsPerPixel => Monitor.BitsPerPixel;

        public uint Dpi => Monitor.Dpi;

        public double Scaling => Monitor.Scaling;
    }
}
