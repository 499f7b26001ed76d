/*
 * A WPF user control whose constructor just loads its XAML-declared layout.
 */
using System.Windows.Controls;

namespace EvteTo.Horizon.Client.UI.Views
{
    public partial class CertificateErrorView : UserControl
    {
        public CertificateErrorView()
        {
            InitializeComponent();
        }
    }
}
