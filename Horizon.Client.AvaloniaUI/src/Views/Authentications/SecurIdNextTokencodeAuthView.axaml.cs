/*
 * Avalonia code-behind for a user control; the class only loads its markup layout and adds no
 * logic of its own.
 */
using Avalonia;
using Avalonia.Data;
using Avalonia.Controls.Primitives;
using Avalonia.Platform;
using Avalonia.Controls;

namespace Horizon.Client.Views.Authentications;

/// <summary>
/// Markup bindings compile against SecurIdNextTokencodeAuthViewModel.
/// </summary>
public partial class SecurIdNextTokencodeAuthView
    : UserControl
{
    public SecurIdNextTokencodeAuthView()
    {
        // Loads the matching XAML content; without this call the control renders empty and its
        // named elements stay unset.
        this.InitializeComponent();
    }
}
