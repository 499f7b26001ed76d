/*
 * Exposes a single Proceed call that returns its outcome as a bool.
 */
namespace Horizon.Client.SDK;

public interface IHorizonInsecureConnection
{
    bool Proceed();
}
