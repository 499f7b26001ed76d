using System.CodeDom.Compiler;
using Avalonia.Controls;
using Avalonia.Markup.Xaml;

namespace Horizon.Client.Views.Settings;

public class SecuritySettingView : UserControl
{
    [GeneratedCode("Avalonia.Generators.NameGenerator.InitializeComponentCodeGenerator", "12.1.1.0")]
    internal ToggleSwitch KeyloggerBlockingToggle;

    public SecuritySettingView()
    {
        InitializeComponent();
    }

    [GeneratedCode("Avalonia.Generators.NameGenerator.InitializeComponentCodeGenerator", "12.1.1.0")]
    [System.Diagnostics.CodeAnalysis.ExcludeFromCodeCoverage]
    public void InitializeComponent(bool loadXaml = true)
    {
        if (loadXaml)
        {
            AvaloniaXamlLoader.Load(this);
        }

        var nameScope = this.FindNameScope();
        KeyloggerBlockingToggle = nameScope?.Find<ToggleSwitch>("KeyloggerBlockingToggle");
    }
}
