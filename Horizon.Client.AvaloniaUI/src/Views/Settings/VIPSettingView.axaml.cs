/*
 * Code-behind for an Avalonia user control that only loads its XAML-defined layout and adds no
 * behavior.
 */
using Avalonia;
using Avalonia.Markup.Xaml;
using Avalonia.Markup.Xaml.MarkupExtensions;
using Avalonia.Markup.Xaml.Converters;
using Avalonia.Layout;
using Avalonia.Threading;
using Avalonia.Input;
using Avalonia.Controls;

namespace Horizon.Client.Views.Settings;

public partial class VIPSettingView : UserControl
{
    public VIPSettingView()
    {
        // Builds the XAML-declared content; named child controls exist only after this call.
        InitializeComponent();
    }
}
