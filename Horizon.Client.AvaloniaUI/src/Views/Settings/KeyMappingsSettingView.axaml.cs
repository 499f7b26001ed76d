/*
 * Avalonia user control whose constructor only loads its paired XAML layout.
 */
using Avalonia.Controls;

namespace Horizon.Client.Views.Settings;

public partial class KeyMappingsSettingView : UserControl
{
    public KeyMappingsSettingView()
    {
        InitializeComponent();
    }
}
