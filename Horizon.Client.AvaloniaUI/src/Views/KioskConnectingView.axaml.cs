using Avalonia.Controls;

namespace Horizon.Client.Views;

public partial class KioskConnectingView : UserControl
{
    public KioskConnectingView()
    {
        // Loads the markup, whose compiled bindings expect a KioskConnectingViewModel DataContext.
        InitializeComponent();
    }
}
