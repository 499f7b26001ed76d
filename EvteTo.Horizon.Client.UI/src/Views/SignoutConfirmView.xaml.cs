/*
 * Code-behind for SignoutConfirmView whose constructor only loads its XAML markup.
 */
using ModernWpf.Controls;

namespace EvteTo.Horizon.Client.UI.Views;

public partial class SignoutConfirmView : ContentDialog
{
    public SignoutConfirmView()
    {
        InitializeComponent();
    }
}
