/*
 * Single entry point that collects logs as support data.
 */
namespace Horizon.Client.Contracts
{
    public interface ISupportDataService
    {
        void CollectLogs();
    }
}
