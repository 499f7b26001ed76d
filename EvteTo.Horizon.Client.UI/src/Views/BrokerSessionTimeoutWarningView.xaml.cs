/*
 * Content dialog code-behind with no logic beyond InitializeComponent, which builds the dialog
 * from its XAML markup.
 */
using System.Windows.Controls;
using ModernWpf.Controls;
using EvteTo.Horizon.Client.UI.ViewModels;

namespace EvteTo.Horizon.Client.UI.Views
{
    public partial class BrokerSessionTimeoutWarningView : ContentDialog
    {
        public BrokerSessionTimeoutWarningView()
        {
            InitializeComponent();
        }
    }
}
