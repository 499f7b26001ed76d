using Avalonia.Controls;

namespace Horizon.Client.Views;

public partial class ConnectFailedView : UserControl
{
    public ConnectFailedView()
    {
        // Loads the markup, whose compiled bindings expect a ConnectFailedViewModel DataContext.
        InitializeComponent();
    }
}
