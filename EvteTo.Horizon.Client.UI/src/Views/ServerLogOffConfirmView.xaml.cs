using ModernWpf.Controls;

namespace EvteTo.Horizon.Client.UI.Views;

/// <summary>
/// Interaction logic for ServerLogOffConfirmView.xaml
/// </summary>
public partial class ServerLogOffConfirmView : ContentDialog
{
    /// <summary>
    /// Dialog asking the user to confirm logging off a server.
    /// </summary>
    public ServerLogOffConfirmView()
    {
        InitializeComponent();
    }
}
