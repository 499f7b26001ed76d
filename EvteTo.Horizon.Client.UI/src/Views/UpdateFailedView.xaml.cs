/*
 * Code-behind for the UpdateFailedView content dialog; the constructor only loads its XAML
 * content.
 */
using ModernWpf.Controls;

namespace EvteTo.Horizon.Client.UI.Views;

public partial class UpdateFailedView : ContentDialog
{
    public UpdateFailedView()
    {
        InitializeComponent();
    }
}
