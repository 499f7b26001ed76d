/*
 * WPF user control whose content comes entirely from its XAML markup.
 */
using System.Windows.Controls;

namespace EvteTo.ViewClient.Views
{
   public partial class ClientTypeView : UserControl
   {
      public ClientTypeView()
      {
         // Loads the markup; without this call the control shows nothing.
         InitializeComponent();
      }
   }
}
