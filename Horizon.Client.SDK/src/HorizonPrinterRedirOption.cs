namespace Horizon.Client.SDK
{
    /// <summary>
    /// Corresponds to con.printeroption.text
    /// </summary>
    public enum HorizonPrinterRedirOption
    {
        /// <summary>
        /// Redirect all local printers.
        /// </summary>
        AllPrinters,
        /// <summary>
        /// Redirect no printer.
        /// </summary>
        NonePrinter,
        /// <summary>
        /// Redirect the local default printer.
        /// </summary>
        OnlyDefaultPrinter,
        /// <summary>
        /// Only redirect selected printers.
        /// </summary>
        OnlySelectedPrinters,
    }
}
