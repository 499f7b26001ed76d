/*
 * Code-behind for an Avalonia user control whose only logic is its constructor, which builds the
 * control from its paired XAML markup. Layout, bindings and behaviours therefore live in that
 * markup, not here.
 */
namespace Horizon.Client.Views;

using System.CodeDom.Compiler;
using System.Diagnostics.CodeAnalysis;

using Avalonia.Automation;
using Avalonia.Controls;
using Avalonia.Data;
using Avalonia.Input;
using Avalonia.Interactivity;
using Avalonia.Layout;
using Avalonia.Markup.Xaml;
using Avalonia.Markup.Xaml.MarkupExtensions;
using Avalonia.Markup.Xaml.Templates;
using Avalonia.Media;
using Avalonia.Xaml.Interactions.Core;
using Avalonia.Xaml.Interactivity;

using Horizon.Client.Controls;
using Horizon.Client.Markups;
using Horizon.Client.ViewModels;
using Horizon.Client.Assets;

using Prism.Regions;

using ThemeControl = Horizon.Client.Themes.Controls;

public partial class ServerEntitlementsView : UserControl
{
    /// <summary>
    /// Passing true tells the generated InitializeComponent to load the XAML, so the visual tree
    /// exists once construction returns.
    /// </summary>
    public ServerEntitlementsView() => this.InitializeComponent(true);
}
