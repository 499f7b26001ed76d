/*
 * Pairs a monitor with a bitmap of its current screen, as plain settable data.
 */
using System.Windows.Media.Imaging;
using EvteTo.Horizon.Client.Contracts;

namespace EvteTo.Horizon.Client.Remote.ViewModels;

public class DisplayInstance
{
    public IMonitor Monitor { get; set; }

    public BitmapImage CurrentScreen { get; set; }
}
