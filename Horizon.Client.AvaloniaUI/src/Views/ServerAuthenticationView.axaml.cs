using Avalonia.Controls;

namespace Horizon.Client.Views;

/// <summary>
/// Interaction logic for ServerAuthenticationView.axaml
/// </summary>
public partial class ServerAuthenticationView : UserControl
{
    public ServerAuthenticationView()
    {
        // Loads the markup; the Prism region takes its name and manager from DataContext.
        InitializeComponent();
    }
}
