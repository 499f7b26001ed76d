/*
 * Avalonia user control whose constructor builds its interface by calling InitializeComponent.
 */
using Avalonia.Controls;
namespace Horizon.Client.Views.Settings;
public partial class MultiLaunchSettingView : UserControl
{
    public MultiLaunchSettingView()
    {
        InitializeComponent();
    }
}
