/*
 * Code-behind for an Avalonia user control; its constructor loads the control's XAML-defined
 * layout.
 */
using Avalonia.Controls;
using Avalonia.Input;
using Avalonia.Markup.Xaml;

namespace Horizon.Client.Views.OOBE;

public partial class OOBEGeolocationPageView : UserControl
{
    public OOBEGeolocationPageView()
    {
        InitializeComponent();
    }
}
