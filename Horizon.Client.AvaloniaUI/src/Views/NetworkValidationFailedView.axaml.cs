using Avalonia.Controls;

namespace Horizon.Client.Views;

public partial class NetworkValidationFailedView : UserControl
{
    public NetworkValidationFailedView()
    {
        // Loads the markup, whose compiled bindings expect a NetworkValidationFailedViewModel DataContext.
        InitializeComponent();
    }
}
