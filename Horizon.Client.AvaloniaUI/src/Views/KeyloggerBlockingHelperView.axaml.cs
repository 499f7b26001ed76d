using Avalonia.Controls;

namespace Horizon.Client.Views;

public partial class KeyloggerBlockingHelperView : UserControl
{
    public KeyloggerBlockingHelperView()
    {
        // Loads the markup, whose compiled bindings expect a KeyloggerBlockingHelperViewModel DataContext.
        InitializeComponent();
    }
}
