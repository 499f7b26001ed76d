/*
 * Avalonia user control whose layout comes entirely from its XAML markup.
 */
using Avalonia.Controls;

namespace Horizon.Client.Views.Settings;

public partial class SecurityAdvancedSettingView : UserControl
{
    public SecurityAdvancedSettingView()
    {
        // Builds the control tree from the paired XAML before use.
        InitializeComponent();
    }
}
