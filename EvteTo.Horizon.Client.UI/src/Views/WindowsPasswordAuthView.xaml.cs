/*
 * Code-behind for WindowsPasswordAuthView; the constructor only loads its XAML content.
 */
using System.Windows.Controls;

namespace EvteTo.Horizon.Client.UI.Views;

public partial class WindowsPasswordAuthView : UserControl
{
    public WindowsPasswordAuthView()
    {
        InitializeComponent();
    }
}
