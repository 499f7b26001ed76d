/*
 * Code-behind for a user control whose constructor only loads its XAML markup.
 */
using System.Windows.Controls;

namespace EvteTo.Horizon.Client.UI.Views
{
    public partial class CreateOrEditEntitlementFolderView : UserControl
    {
        public CreateOrEditEntitlementFolderView()
        {
            InitializeComponent();
        }
    }
}
