/*
 * Code-behind for a user control whose constructor loads its XAML-defined layout.
 */
using Avalonia.Controls;
using Avalonia.Markup.Xaml;

namespace Horizon.Client.Views;

public partial class PeerCertificateView : UserControl
{
    public PeerCertificateView()
    {
        InitializeComponent(true);
    }
}
