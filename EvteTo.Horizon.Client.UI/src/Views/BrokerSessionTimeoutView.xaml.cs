/*
 * A ModernWpf content dialog whose constructor only builds the dialog from its XAML through
 * InitializeComponent.
 */
using System.Windows.Controls;
using ModernWpf.Controls;
using EvteTo.Horizon.Client.UI.ViewModels;

namespace EvteTo.Horizon.Client.UI.Views
{
    public partial class BrokerSessionTimeoutView : ContentDialog
    {
        public BrokerSessionTimeoutView()
        {
            InitializeComponent();
        }
    }
}
