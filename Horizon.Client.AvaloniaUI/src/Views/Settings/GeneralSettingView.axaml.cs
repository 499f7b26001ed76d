/*
 * Code-behind for a settings user control; its constructor just calls InitializeComponent, which
 * in Avalonia loads the paired XAML layout.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Markup.Xaml;
using Avalonia.Automation;
using Avalonia.Layout;
using Avalonia.Input;

namespace Horizon.Client.Views.Settings;

public partial class GeneralSettingView : UserControl
{
    public GeneralSettingView()
    {
        this.InitializeComponent();
    }
}
