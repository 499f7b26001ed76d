using Avalonia.Controls;

namespace Horizon.Client.Views.Settings;

public partial class InstallationErrorHelpView : UserControl
{
    public InstallationErrorHelpView()
    {
        // Loads the markup; the help text needs no view model.
        InitializeComponent();
    }
}
