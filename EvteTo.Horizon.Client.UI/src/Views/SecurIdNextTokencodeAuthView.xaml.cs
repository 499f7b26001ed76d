/*
 * Code-behind for SecurIdNextTokencodeAuthView; the constructor only loads its XAML markup.
 */
using UserControl = System.Windows.Controls.UserControl;

namespace EvteTo.Horizon.Client.UI.Views;

public partial class SecurIdNextTokencodeAuthView : UserControl
{
    public SecurIdNextTokencodeAuthView()
    {
        InitializeComponent();
    }
}
