/*
 * Avalonia user control that only loads its markup-defined layout.
 */
using Avalonia.Controls;

namespace Horizon.Client.Views.Settings;

public partial class RtavSettingView : UserControl
{
    public RtavSettingView()
    {
        // Builds the child controls declared in the paired XAML file.
        InitializeComponent();
    }
}
