/*
 * Avalonia user control whose contents come entirely from its markup.
 */
using Avalonia.Controls;

namespace Horizon.Client.Views.Authentications;

public partial class Fido2GetPinCodeView : UserControl
{
    public Fido2GetPinCodeView()
    {
        // Builds the markup-defined child controls; they don't exist before this call.
        InitializeComponent();
    }
}
