using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Primitives;
using Avalonia.Controls.Templates;
using Avalonia.Layout;
using Avalonia.Markup.Xaml;
using Avalonia.Markup.Xaml.MarkupExtensions;
using Avalonia.Media;
using Avalonia.Styling;
using Horizon.Client.Controls;

namespace Horizon.Client.Views.Authentications;

/// <summary>
/// View component that displays the parsed details of an X.509 certificate
/// using a <see cref="SelectorBar"/> for section navigation and a
/// <see cref="ScrollViewer"/> with grouped property cards for each section.
/// </summary>
public partial class CertificatesDetailsView : UserControl
{
    /// <summary>
    /// Initializes a new instance of the <see cref="CertificatesDetailsView"/> class.
    /// </summary>
    public CertificatesDetailsView()
    {
        // Loads the paired markup; without this call the view stays empty and none of its bindings
        // to the view model exist.
        InitializeComponent(true);
    }
}
