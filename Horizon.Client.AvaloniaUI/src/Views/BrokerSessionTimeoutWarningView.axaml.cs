using Avalonia.Controls;

namespace Horizon.Client.Views;

public partial class BrokerSessionTimeoutWarningView : UserControl
{
    public BrokerSessionTimeoutWarningView()
    {
        // Loads the markup, whose compiled bindings expect a BrokerSessionTimeoutWarningViewModel DataContext.
        InitializeComponent();
    }
}
