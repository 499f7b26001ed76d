using UserControl = System.Windows.Controls.UserControl;

namespace EvteTo.Horizon.Client.UI.Views;

/// <summary>
/// Interaction logic for SecurIdWaitAuthView.xaml
/// </summary>
public partial class SecurIdWaitAuthView : UserControl
{
    /// <summary>
    /// SecurID step shown while waiting for authentication.
    /// </summary>
    public SecurIdWaitAuthView()
    {
        InitializeComponent();
    }
}
