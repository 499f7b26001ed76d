/*
 * Avalonia user control whose constructor builds its interface from the matching XAML markup.
 */
using Avalonia.Controls;
using System.CodeDom.Compiler;
using System.Diagnostics.CodeAnalysis;

namespace Horizon.Client.Views;

public partial class CodeMonitorErrorView : UserControl
{
    public CodeMonitorErrorView()
    {
        InitializeComponent(true);
    }
}
