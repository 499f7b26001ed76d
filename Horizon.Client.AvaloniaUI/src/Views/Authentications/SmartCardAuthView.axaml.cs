using Avalonia.Controls;

namespace Horizon.Client.Views.Authentications
{
    /// <summary>
    /// UserControl for Smart Card Auth feature
    /// </summary>
    public partial class SmartCardAuthView:UserControl
    {
        /// <summary>
        /// Class Constructor
        /// </summary>
        public SmartCardAuthView()
        {
            // Loads the paired .axaml markup; without it the view shows nothing.
            InitializeComponent();
        }
    }
}
