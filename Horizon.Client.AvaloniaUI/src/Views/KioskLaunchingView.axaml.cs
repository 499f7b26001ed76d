using Avalonia.Controls;

namespace Horizon.Client.Views;

public partial class KioskLaunchingView : UserControl
{
    public KioskLaunchingView()
    {
        // Loads the markup, whose compiled bindings expect a KioskLaunchingViewModel DataContext.
        InitializeComponent();
    }
}
