/*
 * Code-behind for another settings control, likewise built entirely from its XAML.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Primitives;
using Avalonia.Markup.Xaml;
using Avalonia.Media;

namespace Horizon.Client.Views.Settings;

public partial class StorageSharingSettingView : UserControl
{
    public StorageSharingSettingView()
    {
        // Builds the control tree from the markup.
        InitializeComponent();
    }
}
