using Avalonia.Controls;

namespace Horizon.Client.Views.Authentications;

public partial class DisclaimerView : UserControl
{
    public DisclaimerView()
    {
        // Loads the markup, whose compiled bindings expect a DisclaimerViewModel DataContext.
        InitializeComponent();
    }
}
