using Avalonia;
using Avalonia.Headless;
using Avalonia.Themes.Fluent;
using Horizon.Client.Tests.Views;

[assembly: AvaloniaTestApplication(typeof(TestAppBuilder))]

namespace Horizon.Client.Tests.Views;

public class TestAppBuilder
{
    public static AppBuilder BuildAvaloniaApp() =>
        AppBuilder.Configure<Application>()
            .AfterSetup(builder => builder.Instance!.Styles.Add(new FluentTheme()))
            .UseHeadless(new AvaloniaHeadlessPlatformOptions());
}
