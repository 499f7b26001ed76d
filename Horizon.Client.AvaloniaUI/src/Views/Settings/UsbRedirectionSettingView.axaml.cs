/*
 * Avalonia user control whose constructor only loads its layout from paired markup.
 */
using Avalonia.Controls;


namespace Horizon.Client.Views.Settings
{
    public partial class UsbRedirectionSettingView : UserControl
    {
        public UsbRedirectionSettingView()
        {
            InitializeComponent();
        }
    }
}
