/*
 * Avalonia user control whose constructor only loads its layout from the paired XAML markup.
 */
using Avalonia.Controls;

namespace Horizon.Client.Views.Settings;

public partial class PluginUpdateSettingView : UserControl
{
    public PluginUpdateSettingView()
    {
        InitializeComponent();
    }
}
