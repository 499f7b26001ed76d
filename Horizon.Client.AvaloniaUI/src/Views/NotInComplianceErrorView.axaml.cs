/*
 * Code-behind for a user control whose content is defined entirely in its XAML markup.
 */
using System.CodeDom.Compiler;
using System.Diagnostics.CodeAnalysis;
using Avalonia.Controls;
using Avalonia.Markup.Xaml;

namespace Horizon.Client.Views;

public partial class NotInComplianceErrorView : UserControl
{
    public NotInComplianceErrorView()
    {
        // Loads the XAML markup; without this call the control shows nothing.
        InitializeComponent();
    }

}
