/*
 * Avalonia user control whose constructor builds its layout from the paired XAML markup.
 */
using Avalonia.Controls;

namespace Horizon.Client.Views.Authentications;
public partial class SecurIdWaitAuthView : UserControl
{
    public SecurIdWaitAuthView()
    {
        InitializeComponent();
    }
}
