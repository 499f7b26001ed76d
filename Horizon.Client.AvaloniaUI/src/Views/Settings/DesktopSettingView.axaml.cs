using Avalonia.Controls;

namespace Horizon.Client.Views.Settings;

public partial class DesktopSettingView : UserControl
{
    public DesktopSettingView()
    {
        // Loads the XAML, whose compiled bindings expect a DesktopSettingViewModel DataContext.
        InitializeComponent();
    }
}
