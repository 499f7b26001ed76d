using Avalonia.Controls;

namespace Horizon.Client.Views;

public partial class BrokerSessionTimeoutView : UserControl
{
    public BrokerSessionTimeoutView()
    {
        // Loads the markup, whose compiled bindings expect a BrokerSessionTimeoutViewModel DataContext.
        InitializeComponent();
    }
}
