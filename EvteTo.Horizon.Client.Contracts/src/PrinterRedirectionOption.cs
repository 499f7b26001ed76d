/*
 * Printer redirection modes with explicit values 0 to 3, fixed even if members are reordered.
 */
namespace EvteTo.Horizon.Client.Contracts;

public enum PrinterRedirectionOption
{
  AllPrinters = 0,
  NonePrinter = 1,
  OnlyDefaultPrinter = 2,
  OnlySelectedPrinters = 3,
}
