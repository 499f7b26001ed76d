/*
 * Code-behind for a ModernWindow that only loads its XAML layout; any text, buttons and bindings
 * come from the markup.
 */
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Controls.Primitives;
using EvteTo.Horizon.Client.Controls;
using EvteTo.Horizon.Client.Remote.Resources;

namespace EvteTo.Horizon.Client.Remote.Views
{
    /// <summary>
    /// Interaction logic for FileCopyErrorWindow.xaml
    /// </summary>
    public partial class FileCopyErrorWindow : ModernWindow
    {
        #region Constructor

        public FileCopyErrorWindow()
        {
            // Must run before any named element is accessed.
            InitializeComponent();
        }

        #endregion
    }
}
