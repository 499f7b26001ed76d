using Avalonia.Controls;

namespace Horizon.Client.Views;

public partial class EntitlementFoldersView : UserControl
{
    public EntitlementFoldersView()
    {
        // Loads the AXAML, whose bindings expect an EntitlementFoldersViewModel DataContext.
        InitializeComponent();
    }
}
