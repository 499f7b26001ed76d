using Avalonia.Controls;
using Avalonia.Markup.Xaml;

namespace Horizon.Client.Views;

public class PeerCertificateView : UserControl
{
    public PeerCertificateView()
    {
        InitializeComponent(true);
    }

    /// <summary>
    /// Passing false skips loading the XAML, leaving the control empty.
    /// </summary>
    public void InitializeComponent(bool loadXaml = true)
    {
        if (loadXaml)
        {
            AvaloniaXamlLoader.Load(this);
        }
    }
}
