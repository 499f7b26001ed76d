using Avalonia.Controls;

namespace Horizon.Client.Views;

public partial class SwitchProtocolView : UserControl
{
    public SwitchProtocolView()
    {
        // Loads the markup, whose compiled bindings expect a SwitchProtocolViewModel DataContext.
        InitializeComponent();
    }
}
