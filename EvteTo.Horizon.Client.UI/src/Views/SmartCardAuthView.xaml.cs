/*
 * Code-behind for SmartCardAuthView whose constructor only loads its XAML markup.
 */
using UserControl = System.Windows.Controls.UserControl;

namespace EvteTo.Horizon.Client.UI.Views;

public partial class SmartCardAuthView : UserControl
{
    public SmartCardAuthView()
    {
        InitializeComponent();
    }
}
