using Avalonia.Controls;

namespace Horizon.Client.Views;

public partial class AuthenticatingView : UserControl
{
    public AuthenticatingView()
    {
        // Loads the markup, whose compiled bindings expect an AuthenticatingViewModel DataContext.
        InitializeComponent();
    }
}
