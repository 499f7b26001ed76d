using Avalonia.Controls;

namespace Horizon.Client.Views.Settings;

public partial class DesktopAdvancedSettingView : UserControl
{
    public DesktopAdvancedSettingView()
    {
        // Loads the XAML, whose compiled bindings expect a DesktopAdvancedSettingViewModel DataContext.
        InitializeComponent();
    }
}
