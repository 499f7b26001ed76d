/*
 * WPF user control code-behind that adds nothing beyond loading its XAML layout at construction.
 */
using System.Windows.Controls;
using EvteTo.Horizon.Client.UI.ViewModels;

namespace EvteTo.Horizon.Client.UI.Views
{
    public partial class ConnectFailedView : UserControl
    {
        public ConnectFailedView()
        {
            InitializeComponent();
        }
    }
}
