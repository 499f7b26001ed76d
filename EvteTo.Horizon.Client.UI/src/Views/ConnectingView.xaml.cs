/*
 * Code-behind for a user control whose constructor only loads its XAML markup.
 */
#nullable enable
using System.Windows.Controls;

namespace EvteTo.Horizon.Client.UI.Views
{
    public partial class ConnectingView : UserControl
    {
        public ConnectingView()
        {
            InitializeComponent();
        }
    }
}
