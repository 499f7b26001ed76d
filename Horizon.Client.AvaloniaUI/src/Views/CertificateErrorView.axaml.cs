/*
 * Avalonia user control whose constructor only loads its XAML-defined layout.
 */
using Avalonia.Controls;
namespace Horizon.Client.Views
{
    public partial class CertificateErrorView : UserControl
    {
        public CertificateErrorView()
        {
            InitializeComponent();
        }
    }
}
