/*
 * Code-behind for a user control whose constructor loads its paired XAML layout through the
 * generated InitializeComponent.
 */
using Avalonia.Controls;

namespace Horizon.Client.Views.Remote;

public partial class NetworkLostView : UserControl
{
    public NetworkLostView()
    {
        InitializeComponent();
    }
}
