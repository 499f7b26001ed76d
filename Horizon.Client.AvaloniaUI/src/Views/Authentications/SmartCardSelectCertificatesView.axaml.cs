/*
 * Code-behind for an Avalonia user control that only loads its markup-defined layout.
 */
using Avalonia.Controls;

namespace Horizon.Client.Views.Authentications;

public partial class SmartCardSelectCertificatesView : UserControl
{
    public SmartCardSelectCertificatesView()
    {
        InitializeComponent();
    }
}
