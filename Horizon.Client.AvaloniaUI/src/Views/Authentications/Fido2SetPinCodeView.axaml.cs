/*
 * Avalonia user control whose code-behind only loads its XAML markup.
 */
using Avalonia.Controls;
using Avalonia.Markup.Xaml;

namespace Horizon.Client.Views.Authentications;

public partial class Fido2SetPinCodeView : UserControl
{
    public Fido2SetPinCodeView()
    {
        InitializeComponent();
    }
}
