using Avalonia.Controls;

namespace Horizon.Client.Views;

public partial class NewServerView : UserControl
{
    public NewServerView()
    {
        // Loads the markup, whose compiled bindings expect a NewServerViewModel DataContext.
        InitializeComponent();
    }
}
