/*
 * Code-behind for the servers list that marks button double clicks as handled in the preview
 * phase, so later handlers skip them.
 */
using System.Windows.Input;
using UserControl = System.Windows.Controls.UserControl;

namespace EvteTo.Horizon.Client.UI.Views;

public partial class ServersView : UserControl
{
    public ServersView()
    {
        InitializeComponent();
    }

    private void Button_PreviewMouseDoubleClick(object sender, MouseButtonEventArgs e)
    {
        e.Handled = true;
    }
}
