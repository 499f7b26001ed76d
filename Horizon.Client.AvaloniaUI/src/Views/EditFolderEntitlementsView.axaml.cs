using Avalonia.Controls;

namespace Horizon.Client.Views;

public partial class EditFolderEntitlementsView : UserControl
{
    public EditFolderEntitlementsView()
    {
        // Loads the AXAML, whose bindings expect an EditFolderEntitlementsViewModel DataContext.
        InitializeComponent();
    }
}
