using Avalonia.Markup.Xaml;
using Horizon.Client.ViewModels;

namespace Horizon.Client.Views.Remote;

public class ScreenCaptureConfirmView : Avalonia.Controls.UserControl
{
	public ScreenCaptureConfirmView()
	{
		// Loads the paired XAML, whose compiled bindings require a ScreenCaptureConfirmViewModel
		// DataContext.
		this.InitializeComponent();
	}

	/// <summary>
	/// With loadXaml false, nothing is loaded.
	/// </summary>
	[global::System.CodeDom.Compiler.GeneratedCode("Avalonia.Generators.NameGenerator.InitializeComponentCodeGenerator", "12.1.1.0")]
	[global::System.Diagnostics.CodeAnalysis.ExcludeFromCodeCoverage]
	public void InitializeComponent([global::System.Diagnostics.CodeAnalysis.DoesNotReturnIf(false)] bool loadXaml = true)
	{
		if (loadXaml)
		{
			global::Avalonia.Markup.Xaml.AvaloniaXamlLoader.Load(this);
		}
	}
}
