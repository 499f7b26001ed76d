/*
 * Binds the printer redirection mode and the local printer list to the printer service. The mode
 * appears as localized text mapped to the enum through a fixed dictionary. Reading
 * PrinterRedirOption refreshes the cached option, which LocalPrinterList then uses to set each
 * printer's IsEnabled and IsSelected as it rebuilds from the service. In the selected-printers
 * mode, a property change on any listed printer writes the whole list back to the service.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using Horizon.Client.Assets;
using Horizon.Client.Contracts;
using Horizon.Client.Extensions;
using Horizon.Client.Models;
using Horizon.Client.SDK;
using ImTools;
using Microsoft.Extensions.Logging;
using Prism.Regions;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;

namespace Horizon.Client.ViewModels.Settings;

public partial class VIPSettingViewModel : NavigationViewModelBase
{
    private ILogger logger;
    private readonly IPrinterService printerService;
    /// <summary>
    /// Cached copy of the service's mode, written only by the PrinterRedirOption getter;
    /// LocalPrinterList and CollectionChanged read it.
    /// </summary>
    private HorizonPrinterRedirOption option;

    private ObservableCollection<IPrinterDeviceInfo> printerList;

    /// <summary>
    /// Keys are localized display strings; the setter indexes by them, so a value not among the
    /// keys throws KeyNotFoundException.
    /// </summary>
    private readonly Dictionary<string, HorizonPrinterRedirOption> printerRedirOptions = new()
    {
        { Resources.Printer_RO_AllPrinters, HorizonPrinterRedirOption.AllPrinters },
        { Resources.Printer_RO_OnlyDefaultPrinter, HorizonPrinterRedirOption.OnlyDefaultPrinter },
        { Resources.Printer_RO_OnlySelectedPrinters, HorizonPrinterRedirOption.OnlySelectedPrinters },
        { Resources.Printer_RO_NonePrinter, HorizonPrinterRedirOption.NonePrinter },
    };

    public string HelpUrl => "https://docs.renvivan.com/search?q=Printing%20From%20a%20Remote%20Desktop%20or%20Published%20Application";

    private ObservableCollection<string> printerRedirOptionTexts;

    /// <summary>
    /// Built once on first read from the dictionary keys.
    /// </summary>
    public ObservableCollection<string> PrinterRedirOptionTexts => printerRedirOptionTexts ?? (printerRedirOptionTexts = new ObservableCollection<string>(printerRedirOptions.Keys));

    public string PrinterRedirOption
    {
        get
        {
            // Reading also refreshes option, which the list getter depends on.
            option = printerService.HorizonPrinterRedirOption;
            // Reverse lookup by value; for example, a service mode of OnlyDefaultPrinter returns
            // the Printer_RO_OnlyDefaultPrinter text.
            return printerRedirOptions.ToList().FindFirst((o) => o.Value == option).Key;
        }
        set
        {
            // The setter does not touch option; raising PrinterRedirOption before LocalPrinterList
            // lets the re-read refresh option before the list is rebuilt.
            printerService.HorizonPrinterRedirOption = printerRedirOptions[value];
            RaisePropertyChanged(nameof(PrinterRedirOption));
            RaisePropertyChanged(nameof(LocalPrinterList));
        }
    }

    /// <summary>
    /// Rebuilt on every read: detaches old handlers, clears, then refills from the service with
    /// flags set for the current mode.
    /// </summary>
    public ObservableCollection<IPrinterDeviceInfo> LocalPrinterList
    {
        get
        {
            // Handlers are detached here because Clear raises a reset with no OldItems, so
            // CollectionChanged can't detach them.
            foreach (IPrinterDeviceInfo oldItem in printerList)
            {
                if (oldItem is PrinterDeviceInfo oldPrinter)
                    oldPrinter.PropertyChanged -= ChildOnPropertyChanged;
            }
            printerList.Clear();

            foreach (IPrinterDeviceInfo printerDeviceInfo in printerService.PrinterList)
            {
                // Checkboxes are editable only in the selected-printers mode, where each printer
                // keeps the selection the service reports; All selects every printer, None clears
                // all, Default selects only the default one.
                printerDeviceInfo.IsEnabled = (option == HorizonPrinterRedirOption.OnlySelectedPrinters);

                if (option == HorizonPrinterRedirOption.AllPrinters)
                    printerDeviceInfo.IsSelected = true;
                else if (option == HorizonPrinterRedirOption.NonePrinter)
                    printerDeviceInfo.IsSelected = false;
                else if (option == HorizonPrinterRedirOption.OnlyDefaultPrinter)
                    printerDeviceInfo.IsSelected = printerDeviceInfo.IsDefault;

                // Each Add raises CollectionChanged, which attaches ChildOnPropertyChanged only in
                // the selected-printers mode.
                printerList.Add(printerDeviceInfo);
            }

            return printerList;
        }
    }

    private void CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
    {
        if (option != HorizonPrinterRedirOption.OnlySelectedPrinters)
            return;

        if (e.NewItems != null)
        {
            foreach (var newItem in e.NewItems)
                (newItem as PrinterDeviceInfo).PropertyChanged += ChildOnPropertyChanged;
        }
        if (e.OldItems != null)
        {
            foreach (var oldItem in e.OldItems)
                (oldItem as PrinterDeviceInfo).PropertyChanged -= ChildOnPropertyChanged;
        }
    }

    /// <summary>
    /// Any property change on any attached printer sends the whole local list back to the service.
    /// </summary>
    private void ChildOnPropertyChanged(object sender, PropertyChangedEventArgs e)
    {
        printerService.PrinterList = printerList;
    }

    public override void OnNavigatedTo(NavigationContext navigationContext)
    {
        base.OnNavigatedTo(navigationContext);
        // Mode is raised before the list so the list getter sees the option the mode getter just
        // cached.
        RaisePropertyChanged(nameof(PrinterRedirOption));
        RaisePropertyChanged(nameof(LocalPrinterList));
    }

    public VIPSettingViewModel(IPrinterService printerService, ILoggerFactory loggerFactory)
    {
        this.printerService = printerService;

        // Seeded before CollectionChanged is subscribed, so these first items get no property
        // handler until the first LocalPrinterList read rebuilds the list.
        printerList = [];
        foreach (IPrinterDeviceInfo printerDeviceInfo in printerService.PrinterList)
        {
            printerList.Add(printerDeviceInfo);
        }
        printerList.CollectionChanged += CollectionChanged;

        logger = loggerFactory.GetLogger<VIPSettingViewModel>();
    }
}
