/*
 * Avalonia user control whose constructor only loads its XAML markup and holds no logic.
 */
using Avalonia.Automation;
using Avalonia.Controls;
using Avalonia.Markup.Xaml;
using Horizon.Client.Assets;

namespace Horizon.Client.Views.Authentications;

/// <summary>
/// OAuth authentication view.
/// </summary>
public partial class OAuthCodeView : UserControl
{
    public OAuthCodeView()
    {
        // Builds the XAML-declared content, so named child controls exist only after this call.
        InitializeComponent();
    }
}
