using Avalonia.Controls;

namespace Horizon.Client.Views;

public partial class FolderEntitlementsView : UserControl
{
    public FolderEntitlementsView()
    {
        // Loads the AXAML, whose bindings expect a FolderEntitlementsViewModel DataContext.
        InitializeComponent();
    }
}
