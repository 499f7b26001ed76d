/*
 * Avalonia user control whose constructor builds its content from the paired XAML markup.
 */
using Avalonia.Controls;

namespace Horizon.Client.Views.Settings;

public partial class ApplicationSettingView : UserControl
{
    public ApplicationSettingView()
    {
        InitializeComponent();
    }
}
