/*
 * Avalonia user control whose constructor only loads the layout declared in its markup.
 */
using Avalonia.Controls;
using System.CodeDom.Compiler;
using System.Diagnostics.CodeAnalysis;
namespace Horizon.Client.Views;

public partial class ServerConnectingView : UserControl
{
    public ServerConnectingView()
    {
        // Builds the markup-declared controls; they don't exist before this call.
        InitializeComponent();
    }
}
