using Avalonia.Controls;

namespace Horizon.Client.Views;

public partial class SignoutConfirmView : UserControl
{
    public SignoutConfirmView()
    {
        // The caller sets the DataContext to a SignoutConfirmViewModel for the server being signed out of.
        InitializeComponent();
    }
}
