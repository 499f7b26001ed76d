/*
 * Code-behind for an Avalonia user control; the class's only behavior is loading its XAML-defined
 * content at construction.
 */
using System.Runtime.CompilerServices;
using Avalonia;
using Avalonia.Automation;
using Avalonia.Collections;
using Avalonia.Controls;
using Avalonia.Controls.Primitives;
using Avalonia.Data;
using Avalonia.Data.Converters;
using Avalonia.Layout;
using Avalonia.Markup.Xaml;
using Avalonia.Media;
using Avalonia.Platform;
using Avalonia.Svg.Skia;
using Avalonia.Threading;
using Horizon.Client.Assets;
using Horizon.Client.Controls;
using Horizon.Client.Markups;

namespace Horizon.Client.Views.Settings;

public partial class BlastSettingView : UserControl
{
    public BlastSettingView()
    {
        // Loads the paired XAML into this control, so its child elements exist only after this
        // call returns.
        InitializeComponent();
    }
}
