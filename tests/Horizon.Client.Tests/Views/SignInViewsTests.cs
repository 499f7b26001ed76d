/*
 * Two headless tests build real view models and views by hand, without a container, over a real
 * preference store in a fresh temporary directory. They check what user input reaches the server
 * fake and the preference. The password test types with simulated keyboard input so that focus and
 * key handling take part. The Teams page test adds a Fluent theme for its own run only.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Headless;
using Avalonia.Headless.XUnit;
using Avalonia.Input;
using Avalonia.LogicalTree;
using Avalonia.Themes.Fluent;
using Avalonia.Threading;
using Horizon.Client.Contracts;
using Horizon.Client.Platforms.Linux.Preferences;
using Horizon.Client.SDK;
using Horizon.Client.SDK.Extensions;
using Horizon.Client.Services;
using Horizon.Client.ViewModels.Authentications;
using Horizon.Client.ViewModels.OOBE;
using Horizon.Client.Views.Authentications;
using Horizon.Client.Views.OOBE;
using Microsoft.Extensions.Logging.Abstractions;
using Prism.Events;
using Prism.Regions;
using Xunit;

namespace Horizon.Client.Tests.Views;

public class SignInViewsTests
{
    /// <summary>
    /// Each call makes a new temporary subdirectory, so no test reads preferences another one
    /// wrote.
    /// </summary>
    private static Preference NewPreference() =>
        new(Directory.CreateTempSubdirectory("horizon-views-").FullName, NullLoggerFactory.Instance);

    [AvaloniaFact]
    public void PasswordSignInSubmitsWhatTheUserTypedWithTheServersDomain()
    {
        var server = Fake<IServer>.Create();
        var authentication = Fake<IHorizonAuthentication>.Create(("Domains", new List<string> { "CORP" }));
        var viewModel = new WindowsPasswordAuthViewModel(null!, new AntiKeyLoggerService(), new EventAggregator(),
            new GroupPolicies(), NewPreference(), new SavePasswordService());
        // Called directly with the parameters navigation would pass, as no region manager is
        // involved.
        viewModel.OnNavigatedTo(new NavigationContext(null!, new Uri("WindowsPasswordAuthView", UriKind.Relative),
            new NavigationParameters { { "Server", server }, { "Authentication", authentication } }));

        var view = new WindowsPasswordAuthView { DataContext = viewModel };
        var window = new Window { Content = view };
        window.Show();
        var boxes = view.GetLogicalDescendants().OfType<TextBox>().ToList();
        var domains = view.GetLogicalDescendants().OfType<ComboBox>().Single();
        var login = view.GetLogicalDescendants().OfType<Button>().Single(b => b.IsDefault);

        // With one domain on offer, that domain is preselected.
        Assert.Equal("CORP", domains.SelectedItem);
        Assert.False(login.IsEffectivelyEnabled);

        // Typed a key at a time: the user box keeps the focus the screen gave it.
        Dispatcher.UIThread.RunJobs();
        // The user box must already have focus, since the text input that follows goes to
        // whichever element has it.
        Assert.True(boxes[0].IsFocused);
        foreach (var key in "alice")
        {
            window.KeyTextInput(key.ToString());
        }
        boxes[1].Focus();
        window.KeyTextInput("secret");
        Dispatcher.UIThread.RunJobs();
        Assert.Equal("alice", viewModel.Username);
        // Password is a SecureString, read back as text for the comparison.
        Assert.Equal("secret", viewModel.Password.ToPlainString());
        Assert.True(login.IsEffectivelyEnabled);

        boxes[1].Focus();
        // Enter in the password box submits, like the default button.
        window.KeyPress(Key.Enter, RawInputModifiers.None, PhysicalKey.Enter, null);

        // Methods leaves out property reads and writes, so this proves the submit is the only
        // method called; the Fake recorded the password as text at the time of the call.
        var call = Assert.Single(Fake<IServer>.Of(server).Methods);
        Assert.Equal(nameof(IServer.SubmitWindowsPassword), call.Name);
        Assert.Equal(["alice", "secret", "CORP"], call.Args);
        // The password box is emptied after submitting.
        Assert.Equal(string.Empty, boxes[1].Text);
        window.Close();
    }

    [AvaloniaFact]
    public void TeamsPageSwitchWritesTheScreenSharingPreference()
    {
        // The switch's template comes from a theme.
        var fluent = new FluentTheme();
        // Removed in finally so the theme is gone even if an assertion fails.
        Application.Current!.Styles.Add(fluent);
        try
        {
            var preference = NewPreference();
            var viewModel = new OOBEMsTeamsPageViewModel(preference, NullLoggerFactory.Instance);
            var view = new OOBEMsTeamsPageView { DataContext = viewModel };
            var window = new Window { Content = view };
            window.Show();
            var toggle = view.GetLogicalDescendants().OfType<ToggleSwitch>().Single();

            Assert.False(toggle.IsChecked);
            toggle.IsChecked = true;
            // Setting the switch writes through its binding to the preference at once.
            Assert.True(preference.WebrtcSharingAllowed);
            window.Close();
        }
        finally
        {
            Application.Current.Styles.Remove(fluent);
        }
    }
}
