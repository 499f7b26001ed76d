using Avalonia.Controls;

namespace Horizon.Client.Views.Settings;

public partial class DriveSharingSettingView : UserControl
{
    public DriveSharingSettingView()
    {
        // Loads the XAML, whose compiled bindings expect a DriveSharingSettingViewModel DataContext.
        InitializeComponent();
    }
}
