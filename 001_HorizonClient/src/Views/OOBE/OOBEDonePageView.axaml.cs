using Avalonia.Markup.Xaml;

namespace Horizon.Client.Views.OOBE;

public class OOBEDonePageView : Avalonia.Controls.UserControl
{
	public OOBEDonePageView()
	{
		// Loads the paired XAML; its text comes from static resources, so no DataContext is
		// needed.
		this.InitializeComponent();
	}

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
