/*
 * Code-behind for WindowsPasswordChangeAuthView; the constructor only loads its XAML content.
 */
using System.Windows.Controls;

namespace EvteTo.Horizon.Client.UI.Views;

public partial class WindowsPasswordChangeAuthView : UserControl
{
    public WindowsPasswordChangeAuthView()
    {
        InitializeComponent();
    }
}
