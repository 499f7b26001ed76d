using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Media;
using Microsoft.Extensions.Logging;
using Microsoft.Win32;
using Prism.Commands;
using Prism.Mvvm;
using Prism.Regions;
using Prism.Services.Dialogs;
using EvteTo.Horizon.Client.Contracts;
using EvteTo.Horizon.Client.Controls.Extensions;
using EvteTo.Horizon.Client.UI.Contracts;

namespace EvteTo.Horizon.Client.UI.ViewModels;

public class AboutViewModel : SettingsViewModelBase, INavigationAware, IDialogAware
{
    private readonly IApplication app;
    private readonly IApplicationResources applicationResources;
    private readonly IApplicationCommands applicationCommands;
    private readonly IClientService clientService;
    private readonly ILogger? logger;
    private readonly ILauncherService launcherService;
    private readonly IFileService fileService;
    private readonly IRegistryService regService;
    private readonly ISystemEnvironment systemEnvironment;
    private DelegateCommand? goBackCommand;
    private DelegateCommand? collectSupportDataCommand;
    private IRegionNavigationJournal? journal;
    private string? hostName;
    private string? hostOSVersion;
    private string? copyrightPart1;
    private string? supportText;
    private bool dialogMode;
    public event Action<IDialogResult>? RequestClose;

    public bool DialogMode
    {
        get => dialogMode;
        set => SetProperty(ref dialogMode, value);
    }

    /// <summary>
    /// Supplies a single About entry with a localized title and an icon geometry looked up from
    /// application resources.
    /// </summary>
    protected override ObservableCollection<SettingItem> CreateSettingItems()
    {
        var aboutItem = new SettingItem(SettingType.About, null)
        {
            Title = Properties.Resources.AboutHorizonClient_Text,
            Image = applicationResources.Lookup<Geometry>("InfoIcon/2px"),
        };

        return [aboutItem];
    }

    public string? MarketVersion => clientService.MarketVersion;

    public string? ProductBuild => clientService.ProductBuild;

    public string LogFile => app.LogFile;

    /// <summary>
    /// Cached with ??=, so a null host name is queried again on every read.
    /// </summary>
    public string? HostName => hostName ??= systemEnvironment.HostName;

    public string? HostOSVersion
    {
        get
        {
            // After the first build the cached string holds at least a space and a version, so
            // later reads return it unchanged.
            if (string.IsNullOrEmpty(hostOSVersion))
            {
                var ver = systemEnvironment.OSVersion;
                // Fills in the revision only when the OS reports 0 and the registry read succeeds.
                // For example, 10.0.19045.0 with a UBR of 3803 becomes 10.0.19045.3803.
                if (ver.Revision == 0 && regService.GetKeyValue<int>(RegistryHive.LocalMachine,
                    @"Software\Microsoft\Windows NT\CurrentVersion", RegistryView.Default, "UBR", out var ubr))
                {
                    ver = new Version(ver.Major, ver.Minor, ver.Build, ubr);
                }

                // A null caption leaves a leading space before the version.
                hostOSVersion = $"{systemEnvironment.OSCaption ?? string.Empty} {ver}";
            }

            return hostOSVersion;
        }
    }

    public string? SupportText => supportText;

    /// <summary>
    /// The support text is read once in the constructor, so this value does not change during the
    /// instance's lifetime.
    /// </summary>
    public bool IsSupportInfomationVisible => !string.IsNullOrEmpty(SupportText);

    public string? CopyrightPart1 => copyrightPart1 ??= string.Format(Properties.Resources.CopyrightPart1_Format_Text, clientService.CopyrightYears);

    public string PatentUri => "https://www.vendor.example/patent-information/";

    public string LegalCenterUri => "https://www.vendor.example/legal-center/";

    public DelegateCommand GoBackCommand => goBackCommand ??= new DelegateCommand(() =>
    {
        // Requires OnNavigatedTo to have run first, since that is the only place the journal is
        // assigned.
        journal!.GoBack();
    });

    public DelegateCommand CollectSupportDataCommand => collectSupportDataCommand ??= new DelegateCommand(() =>
    {
        // The script is looked for in a DCT folder under the application base directory.
        var supportPath = Path.Combine(AppDomain.CurrentDomain.SetupInformation.ApplicationBase, "DCT", "support.bat");

        if (fileService.FileExists(supportPath))
        {
            // The script is launched only if the file exists; otherwise the path is logged as an
            // error and nothing runs.
            launcherService.Launch(supportPath);
        }
        else
        {
            logger?.LogError($"{"File does not exist: "}{supportPath}");
        }
    });

    public IApplicationCommands ApplicationCommands => applicationCommands;

    public string Title => Properties.Resources.ApplicationName;

    public override string? RegionName { get; }

    /// <summary>
    /// Returning true lets Prism reuse this existing instance for every navigation request to the
    /// view.
    /// </summary>
    public bool IsNavigationTarget(NavigationContext navigationContext) => true;

    public void OnNavigatedFrom(NavigationContext navigationContext)
    {
    }

    public void OnNavigatedTo(NavigationContext navigationContext)
    {
        // ??= keeps the first journal, so repeated navigations don't replace it.
        journal ??= navigationContext.NavigationService.Journal;
        SelectedItem = SettingItems.First();
    }

    public bool CanCloseDialog() => true;

    public void OnDialogClosed()
    {
        DialogMode = false;
    }

    public void OnDialogOpened(IDialogParameters parameters)
    {
        // Set before selecting the item, so bindings that depend on dialog mode update as the
        // dialog opens.
        DialogMode = true;
        SelectedItem = SettingItems.First();
    }

    public AboutViewModel(IApplication app,
        IClientService clientService,
        IApplicationResources applicationResources,
        ISupportInformation supportInformation,
        IApplicationCommands applicationCommands,
        IRegionManager regionManager,
        IFileService fileService,
        ILauncherService launcherService,
        IRegistryService regService,
        ISystemEnvironment systemEnvironment) : base(regionManager, app.GetLogger<AboutViewModel>())
    {
        this.app = app;
        this.logger = app.GetLogger<AboutViewModel>();
        this.clientService = clientService;
        // The support text is captured only here; later changes in the support information are not
        // seen.
        this.supportText = supportInformation.SupportText;
        this.applicationCommands = applicationCommands;
        this.applicationResources = applicationResources;
        this.fileService = fileService;
        this.launcherService = launcherService;
        this.regService = regService;
        this.systemEnvironment = systemEnvironment;
    }
}
