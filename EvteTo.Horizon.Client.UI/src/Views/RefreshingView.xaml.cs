/*
 * Code-behind for RefreshingView whose constructor only loads its XAML markup.
 */
using System.Windows.Controls;

namespace EvteTo.Horizon.Client.UI.Views;

public partial class RefreshingView : UserControl
{
    public RefreshingView()
    {
        InitializeComponent();
    }
}
