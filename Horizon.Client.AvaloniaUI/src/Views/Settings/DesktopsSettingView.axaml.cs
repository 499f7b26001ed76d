using Avalonia.Controls;

namespace Horizon.Client.Views.Settings;

public partial class DesktopsSettingView : UserControl
{
    public DesktopsSettingView()
    {
        // Loads the XAML; the chosen desktop's settings are shown in the Prism region.
        InitializeComponent();
    }
}
