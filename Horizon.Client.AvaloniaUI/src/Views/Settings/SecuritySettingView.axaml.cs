/*
 * Avalonia user control code-behind; its layout comes from the paired XAML markup.
 */
using System.CodeDom.Compiler;
using Avalonia.Controls;
using Avalonia.Markup.Xaml;

namespace Horizon.Client.Views.Settings;

public partial class SecuritySettingView : UserControl
{
    public SecuritySettingView()
    {
        // Builds the XAML-defined controls; named children are unavailable before this runs.
        InitializeComponent();
    }
}
