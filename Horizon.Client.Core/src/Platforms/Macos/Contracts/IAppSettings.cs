/*
 * Contract exposing a single read-only string setting to its callers.
 */
namespace Horizon.Client.Platforms.Macos.Contracts
{
    public interface IAppSettings
    {
        string HelpSearchingProductName { get; }
    }
}
