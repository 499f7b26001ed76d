/*
 * Shows settings and About views headlessly, or drives their view models directly, with fake
 * services, and checks that each control both reads from and writes back to its backing preference
 * or client. View tests add a theme before Show so that templated controls produce their parts.
 * Controls are located by their text or resource strings, and the tests then change them the way a
 * user would.
 */
using Avalonia.Controls;
using Avalonia.Headless.XUnit;
using Avalonia.LogicalTree;
using Avalonia.Threading;
using Horizon.Client.Assets;
using Horizon.Client.Contracts;
using Horizon.Client.Models.Services;
using Horizon.Client.SDK;
using Horizon.Client.ViewModels.Settings;
using Horizon.Client.Views.Settings;
using Microsoft.Extensions.Localization;
using Microsoft.Extensions.Logging.Abstractions;
using Prism.Regions;
using Xunit;
using static Horizon.Client.Tests.Ui;

namespace Horizon.Client.Tests.Views;

public class SettingsViewsTests
{
    [AvaloniaFact]
    public void AboutViewShowsSupportTextAndOpensLegalCenter()
    {
        AddTheme();
        // The support text comes from a real temporary file, because SupportInformation reads it
        // through SupportTextFile.
        var file = Path.GetTempFileName();
        File.WriteAllText(file, "Call the help desk on 1234");
        var launcher = new RecordingUriLauncher();
        var viewModel = new AboutViewModel(Fake<ISupportDataService>.Create(), launcher,
            Fake<IHelpService>.Create(), new SupportInformation(NullLogger.Instance) { SupportTextFile = file });

        var view = Show(new AboutView { DataContext = viewModel });

        Assert.Contains(view.GetLogicalDescendants().OfType<TextBox>(), box => box.Text == "Call the help desk on 1234");
        // The legal-center link is located by its localized content, so the test follows whatever
        // that resource string currently contains.
        var legalCenter = view.GetLogicalDescendants().OfType<HyperlinkButton>().Single(button => Equals(button.Content, Resources.LegalCenterButton_Text));
        legalCenter.Command!.Execute(legalCenter.CommandParameter);
        // The recording launcher must have captured exactly one URI, the one from the legal-center
        // resource.
        Assert.Equal(new Uri(Resources.CopyrightPart3_LegalCenterUrl), launcher.Launched.Single());
        File.Delete(file);
    }

    [AvaloniaFact]
    public void VipSettingViewListsPrintersAndWritesBackASelection()
    {
        AddTheme();
        var client = Fake<IHorizonClient>.Create();
        // With only selected printers enabled and two devices listed, the printer checkboxes are
        // expected to be enabled.
        client.PrinterRedirOption = HorizonPrinterRedirOption.OnlySelectedPrinters;
        client.PrinterDeviceList = [new HorizonPrinterDeviceInfo { Name = "Office", IsDefault = true }, new HorizonPrinterDeviceInfo { Name = "Lab" }];
        var viewModel = new VIPSettingViewModel(new PrinterService(client), NullLoggerFactory.Instance);

        var view = Show(new VIPSettingView { DataContext = viewModel });
        // Navigation happens after Show, and the dispatcher jobs run before the asserts so that
        // the work navigation starts can reach the displayed controls.
        viewModel.OnNavigatedTo(null!);
        Dispatcher.UIThread.RunJobs();

        Assert.Equal(Resources.Printer_RO_OnlySelectedPrinters, view.GetLogicalDescendants().OfType<ComboBox>().Single().SelectedItem);
        // The Lab checkbox is found as the one whose enclosing Grid also contains a TextBlock
        // reading Lab, which tells it apart from the Office row.
        var lab = view.GetLogicalDescendants().OfType<CheckBox>().Single(box => box.FindLogicalAncestorOfType<Grid>()!
            .GetLogicalDescendants().OfType<TextBlock>().Any(text => text.Text == "Lab"));
        Assert.True(lab.IsEnabled);
        lab.IsChecked = true;
        // Checking the box must reach the fake client's device list through PrinterService,
        // setting IsSelected on that entry.
        Assert.True(client.PrinterDeviceList.Single(printer => printer.Name == "Lab").IsSelected);
    }

    [AvaloniaFact]
    public void BlastSettingViewTurnsOffH264ThroughItsToggle()
    {
        AddTheme();
        var client = Fake<IHorizonClient>.Create();
        var preference = Fake<IPreference>.Create();
        // Both preferences start as true, so the H.264 toggle is shown on before the test turns it
        // off.
        preference.BlastAllowBlastCodec = true;
        preference.BlastAllowH264 = true;
        var viewModel = new BlastSettingViewModel(preference, Fake<IGroupPolicies>.Create(), client,
            Fake<IArmOsDisabledFeatures>.Create());

        var view = Show(new BlastSettingView { DataContext = viewModel });

        var h264 = view.GetLogicalDescendants().OfType<ToggleSwitch>()
            .Single(toggle => Markups.AutomationHelper.GetCardHeader(toggle) == Resources.BlastAllowH264_Text);
        Assert.True(h264.IsChecked);
        h264.IsChecked = false;
        Assert.False(preference.BlastAllowH264);
    }

    [AvaloniaFact]
    public void SecurityAdvancedSaveStoresTheUsersTlsRangeButNotThePolicyCipherString()
    {
        var preference = Fake<IPreference>.Create();
        var viewModel = new SecurityAdvancedSettingViewModel(preference,
            Fake<IGroupPolicies>.Create(("CipherString", "ECDHE-RSA-AES256-GCM-SHA384")), Fake<IStringLocalizer>.Create());
        viewModel.OnNavigatedTo(null!);

        viewModel.TlsFromVersion = HorizonTlsVersion.TlsV13;
        viewModel.SaveCommand.Execute(null);

        Assert.Equal(HorizonTlsVersion.TlsV13, preference.TlsVerRange?.MinVer);
        // Saving stores the user's TLS minimum version, but the cipher string that came from
        // policy is not written into the preference.
        Assert.Null(preference.CipherString);
    }

    [AvaloniaFact]
    public void StorageSharingPageOpensWhenPolicyRemovesBothEntries()
    {
        var viewModel = new StorageSharingSettingViewModel(
            Fake<IGroupPolicies>.Create(("DisableClientDriveRedirection", true), ("DisableSDR", true)), Fake<IPreference>.Create(),
            NullLoggerFactory.Instance, Fake<INavigationService>.Create(), Fake<IViewsService>.Create());

        viewModel.OnNavigatedTo(new NavigationContext(null!, null!, new NavigationParameters()));

        // With no entries left, nothing can be selected, so SelectedItem stays null rather than
        // throwing.
        Assert.Empty(viewModel.SettingItems);
        Assert.Null(viewModel.SelectedItem);
    }

    /// <summary>
    /// Records every URI passed to it instead of opening one; the unescape argument is ignored.
    /// </summary>
    private class RecordingUriLauncher : IUriLauncherService
    {
        public List<Uri> Launched { get; } = [];

        public void Launch(Uri uri, bool unescape = true) => Launched.Add(uri);
    }
}
