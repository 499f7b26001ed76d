/*
 * Code-behind for a ModernWindow whose constructor only loads its XAML layout.
 */
using EvteTo.Horizon.Client.Controls;

namespace EvteTo.Horizon.Client.Remote.Views
{
    /// <summary>
    /// Interaction logic for GeolocationSharingPromptWindow.xaml
    /// </summary>
    public partial class GeolocationSharingPromptWindow : ModernWindow
    {
        #region Constructor

        public GeolocationSharingPromptWindow()
        {
            // Builds the element tree declared in the markup.
            InitializeComponent();
        }

        #endregion
    }
}
