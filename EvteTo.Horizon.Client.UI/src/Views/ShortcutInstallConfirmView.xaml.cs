using ModernWpf.Controls;

/// <summary>
/// Interaction logic for ShortcutInstallConfirmView.xaml
/// </summary>
namespace EvteTo.Horizon.Client.UI.Views;

public partial class ShortcutInstallConfirmView : ContentDialog
{
    /// <summary>
    /// Dialog asking the user to confirm installing shortcuts.
    /// </summary>
    public ShortcutInstallConfirmView()
    {
        InitializeComponent();
    }
}
