/*
 * Code-behind for this user control; its constructor only calls InitializeComponent, which builds
 * the control from its XAML markup.
 */
using Avalonia.Markup.Xaml;

namespace Horizon.Client.Views.OOBE;

public partial class OOBEDonePageView : Avalonia.Controls.UserControl
{
	public OOBEDonePageView()
	{
		this.InitializeComponent();
	}
}
