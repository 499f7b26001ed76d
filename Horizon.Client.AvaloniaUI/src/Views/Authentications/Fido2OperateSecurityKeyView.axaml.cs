/*
 * Avalonia user control whose constructor builds the layout declared in its paired markup.
 */
using Avalonia.Controls;

namespace Horizon.Client.Views.Authentications;

public partial class Fido2OperateSecurityKeyView : UserControl
{
    public Fido2OperateSecurityKeyView()
    {
        InitializeComponent();
    }
}
