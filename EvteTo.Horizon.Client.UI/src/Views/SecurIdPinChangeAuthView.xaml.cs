/*
 * Code-behind for SecurIdPinChangeAuthView; the constructor only loads its XAML markup.
 */
using UserControl = System.Windows.Controls.UserControl;

namespace EvteTo.Horizon.Client.UI.Views;

public partial class SecurIdPinChangeAuthView : UserControl
{
    public SecurIdPinChangeAuthView()
    {
        InitializeComponent();
    }
}
