/*
 * Points the headless test runner at BuildAvaloniaApp, which runs a plain Application on the
 * headless platform.
 */
using Avalonia;
using Avalonia.Headless;

[assembly: AvaloniaTestApplication(typeof(Horizon.Client.Tests.Views.TestAppBuilder))]

namespace Horizon.Client.Tests.Views;

public class TestAppBuilder
{
    public static AppBuilder BuildAvaloniaApp() =>
        AppBuilder.Configure<Application>().UseHeadless(new AvaloniaHeadlessPlatformOptions());
}
