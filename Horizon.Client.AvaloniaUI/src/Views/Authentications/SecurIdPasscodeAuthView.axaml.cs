/*
 * Code-behind for a user control whose constructor only loads its XAML-declared layout, adding no
 * behavior of its own.
 */
using System.Diagnostics.CodeAnalysis;
using Avalonia.Automation;
using Avalonia.Controls;
using Horizon.Client.Assets;
using Horizon.Client.Controls;
using Horizon.Client.Extensions;
using Horizon.Client.Markups;
using Horizon.Client.SDK;

namespace Horizon.Client.Views.Authentications
{
    public partial class SecurIdPasscodeAuthView : UserControl
    {
        public SecurIdPasscodeAuthView()
        {
            // Builds the control tree from the paired XAML; named child controls are null before
            // this call.
            InitializeComponent();
        }
    }
}
