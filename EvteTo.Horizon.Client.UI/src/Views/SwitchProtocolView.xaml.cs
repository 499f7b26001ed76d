using ModernWpf.Controls;

/// <summary>
/// Interaction logic for SwitchProtocolView.xaml
/// </summary>
namespace EvteTo.Horizon.Client.UI.Views;

public partial class SwitchProtocolView : ContentDialog
{
    /// <summary>
    /// Dialog asking the user to confirm switching protocol.
    /// </summary>
    public SwitchProtocolView()
    {
        InitializeComponent();
    }
}
