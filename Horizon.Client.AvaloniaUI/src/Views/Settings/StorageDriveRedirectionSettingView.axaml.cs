/*
 * Code-behind for a settings control whose content is defined in paired XAML.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Primitives;
using Avalonia.Markup.Xaml;
using Avalonia.Media;

namespace Horizon.Client.Views.Settings;

public partial class StorageDriveRedirectionSettingView : UserControl
{
    public StorageDriveRedirectionSettingView()
    {
        // Loads that markup into this control.
        InitializeComponent();
    }
}
