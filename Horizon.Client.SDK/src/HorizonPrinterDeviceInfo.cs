/*
 * Plain data record for a printer's name and its default and selected flags.
 */
namespace Horizon.Client.SDK;

public class HorizonPrinterDeviceInfo
{
    public string? Name { get; set; }

    public bool IsDefault { get; set; }

    public bool IsSelected { get; set; }
}
