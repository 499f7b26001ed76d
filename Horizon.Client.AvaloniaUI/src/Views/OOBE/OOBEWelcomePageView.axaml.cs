/*
 * Avalonia user control whose constructor only loads its XAML-defined layout.
 */
using Avalonia.Controls;

namespace Horizon.Client.Views.OOBE;

public partial class OOBEWelcomePageView : UserControl
{
    public OOBEWelcomePageView()
    {
        InitializeComponent(true);
    }
}
