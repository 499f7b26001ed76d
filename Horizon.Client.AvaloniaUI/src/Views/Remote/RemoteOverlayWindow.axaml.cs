/*
 * Defines an Avalonia window whose content comes entirely from its paired XAML markup.
 */
using Avalonia.Controls;

namespace Horizon.Client.Views.Remote
{
    public partial class RemoteOverlayWindow : Window
    {
        public RemoteOverlayWindow()
        {
            // Loads the XAML markup, so declared controls exist only after this call.
            InitializeComponent(true);
        }
    }
}
