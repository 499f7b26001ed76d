/*
 * Avalonia user control whose visual content comes entirely from its paired markup.
 */
using Avalonia.Controls;

namespace Horizon.Client.Views;

public partial class ServerEntitlementsFavoriteView : UserControl
{
    public ServerEntitlementsFavoriteView()
    {
        InitializeComponent();
    }
}
