using Avalonia.Controls;

namespace Horizon.Client.Views.Authentications;

public partial class SecurIdPinChangeAuthView : UserControl
{
    public SecurIdPinChangeAuthView()
    {
        // Loads the markup, whose compiled bindings expect a SecurIdPinChangeAuthViewModel DataContext.
        InitializeComponent();
    }
}
