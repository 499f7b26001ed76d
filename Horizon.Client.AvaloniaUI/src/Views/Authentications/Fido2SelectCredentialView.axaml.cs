/*
 * Avalonia view whose constructor only loads its paired XAML layout.
 */
using Avalonia.Controls;

namespace Horizon.Client.Views.Authentications;

public partial class Fido2SelectCredentialView : UserControl
{
    public Fido2SelectCredentialView()
    {
        // Builds the markup's controls; nothing exists before this runs.
        InitializeComponent();
    }
}
