/*
 * Code-behind for ReconnectConfirmView whose constructor only loads its XAML markup.
 */
using ModernWpf.Controls;

namespace EvteTo.Horizon.Client.UI.Views;

public partial class ReconnectConfirmView : ContentDialog
{
    public ReconnectConfirmView()
    {
        InitializeComponent();
    }
}
