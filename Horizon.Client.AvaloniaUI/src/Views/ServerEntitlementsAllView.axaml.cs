/*
 * Code-behind for an Avalonia user control whose only logic is loading its markup-defined layout.
 */
using Avalonia;
using Avalonia.Automation;
using Avalonia.Controls;
using Avalonia.Media;
using Avalonia.Platform;
using Avalonia.Styling;
using Horizon.Client.Assets;

namespace Horizon.Client.Views;

public partial class ServerEntitlementsAllView : UserControl
{
    public ServerEntitlementsAllView()
    {
        // Builds the control tree from the paired XAML, so named children exist only after this
        // call.
        InitializeComponent();
    }
}
