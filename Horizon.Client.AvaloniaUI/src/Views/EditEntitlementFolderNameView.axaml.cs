using Avalonia.Controls;

namespace Horizon.Client.Views;

public partial class EditEntitlementFolderNameView : UserControl
{
    public EditEntitlementFolderNameView()
    {
        // Loads the AXAML, whose bindings expect an EditEntitlementFolderNameViewModel DataContext.
        InitializeComponent();
    }
}
