using Avalonia.Controls;

namespace Horizon.Client.Views.Authentications
{
    /// <summary>
    /// Provides a user interface for authenticating with Windows credentials.
    /// </summary>
    public partial class WindowsPasswordAuthView : UserControl
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="WindowsPasswordAuthView"/> class.
        /// </summary>
        public WindowsPasswordAuthView()
        {
            // Loads the paired XAML markup; the controls and their bindings exist only after this
            // call.
            InitializeComponent();
        }

    }
}
