/*
 * Declares a printer list as an ObservableCollection of settable device entries plus a redirection
 * option, and IPropertyGroup, a header with string properties.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Horizon.Client.Contracts
{
   public interface IPropertyGroup
   {
      string Header { get; }

      /// <summary>
      /// A list of KeyValuePair keeps insertion order and allows duplicate keys, unlike a
      /// dictionary.
      /// </summary>
      List<KeyValuePair<string, string>> Properties { get; }
   }

   public interface IPrinterDeviceInfo
   {
      string Name { get; set; }

      bool IsDefault { get; set; }

      bool IsSelected { get; set; }

      bool IsEnabled { get; set; }
   }

   public interface IPrinterService
   {
      ObservableCollection<IPrinterDeviceInfo> PrinterList { get; set; }

      SDK.HorizonPrinterRedirOption HorizonPrinterRedirOption { get; set; }
   }
}
