using CommunityToolkit.Mvvm.Input;
using Prism.Regions;
using Horizon.Client.Assets;
using Horizon.Client.Contracts;
using Horizon.Client.SDK;
using Horizon.Client.UI;

namespace Horizon.Client.ViewModels.Settings;

public partial class AboutViewModel : ViewModelBase, INavigationAware
{
    private readonly ISupportDataService supportDataService;
    private readonly IUriLauncherService uriLauncherService;
    private readonly IHelpService helpService;
    private readonly ISupportInformation supportInformation;
    private string copyrightPart1;
    private string marketVersion;
    private string productBuild;
    /// <summary>
    /// Starts true so the collect button works when the page opens; it is also what the generated
    /// command's CanExecute reads.
    /// </summary>
    private bool isCollectDataEnabled = true;

    public AboutViewModel(
        ISupportDataService supportDataService,
        IUriLauncherService uriLauncherService,
        IHelpService helpService,
        ISupportInformation supportInformation)
    {
        this.supportDataService = supportDataService;
        this.uriLauncherService = uriLauncherService;
        this.helpService = helpService;
        this.supportInformation = supportInformation;
    }

    /// <summary>
    /// The ??= builds the string once, so later reads return the cached text and ignore any later
    /// change in the platform values.
    /// </summary>
    public string MarketVersion =>
        marketVersion ??= string.Format(Resources.VersionLabel_Format_Text, HorizonPlatform.MarketVersion);

    /// <summary>
    /// Product version and build number are joined first; for example, 8.1 and 123 give "8.1
    /// (123)", which is then placed into the resource format.
    /// </summary>
    public string ProductBuild =>
        productBuild ??= string.Format(Resources.BuildLabel_Format_Text, HorizonPlatform.ProductVersion + " (" + HorizonPlatform.BuildNumber + ")");

    public string CopyrightPart1 =>
        copyrightPart1 ??= string.Format(Resources.CopyrightPart1_Format_Text, HorizonPlatform.CopyrightYears);

    public string SupportText => supportInformation.SupportText;
    public bool IsCollectSupportDataButtonEnable
    {
        get { return isCollectDataEnabled; }
        set
        {
            SetProperty(ref isCollectDataEnabled, value);
        }
    }

     [RelayCommand(CanExecute = nameof(IsCollectSupportDataButtonEnable))]
    private async Task CollectSupportData()
    {
        // Clearing the flag does not by itself re-query CanExecute, so NotifyCanExecuteChanged is
        // raised before awaiting; a second click cannot then start an overlapping collection.
        IsCollectSupportDataButtonEnable = false;
        CollectSupportDataCommand.NotifyCanExecuteChanged();
        try
        {
            // CollectLogs runs on a thread-pool thread so the UI thread stays responsive while
            // logs are gathered.
            await Task.Run(()=>
            {
                supportDataService.CollectLogs();
            });
        }
        finally
        {
            // Runs after success or an exception, so a failed collection still re-enables the
            // button; the exception then leaves the command.
            IsCollectSupportDataButtonEnable = true;
            CollectSupportDataCommand.NotifyCanExecuteChanged();
        }
    }

    [RelayCommand]
    private void NeedHelp()
    {
        helpService.OpenHelp();
    }

    [RelayCommand]
    private void PatentLinks()
    {
        uriLauncherService.Launch(new Uri("https://static.vendor.example/uploads/patent-marking-public-website.pdf"), true);
    }

    [RelayCommand]
    private void BetaLicenseAgreement()
    {
        uriLauncherService.Launch(new Uri(Resources.CopyrightPart3_BetaLicenseUrl), true);
    }

    [RelayCommand]
    private void LegalCenter()
    {
         uriLauncherService.Launch(new Uri(Resources.CopyrightPart3_LegalCenterUrl), true);
    }

    /// <summary>
    /// Returning true tells Prism to reuse this existing instance instead of creating a new view
    /// model on each navigation.
    /// </summary>
    public bool IsNavigationTarget(NavigationContext navigationContext)
    {
        return true;
    }

    public void OnNavigatedFrom(NavigationContext navigationContext)
    {
    }

    public void OnNavigatedTo(NavigationContext navigationContext)
    {
    }
}
