/*
 * Adapts the SDK client's printer list and redirection option to IPrinterService, converting
 * between SDK device records and PrinterDeviceInfo objects in both directions.
 */
using System.Collections.ObjectModel;

using Horizon.Client.Contracts;
using Horizon.Client.Extensions;
using Horizon.Client.SDK;

namespace Horizon.Client.Models.Services
{
	public class PrinterService : IPrinterService
	{
		private readonly IHorizonClient client;

		public ObservableCollection<IPrinterDeviceInfo> PrinterList
		{
			get
			{
				// A new collection is built on every get, so edits to it reach the client only
				// when it is assigned back through the setter.
				ObservableCollection<IPrinterDeviceInfo> printerList = new ObservableCollection<IPrinterDeviceInfo>();
				foreach (HorizonPrinterDeviceInfo printer in client.PrinterDeviceList)
				{
					printerList.Add(new PrinterDeviceInfo(printer.Name, printer.IsDefault, printer.IsSelected));
				}
				return printerList;
			}
			set
			{
				// Each entry is copied into a new SDK device record, and the client's list is
				// replaced as a whole.
				client.PrinterDeviceList = value.OrEmpty().Select(printer => new HorizonPrinterDeviceInfo { Name = printer.Name, IsDefault = printer.IsDefault, IsSelected = printer.IsSelected }).ToList();
			}
		}


		public HorizonPrinterRedirOption HorizonPrinterRedirOption
		{
			get => client.PrinterRedirOption;
			set => client.PrinterRedirOption = value;
		}

		public PrinterService(IHorizonClient client)
		{
			this.client = client;
		}
	}
}
