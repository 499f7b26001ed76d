using Avalonia.Controls;

namespace Horizon.Client.Views.Settings;

public partial class AutoUpdateView : UserControl
{
    public AutoUpdateView()
    {
        // Loads the markup, whose compiled bindings expect an AutoUpdateViewModel DataContext.
        InitializeComponent();
    }
}
