/*
 * A user control class whose constructor only loads its markup-declared content, leaving any
 * behaviour to the control's markup and its other partial parts.
 */
#pragma warning disable CS0105
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Presenters;
using Avalonia.Controls.Primitives;
using Avalonia.Controls.Templates;
using Avalonia.Data;
using Avalonia.Data.Converters;
using Avalonia.Markup.Xaml;
using Avalonia.Markup.Xaml.MarkupExtensions;
using Avalonia.Markup.Xaml.Styling;
using Avalonia.Media;
using Avalonia.Styling;
using Horizon.Client.Assets;
using Horizon.Client.Controls;
using Horizon.Client.Markups;
using Horizon.Client.ViewModels;
using Microsoft.Extensions.Localization;
#pragma warning restore CS0105
namespace Horizon.Client.Views;

public partial class ServerSettingsView : UserControl
{
    public ServerSettingsView()
    {
        // Any later constructor code that uses elements declared in the markup has to come after
        // this call, since those elements are created when the markup loads.
        this.InitializeComponent();
    }
}
