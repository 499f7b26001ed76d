using Avalonia;
using Avalonia.Data;
using Avalonia.Controls.Primitives;
using Avalonia.Platform;
using Avalonia.Controls;

namespace Horizon.Client.Views.Authentications;

/// <summary>
/// Markup bindings compile against SecurIdNextTokencodeAuthViewModel.
/// </summary>
public class SecurIdNextTokencodeAuthView
    : UserControl
{
    public SecurIdNextTokencodeAuthView()
    {
        this.InitializeComponent();
    }
    /// <summary>
    /// Passing false skips loading the markup, so the control gets no children.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Avalonia.Generators.NameGenerator.InitializeComponentCodeGenerator", "12.1.1.0")]
    [global::System.Diagnostics.CodeAnalysis.ExcludeFromCodeCoverageAttribute]
    public void InitializeComponent(bool loadXaml = true)
    {
        if (loadXaml)
        {
            global::Avalonia.Markup.Xaml.AvaloniaXamlLoader.Load(this);
        }
    }
}
