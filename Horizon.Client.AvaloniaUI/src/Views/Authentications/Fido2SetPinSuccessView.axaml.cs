using Avalonia.Controls;
using Avalonia.Automation;
using Avalonia.Markup.Xaml;
using Avalonia.Media;
using Horizon.Client.Assets;
using Horizon.Client.Controls;

namespace Horizon.Client.Views.Authentications;

/// <summary>
/// Success confirmation view shown after the user has completed the
/// FIDO2 PIN setup sequence. Displays a success message and a Close button.
/// </summary>
public partial class Fido2SetPinSuccessView : UserControl
{
    public Fido2SetPinSuccessView()
    {
        // Loads the XAML; its compiled bindings to CloseCommand and CloseButtonText expect a
        // Fido2SetPinSuccessViewModel DataContext.
        InitializeComponent();
    }
}
