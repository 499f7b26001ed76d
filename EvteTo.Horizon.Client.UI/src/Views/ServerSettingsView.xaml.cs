/*
 * Code-behind for ServerSettingsView whose constructor only loads its XAML markup.
 */
using System.Windows.Controls;

namespace EvteTo.Horizon.Client.UI.Views;

public partial class ServerSettingsView : UserControl
{
    public ServerSettingsView()
    {
        InitializeComponent();
    }
}
