using Avalonia.Controls;

namespace Horizon.Client.Views;

/// <summary>
/// The list of saved servers: add, connect and delete.
/// </summary>
public partial class ServersView : UserControl
{
    public ServersView()
    {
        InitializeComponent();
    }
}
