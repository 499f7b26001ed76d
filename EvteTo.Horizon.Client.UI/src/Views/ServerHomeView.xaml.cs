/*
 * Code-behind for ServerHomeView whose constructor only loads its XAML markup.
 */
using UserControl = System.Windows.Controls.UserControl;

namespace EvteTo.Horizon.Client.UI.Views;

public partial class ServerHomeView : UserControl
{
    public ServerHomeView()
    {
        InitializeComponent();
    }
}
