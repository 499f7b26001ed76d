using Avalonia.Controls;

namespace Horizon.Client.Views;

public partial class ServerLogOffConfirmView : UserControl
{
    public ServerLogOffConfirmView()
    {
        // The caller sets the DataContext to a ServerLogOffConfirmViewModel for the server being logged off.
        InitializeComponent();
    }
}
