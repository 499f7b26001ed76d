/*
 * Code-behind for an Avalonia window whose content is defined in XAML.
 */
using Avalonia.Controls;

namespace Horizon.Client.Views.OOBE;

public partial class OOBEMainWindow : Window
{
    public OOBEMainWindow()
    {
        // Builds the controls from the XAML markup; without it the window shows nothing.
        InitializeComponent();
    }
}
