/*
 * Code-behind for SecurIdPasscodeAuthView; the constructor only loads its XAML markup.
 */
using UserControl = System.Windows.Controls.UserControl;

namespace EvteTo.Horizon.Client.UI.Views;

public partial class SecurIdPasscodeAuthView : UserControl
{
    public SecurIdPasscodeAuthView()
    {
        InitializeComponent();
    }
}
