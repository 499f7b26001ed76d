/*
 * Code-behind for the security key view; its constructor only loads the XAML markup.
 */
using Avalonia;
using Avalonia.Markup.Xaml;
using Avalonia.Controls;

namespace Horizon.Client.Views;

public partial class Fido2OperateSecurityKeyView : UserControl
{
    public Fido2OperateSecurityKeyView()
    {
        InitializeComponent();
    }
}
