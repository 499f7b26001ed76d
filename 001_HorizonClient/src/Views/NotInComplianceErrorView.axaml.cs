using System.CodeDom.Compiler;
using System.Diagnostics.CodeAnalysis;
using Avalonia.Controls;
using Avalonia.Markup.Xaml;

namespace Horizon.Client.Views;

public class NotInComplianceErrorView : UserControl
{
    public NotInComplianceErrorView()
    {
        InitializeComponent();
    }

    [ExcludeFromCodeCoverage]
    [GeneratedCode("Avalonia.Generators.NameGenerator.InitializeComponentCodeGenerator", "12.1.1.0")]
    public void InitializeComponent(bool loadXaml = true)
    {
        if (loadXaml) AvaloniaXamlLoader.Load(this);
    }

}
