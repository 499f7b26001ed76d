using ModernWpf.Controls;

/// <summary>
/// Interaction logic for SmartCardRemovalView.xaml
/// </summary>
namespace EvteTo.Horizon.Client.UI.Views;

public partial class SmartCardRemovalView : ContentDialog
{
    /// <summary>
    /// Dialog shown when the smart card is removed.
    /// </summary>
    public SmartCardRemovalView()
    {
        InitializeComponent();
    }
}
