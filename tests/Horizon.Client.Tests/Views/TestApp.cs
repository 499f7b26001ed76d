using Avalonia;
using Avalonia.Headless;
using Avalonia.Themes.Fluent;

[assembly: AvaloniaTestApplication(typeof(Horizon.Client.Tests.Views.TestAppBuilder))]

namespace Horizon.Client.Tests.Views;

public class TestAppBuilder
{
    public static AppBuilder BuildAvaloniaApp() =>
        AppBuilder.Configure<Application>()
            .AfterSetup(builder => builder.Instance!.Styles.Add(new FluentTheme()))
            .UseHeadless(new AvaloniaHeadlessPlatformOptions());
}
