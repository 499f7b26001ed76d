using Avalonia.Controls;

namespace Horizon.Client.Views.Settings;

public partial class ApplicationDisplaySettingView : UserControl
{
    public ApplicationDisplaySettingView()
    {
        // Loads the XAML, whose compiled bindings expect an ApplicationDisplaySettingViewModel
        // DataContext.
        InitializeComponent();
    }
}
