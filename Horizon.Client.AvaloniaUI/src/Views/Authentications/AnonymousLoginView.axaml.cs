using Avalonia.Controls;

namespace Horizon.Client.Views.Authentications;

public partial class AnonymousLoginView : UserControl
{
    public AnonymousLoginView()
    {
        // Loads the markup, whose compiled bindings expect an AnonymousLoginViewModel DataContext.
        InitializeComponent();
    }
}
