/*
 * Lets the user choose how printers are redirected and, under the specific option, which local
 * printers to use. The option and the printers live in the printer service. The option getter
 * caches the value, and the list getter rebuilds one observable collection from the service using
 * that cached value. Under the specific option, toggling a printer writes the whole list back to
 * the service.
 */
using EvteTo.Horizon.Client.Contracts;
using EvteTo.Horizon.Client.Models;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;

namespace EvteTo.Horizon.Client.UI.ViewModels.Settings;

public class VIPSettingViewModel : ServerSettingViewModelBase
{
    private IPrinterService printerService;
    private PrinterRedirectionOption option;

    private ObservableCollection<IPrinterDeviceInfo> printerList;

    public PrinterRedirectionOption PrinterRedirOption
    {
        get
        {
            // This read is the only place the cached option is refreshed, so LocalPrinterList
            // depends on it being read first; the setter raises the two names in that order.
            option = printerService.PrinterRedirOption;
            return option;
        }
        set
        {
            printerService.PrinterRedirOption = value;
            RaisePropertyChanged("PrinterRedirOption");
            RaisePropertyChanged("LocalPrinterList");
        }
    }

    public ObservableCollection<IPrinterDeviceInfo> LocalPrinterList
    {
        get
        {
            // Handlers are removed item by item before Clear, because Clear raises a reset whose
            // OldItems is null, so CollectionChanged would detach nothing.
            foreach (var oldItem in printerList)
            {
                (oldItem as PrinterDeviceInfo)!.PropertyChanged -= ChildOnPropertyChanged;
            }
            printerList.Clear();
            foreach (IPrinterDeviceInfo printerInfo in printerService.PrinterList)
            {
                // Only UseSpecific leaves the checkboxes editable, and it keeps each printer's
                // IsSelected as the service gave it.
                printerInfo.IsEnabled = (option == PrinterRedirectionOption.UseSpecific);

                if (option == PrinterRedirectionOption.UseApp)
                {
                    printerInfo.IsSelected = true;
                }
                else if (option == PrinterRedirectionOption.DisableAll)
                {
                    printerInfo.IsSelected = false;
                }
                else if (option == PrinterRedirectionOption.UseAllLocal)
                {
                    printerInfo.IsSelected = printerInfo.IsDefault;
                }
                printerList.Add(printerInfo);
            }
            return printerList;
        }
    }

    private void CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
    {
        // Items added under any other option are not hooked, so changes to them are not written
        // back.
        if (option != PrinterRedirectionOption.UseSpecific)
        {
            return;
        }
        if(e.NewItems != null)
        {
            foreach (var newItem in e.NewItems)
            {
                (newItem as PrinterDeviceInfo)!.PropertyChanged += ChildOnPropertyChanged;
            }
        }

        if(e.OldItems != null)
        {
            foreach (var oldItem in e.OldItems)
            {
                (oldItem as PrinterDeviceInfo)!.PropertyChanged -= ChildOnPropertyChanged;
            }

        }

    }

    private void ChildOnPropertyChanged(object sender, PropertyChangedEventArgs e)
    {
        // A property change on any hooked printer pushes the whole collection back to the service.
        printerService.PrinterList = printerList;
    }

    public VIPSettingViewModel(IPrinterService printerService)
    {
        this.printerService = printerService;
        printerList = new ObservableCollection<IPrinterDeviceInfo>();
        foreach (IPrinterDeviceInfo printerInfo in printerService.PrinterList)
        {
            printerList.Add(printerInfo);
        }
        // The handler is attached after the initial fill, so the constructor's items get no
        // handlers until the list is rebuilt.
        printerList.CollectionChanged += CollectionChanged;
    }
}
