using Avalonia.Controls;

namespace Horizon.Client.Views;

public partial class LaunchingView : UserControl
{
    public LaunchingView()
    {
        // Loads the markup, whose compiled bindings expect a LaunchingViewModel DataContext.
        InitializeComponent();
    }
}
