/*
 * Defines an Avalonia user control whose constructor builds its layout by calling the partial
 * class's InitializeComponent.
 */
using Avalonia.Controls;

namespace Horizon.Client.Views.Authentications
;

public partial class WindowsPasswordChangeAuthView : UserControl
{
    public WindowsPasswordChangeAuthView()
    {
        InitializeComponent();
    }
}
