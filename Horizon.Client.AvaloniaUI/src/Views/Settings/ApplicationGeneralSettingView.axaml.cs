/*
 * Settings user control whose code only loads its XAML-defined layout.
 */
using Avalonia;
using Avalonia.Controls;

namespace Horizon.Client.Views.Settings;

public partial class ApplicationGeneralSettingView : UserControl
{
    public ApplicationGeneralSettingView()
    {
        // Skipping this call leaves the control empty.
        InitializeComponent();
    }
}
