/*
 * Code-behind for the screen-capture confirmation user control; the constructor only builds the
 * control from its paired XAML markup.
 */
using Avalonia.Markup.Xaml;
using Horizon.Client.ViewModels.Remote;

namespace Horizon.Client.Views.Remote;

public partial class ScreenCaptureConfirmView : Avalonia.Controls.UserControl
{
	public ScreenCaptureConfirmView()
	{
		this.InitializeComponent();
	}
}
