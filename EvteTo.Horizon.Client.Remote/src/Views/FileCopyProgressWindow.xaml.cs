/*
 * Code-behind for a ModernWindow whose constructor just loads its XAML layout; any progress
 * display comes from the markup and its bindings.
 */
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Controls.Primitives;
using EvteTo.Horizon.Client.Controls;
using EvteTo.Horizon.Client.Remote.Resources;

namespace EvteTo.Horizon.Client.Remote.Views
{
    /// <summary>
    /// Interaction logic for FileCopyProgressWindow.xaml
    /// </summary>
    public partial class FileCopyProgressWindow : ModernWindow
    {
        #region Constructor
        public FileCopyProgressWindow()
        {
            // Creates the controls declared in the XAML and wires any events named there.
            InitializeComponent();
        }



        #endregion
    }
}
